/*
 * Keeps the game's saved values in one Hashtable keyed by name and writes it to gameinfo.dat in
 * the persistent data path with BinaryFormatter. The typed getters return 0, false, null or 0f for
 * a missing key. Load replaces the table with the file's contents. Its binder refuses any type
 * outside a fixed list, so an unexpected type raises SerializationException, which Load catches.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;


class GameInfo
{
	private sealed class TableBinder : SerializationBinder
	{
		private static readonly string[] allowedTypes =
		{
			"System.Collections.Hashtable",
			"System.Collections.IComparer",
			"System.Collections.IHashCodeProvider",
			"System.Collections.IEqualityComparer",
			"System.String",
			"System.Int32",
			"System.Boolean",
			"System.Single",
			"System.String[]",
			"System.Object[]"
		};

		public override Type BindToType(string assemblyName, string typeName)
		{
			// Matching is by exact type name; the assembly name is ignored.
			if (Array.IndexOf(allowedTypes, typeName) >= 0)
				return Type.GetType(typeName);
			throw new SerializationException("Unexpected type in game info: " + typeName);
		}
	}

	private Hashtable table;

	public GameInfo()
	{
		table = new Hashtable();
	}

	public bool Contains(string name)
	{
		return table.Contains(name);
	}

	public void SetInt(string name, int value)
	{
		table[name] = value;
	}

	public int GetInt(string name)
	{
		if (!table.Contains(name))
			return 0;
		// The cast throws if the key holds a value of another type, such as a bool stored under
		// the same name.
		return (int)table[name];
	}

	public void SetBool(string name, bool value)
	{
		table[name] = value;
	}

	public bool GetBool(string name)
	{
		if (!table.Contains(name))
			return false;
		return (bool)table[name];
	}

	public void SetStrings(string name, string[] values)
	{
		table[name] = values;
	}

	public string[] GetStrings(string name)
	{
		if ( !table.Contains(name) )
			return null;
		// as gives null rather than throwing when the stored value is not a string array.
		return table[name] as string[];
	}

	public void SetFloat(string name, float value)
	{
		table[name] = value;
	}

	public float GetFloat(string name)
	{
		if ( !table.Contains(name) )
			return 0f;
		return (float)table[name];
	}

	public void Save()
	{
		// File.Create truncates any existing file, so each Save writes the whole table.
		FileStream file = File.Create(Application.persistentDataPath + "/gameinfo.dat");
		BinaryFormatter bf = new BinaryFormatter();
		bf.Serialize(file, table);
		file.Close();
	}
	
	public void Load()
	{
		if (File.Exists(Application.persistentDataPath + "/gameinfo.dat"))
		{
			FileStream file = File.Open(Application.persistentDataPath + "/gameinfo.dat", FileMode.Open);
			BinaryFormatter bf = new BinaryFormatter();
			bf.Binder = new TableBinder();
			try
			{
				// The file must hold a Hashtable at its root; any other allowed object makes as
				// return null.
				table = bf.Deserialize(file) as Hashtable;
			}
			catch (SerializationException)
			{
				// A corrupt or truncated file is not read: the file is closed below and the launch
				// goes on with the table as it was.
			}
			file.Close();
		}
	}
}

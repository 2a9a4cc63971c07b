using System;
using System.IO;
using UnityEngine;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Drives the example's scene in this process: a launch, the start's typed commands and a player's taps.</summary>
public static class Play
{
	public static string folder;

	/// <summary>A launch on a new install (fresh save folder) or, with keep, a later launch on the same save.</summary>
	public static void Launch(bool keep = false)
	{
		if (!keep || folder == null)
		{
			folder = Path.Combine(Path.GetTempPath(), "jelly-tests", Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(folder);
		}
		Application.persistentDataPath = folder;
		Scene.Start();
		Host.Frame();
	}

	/// <summary>The named widget is on screen.</summary>
	public static bool Shown(string name)
	{
		GameObject go = GameObject.Find(name);
		return go != null && go.GetComponent<UIWidget>().alpha > 0f;
	}

	/// <summary>Runs the start's commands and returns what they printed.</summary>
	public static string Do(params string[] lines)
	{
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		try
		{
			foreach (string line in lines)
				Program.Run(line);
		}
		finally
		{
			Console.SetOut(old);
		}
		return output.ToString();
	}

	/// <summary>Plays like a person for up to `seconds`: a tap when the newest piece comes close. Returns the output.</summary>
	public static string Pieces(float seconds)
	{
		TextWriter old = Console.Out;
		StringWriter output = new StringWriter();
		Console.SetOut(output);
		Move tapped = null;
		try
		{
			for (float t = 0f; t < seconds && !Avatar.This.isDead; t += Time.fixedDeltaTime)
			{
				Move newest = null;
				foreach (GameObject go in Host.Objects())
				{
					Move m = go.GetComponent<Move>();
					if (m != null && m.main && (newest == null || m.startPoint.y > newest.startPoint.y))
						newest = m;
				}
				if (newest != null && newest != tapped && Close(newest))
				{
					tapped = newest;
					Program.Run("tap");
				}
				else
					Host.Frame();
			}
		}
		finally
		{
			Console.SetOut(old);
		}
		return output.ToString();
	}

	static bool Close(Move m)
	{
		if (m is AngularMove)
			return m.transform.rotation.eulerAngles.z < 60f;
		return Mathf.Abs(m.transform.position.x - Avatar.This.transform.position.x) < 3.5f;
	}
}

// Stand-in for the GA analytics plug-in: design events are recorded in GA.events and printed.
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public static class GA
{
	public static List<string> events = new List<string>();

	static GA()
	{
		Host.onLaunch += delegate { events.Clear(); };
	}

	public static class API
	{
		public static class Design
		{
			public static void NewEvent(string name)
			{
				NewEvent(name, null);
			}

			public static void NewEvent(string name, float? value)
			{
				string e = value.HasValue ? name + "=" + value.Value.ToString(CultureInfo.InvariantCulture) : name;
				events.Add(e);
				System.Console.WriteLine("[GA] " + e);
			}
		}
	}
}

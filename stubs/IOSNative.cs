// Stand-in for the iOS Native plug-in: no App Store here, so a product view fails to load and
// opening a URL prints it.
using System;
using System.Collections.Generic;

namespace UnionAssets.FLE
{
	public delegate void EventHandlerFunction();

	public class ISN_Singleton<T> where T : class, new()
	{
		static T current;

		public static T instance
		{
			get
			{
				if (current == null)
				{
					current = new T();
				}
				return current;
			}
		}
	}

	public class IOSSharedApplication
	{
		public void OpenUrl(string url)
		{
			Console.WriteLine("[iOS] open " + url);
		}
	}

	public class IOSStoreProductView
	{
		string[] ids;
		Dictionary<string, EventHandlerFunction> listeners = new Dictionary<string, EventHandlerFunction>();

		public IOSStoreProductView(string[] ids)
		{
			this.ids = ids;
		}

		public void addEventListener(string eventName, EventHandlerFunction handler)
		{
			EventHandlerFunction old;
			listeners.TryGetValue(eventName, out old);
			listeners[eventName] = old + handler;
		}

		public void Load()
		{
			Console.WriteLine("[iOS] product view " + string.Join(",", ids) + " failed to load");
			EventHandlerFunction handler;
			if (listeners.TryGetValue("product_view_load_failed", out handler))
			{
				handler();
			}
		}
	}
}

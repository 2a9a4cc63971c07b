// Stand-in for the NGUI UI plug-in: widgets keep their state (nothing is drawn), buttons take the
// OnClick message, TweenAlpha fades, and Localization reads Localization.csv.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public float alpha = 1f;
}

public class UILabel : UIWidget
{
	public string text;
}

public class UITexture : UIWidget
{
	public int depth;
	public Texture mainTexture;
}

public class UISprite : UIWidget
{
}

public class EventDelegate
{
	public delegate void Callback();

	Callback callback;

	public EventDelegate(Callback callback)
	{
		this.callback = callback;
	}

	public void Execute()
	{
		callback();
	}
}

public class UIButton : MonoBehaviour
{
	public bool isEnabled = true;
	public string normalSprite;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	void OnClick()
	{
		if (!isEnabled)
		{
			return;
		}
		foreach (EventDelegate d in onClick.ToArray())
		{
			d.Execute();
		}
	}
}

public class TweenAlpha : MonoBehaviour
{
	UIWidget widget;
	float from;
	float to;
	float duration;
	float elapsed;

	// Fades the widget on go from its alpha to alpha in unscaled time; duration <= 0 sets it at once.
	public static TweenAlpha Begin(GameObject go, float duration, float alpha)
	{
		TweenAlpha tween = go.GetComponent<TweenAlpha>();
		if (tween == null)
		{
			tween = go.AddComponent<TweenAlpha>();
		}
		tween.widget = go.GetComponent<UIWidget>();
		tween.from = tween.widget.alpha;
		tween.to = alpha;
		tween.duration = duration;
		tween.elapsed = 0f;
		tween.enabled = duration > 0f;
		if (duration <= 0f)
		{
			tween.widget.alpha = alpha;
		}
		return tween;
	}

	void Update()
	{
		elapsed += Time.unscaledDeltaTime;
		widget.alpha = Mathf.Lerp(from, to, elapsed / duration);
		if (elapsed >= duration)
		{
			enabled = false;
		}
	}
}

public class UICamera : MonoBehaviour
{
	// Gets OnPress/OnDrag of the presses that hit no button.
	public static GameObject fallThrough;
}

public static class Localization
{
	static string current = "English";
	static string[] header;
	static Dictionary<string, string[]> rows;

	static void Load()
	{
		if (rows != null)
		{
			return;
		}
		rows = new Dictionary<string, string[]>();
		string[] lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization.csv"));
		header = lines[0].Split(',');
		for (int i = 1; i < lines.Length; i++)
		{
			// Cells are split at every comma, so a quoted cell holding a comma is cut apart here,
			// unlike NGUI's reader.
			string[] cells = lines[i].Split(',');
			if (cells[0].Length > 0)
			{
				rows[cells[0]] = cells;
			}
		}
	}

	public static string language
	{
		get { return current; }
		set { current = value; }
	}

	public static string[] knownLanguages
	{
		get
		{
			Load();
			string[] names = new string[header.Length - 1];
			Array.Copy(header, 1, names, 0, names.Length);
			return names;
		}
	}

	public static string Get(string key)
	{
		Load();
		int column = Array.IndexOf(header, current);
		string[] cells;
		if (column > 0 && rows.TryGetValue(key, out cells) && column < cells.Length)
		{
			return cells[column];
		}
		return key;
	}
}

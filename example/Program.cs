/*
 * Drives the game from standard input. Main sets and creates the save folder, builds the scene,
 * runs one frame, then passes each line to Run until Host.quit is set or input ends, and runs quit
 * itself if input ends first. Run takes the first word as the command and the rest as its
 * argument. It turns each command into messages sent to game objects, key events, a timed run or a
 * printout of what is visible, and the commands that send events call Host.Frame after each one.
 */
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// The start: it plays the engine's part. It builds the scene, runs the frames and takes one command a line from
/// standard input: tap, drag DX, click NAME, key NAME, wait SECONDS, pause, resume, screen, quit.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		// The folder is set and created before Scene.Start, so it exists before any game object is
		// built.
		Application.persistentDataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".jellyjump");
		Directory.CreateDirectory(Application.persistentDataPath);
		Scene.Start();
		Host.Frame();
		string line;
		while (!Host.quit && (line = Console.ReadLine()) != null)
			Run(line);
		if (!Host.quit)
			Run("quit");
	}

	public static void Run(string line)
	{
		// With a count of 2, only the first gap splits the line: "click Play now" gives the
		// command click and the argument "Play now".
		string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0)
			return;
		string argument = words.Length > 1 ? words[1].Trim() : "";
		switch (words[0])
		{
			case "tap":
				Press(0f);
				break;
			case "drag":
				float dx;
				if (Number(argument, out dx))
					Press(dx);
				break;
			case "click":
				Click(argument);
				break;
			case "key":
				KeyCode key;
				// Case is ignored, so "key escape" finds KeyCode.Escape; Enum.TryParse also
				// accepts a number such as "key 27".
				if (!Enum.TryParse(argument, true, out key))
				{
					Console.WriteLine("no key " + argument);
					break;
				}
				// Down and up each get their own frame, so code that polls keys sees the key held
				// in one frame and released in the next.
				Host.KeyDown(key);
				Host.Frame();
				Host.KeyUp(key);
				Host.Frame();
				break;
			case "wait":
				float seconds;
				if (Number(argument, out seconds))
					Host.Run(seconds);
				break;
			case "pause":
			case "resume":
				Host.Pause(words[0] == "pause");
				Host.Frame();
				break;
			case "screen":
				ShowScreen();
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("unknown command: " + words[0]);
				break;
		}
	}

	static bool Number(string text, out float value)
	{
		// The invariant culture makes "0.5" parse the same everywhere; "0,5" fails, prints a
		// message, and the command is skipped.
		if (float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
			return true;
		Console.WriteLine("not a number: " + text);
		return false;
	}

	/// <summary>A press that hits no button goes to UICamera.fallThrough; a drag moves it DX pixels first.</summary>
	static void Press(float dx)
	{
		GameObject target = UICamera.fallThrough;
		// Screen.width and Screen.height are ints, so the centre rounds down: a screen 1081 pixels
		// wide gives x 540.
		Vector3 at = new Vector3(Screen.width / 2, Screen.height / 2, 0f);
		Host.MoveMouse(at);
		target.SendMessage("OnPress", true);
		Host.Frame();
		if (dx != 0f)
		{
			// The pointer moves before OnDrag is sent. Showroom measures a swipe from the
			// pointer's x with a threshold of 30, so drag -40 shows the next skin and drag 20 is
			// no swipe.
			Host.MoveMouse(at + Vector3.right * dx);
			target.SendMessage("OnDrag", new Vector2(dx, 0f));
			Host.Frame();
		}
		target.SendMessage("OnPress", false);
		Host.Frame();
	}

	static bool Visible(GameObject go)
	{
		UIWidget widget = go.GetComponent<UIWidget>();
		return go.activeInHierarchy && widget != null && widget.alpha > 0f;
	}

	static void Click(string name)
	{
		// List.Find returns the first object with that name and a UIButton; if that one is hidden,
		// a visible one with the same name later in the list is not tried.
		GameObject go = Host.Objects().Find(delegate(GameObject g) { return g.name == name && g.GetComponent<UIButton>() != null; });
		if (go == null || !Visible(go))
			Console.WriteLine("no button " + name + " on screen");
		else if (!go.GetComponent<UIButton>().isEnabled)
			Console.WriteLine(name + " is disabled");
		else
		{
			go.SendMessage("OnClick");
			Host.Frame();
		}
	}

	static void ShowScreen()
	{
		foreach (GameObject go in Host.Objects())
		{
			if (!Visible(go))
				continue;
			UIButton button = go.GetComponent<UIButton>();
			UILabel label = go.GetComponent<UILabel>();
			UITexture picture = go.GetComponent<UITexture>();
			if (button != null)
				Console.WriteLine("button " + go.name + (button.normalSprite != null ? " " + button.normalSprite : "") + (button.isEnabled ? "" : " (disabled)"));
			if (label != null)
				Console.WriteLine("label " + go.name + ": " + label.text);
			if (picture != null && picture.mainTexture != null)
				Console.WriteLine("picture " + go.name + ": " + picture.mainTexture.width + "x" + picture.mainTexture.height + ", scale " + go.transform.lossyScale.x.ToString("0.##", CultureInfo.InvariantCulture));
		}
		// This pass skips the Visible test: it lists looping sounds that are playing, and the
		// record marker when its renderer is on.
		foreach (GameObject go in Host.Objects())
		{
			foreach (AudioSource sound in go.GetComponents<AudioSource>())
				if (sound.loop && sound.isPlaying)
					Console.WriteLine("playing " + sound.clip.name);
			if (go.activeInHierarchy && go.GetComponent<NewRecordObject>() != null && go.renderer.enabled)
				Console.WriteLine("record marker");
		}
		Console.WriteLine(string.Format(CultureInfo.InvariantCulture, "level {0}, jelly {1} {2:F2}, goo {3:F2}", Application.loadedLevel, Avatar.This.renderer.material.name, Avatar.This.transform.position.y, DeathSomething.This.transform.position.y));
	}
}

using UnityEngine;

/// <summary>
/// Keeps the newest screen capture and makes the share picture from it, with the run's score
/// drawn from the digits texture (ten equal-width glyphs 0..9) near the bottom-left corner.
/// </summary>
public class Screenshot : MonoBehaviour
{
	static Screenshot This;

	public Texture2D digits;
	public UITexture preview;

	public static Texture2D lastCapture;

	Texture2D newest;

	void OnEnable()
	{
		This = this;
	}

	public static void Take()
	{
		This.newest = new Texture2D(Screen.width, Screen.height);
		This.newest.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
		This.newest.Apply();
	}

	public static void PatchWithScore()
	{
		if (This.newest == null)
			Take();

		int width = This.newest.width;
		int height = This.newest.height;
		lastCapture = new Texture2D(width, height);
		lastCapture.SetPixels(0, 0, width, height, This.newest.GetPixels(0, 0, width, height));

		string text = Scores.current.ToString();
		int w = This.digits.width / 10;
		int h = This.digits.height;
		int margin = 8;
		for (int i = 0; i < text.Length; i++)
		{
			int digit = text[i] - '0';
			lastCapture.SetPixels(margin + i * w, margin, w, h, This.digits.GetPixels(digit * w, 0, w, h));
		}
		lastCapture.Apply();

		This.preview.mainTexture = lastCapture;
	}
}

using UnityEngine;

/// <summary>
/// The run's score, shown on the running UI's label; it starts at 0 with each scene.
/// </summary>
public class Scores : MonoBehaviour
{
	static Scores This;

	public UILabel label;

	public static int current;

	void OnEnable()
	{
		This = this;
		current = 0;
		label.text = current.ToString();
	}

	/// <summary>
	/// Returns true while the run is past a best score that the player already had.
	/// </summary>
	public static bool Count(int points)
	{
		current += points;
		This.label.text = current.ToString();
		return GameState.hadHighscore && current > GameState.highscore;
	}
}

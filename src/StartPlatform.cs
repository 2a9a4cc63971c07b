using UnityEngine;

/// <summary>
/// The platform the jelly stands on before the run; each head start lifts it, with the jelly on
/// it, by headStartHeight.
/// </summary>
public class StartPlatform : MonoBehaviour
{
	static StartPlatform This;

	public float headStartHeight = 5f;
	public float speed = 4f;

	public static bool hasDone;
	public static Vector3 targetPos;
	public static int ahead;

	void OnEnable()
	{
		// hasDone must be true as soon as a scene loads: IngameUI taps at once after a restart.
		This = this;
		hasDone = true;
		ahead = 0;
		targetPos = transform.position;
	}

	public static void HeadStart()
	{
		ahead++;
		targetPos += Vector3.up * This.headStartHeight;
		hasDone = false;
	}

	void Update()
	{
		if (hasDone)
			return;

		transform.position = Vector3.MoveTowards(transform.position, targetPos, speed * Time.deltaTime);
		hasDone = transform.position == targetPos;
	}
}

/*
 * Moves a rising hazard; Avatar.Update kills the avatar once this object's y passes it. It moves
 * only while the game is running or during a head start. Speed grows with the distance to the
 * target and is scaled down as the hazard nears the camera. After the avatar dies, the speed
 * decays to a stop.
 */
using UnityEngine;

public class DeathSomething : MonoBehaviour
{
	public float cameraOffsetMin = 1.5f;
	public float cameraOffsetMax = 2.5f;


	public float minDistance;
	public float maxDistance;

	public float minSpeed;
	public float maxSpeed;

	public float slowdownSpeed;

	[HideInInspector]
	public float speedMultiplier = 1;

	float slowdown = 1;
	bool headStart = false;
	public static DeathSomething This;

	public static void HeadStart(bool enable)
	{
		This.headStart = enable;
	}

	void OnEnable()
	{
		This = this;
	}

	void Start()
	{
		Avatar.onDeath += OnDeath;

		avatarIsDead = false;
	}

	void OnDestroy()
	{
		Avatar.onDeath -= OnDeath;
	}

	void OnDeath()
	{
		avatarIsDead = true;
	}

	float actualSpeed;

	bool avatarIsDead;

	Vector3 activeTarget;
	/// <summary>
	/// Accepts only targets higher than the current one, so the target never moves down.
	/// </summary>
	public void SetTarget(Vector3 target)
	{
		if (target.y > activeTarget.y)
		{
			activeTarget = target;
		}
	}

	void Update()
	{
		if (!IngameUI.isRunning && !headStart)
		{
			return;	
		}

		float camDist = Camera.main.transform.position.y - transform.position.y;
		// With offsets 1.5 and 2.5, a camera distance of 2 gives 0.5, and 1.5 or less stops the
		// rise.
		float camDistFract = Mathf.Clamp01((camDist - cameraOffsetMin) / (cameraOffsetMax - cameraOffsetMin));

		if (avatarIsDead)
		{
			// Decays from 1 to 0, so a slowdownSpeed of 0.5 stops the rise after 2 seconds. The
			// speed used is the last one computed before death.
			slowdown -= slowdownSpeed * Time.deltaTime;
			slowdown = Mathf.Clamp01(slowdown);

			transform.position += Vector3.up * actualSpeed * slowdown * camDistFract * Time.deltaTime;
			return;
		}


		float target = headStart ? Avatar.This.transform.position.y : activeTarget.y;
		float s = headStart ? speedMultiplier * 1.8f : speedMultiplier;

		float curY = target - transform.position.y;

		// With distances 2 to 6, a gap of 4 gives a speed halfway between minSpeed and maxSpeed.
		actualSpeed = Mathf.Lerp(minSpeed, maxSpeed, Mathf.Clamp01((curY - minDistance) / (maxDistance - minDistance)));
		transform.position += Vector3.up * actualSpeed * s * camDistFract * Time.deltaTime;
	}
}

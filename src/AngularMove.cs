/*
 * Rotates the object about its z axis toward targetAngle after waiting delay seconds, and raises
 * the hasDone and hasClosed flags on the Move base as it nears the target. Each frame it steps the
 * stored Euler angles by at most currentSpeed degrees per second, speeds up once progress passes
 * accelerationDistance, and pins the local position back so only the rotation changes.
 */
using UnityEngine;

public class AngularMove : Move {

	public float speed = 2f;
	public float minSpeed = 0.1f;
	public float doneAngle = 10f;
	public float targetAngle = 10f;
	public float acceleration;
	/// <summary>
	/// 0..1 where 0 is the starting point and 1 is the position at targetAngle
	/// </summary>
	public float accelerationDistance;

	public bool allowNormalizedDoneDistance;
	public float minNormalizedDoneDistance;

	private Vector3 angles;
	private float time;
	private Vector3 initialPos;
	private float currentSpeed;
	private float initialDistance;

	// Use this for initialization
	void Start () {
		allowSplash = true;
		angles = transform.rotation.eulerAngles;
		initialPos = transform.localPosition;
		// The distance is measured from the starting z angle, so normDist below reads as progress:
		// starting at 50 with a target of 10 gives 40.
		initialDistance = Mathf.Abs(angles.z - targetAngle);

		currentSpeed = speed;

		time = Time.time + delay;
	}
	
	// Update is called once per frame
	void Update () {

		bool objective = true;

		// Once hasClosed is set, the object stops moving whenever the run is paused, finished or
		// waiting for a head start.
		if (Time.time < time) return;
		if (hasClosed && !IngameUI.isRunning) return;

		float delta = (targetAngle - angles.z);
		// compareSpeed is the speed that would land on the target in exactly this frame. For
		// example, 6 degrees left at 0.02 s gives 300. When it drops below currentSpeed, the step
		// below lands on the target.
		float compareSpeed = Mathf.Abs(delta) / Time.deltaTime;

		float normDist = 1f - Mathf.Clamp01(Mathf.Abs(delta) / initialDistance);

		if (Mathf.Abs(delta) < doneAngle || ((normDist > Mathf.Max(minNormalizedDoneDistance, normalizedDoneDistance) && allowNormalizedDoneDistance) || compareSpeed < currentSpeed)) {
			hasDone |= objective;
		}

		if (compareSpeed < currentSpeed) hasClosed |= objective;

		angles.z += Mathf.Sign(delta) * Mathf.Min(compareSpeed, currentSpeed) * Time.deltaTime;

		if (normDist >= accelerationDistance) {
			currentSpeed += acceleration * Time.deltaTime;
		}
		currentSpeed = Mathf.Max(currentSpeed, minSpeed);

		transform.rotation = Quaternion.Euler(angles);
		transform.localPosition = initialPos;
	}
}

/*
 * Moves a rigidbody along x toward a target set relative to the generator's start position. It
 * sets the hasDone and hasClosed flags as it approaches, speeding up past accelerationDistance and
 * never dropping below minSpeed. When moveUpDistance is positive, a second leg follows: after the
 * first approach closes, the object heads straight up by that amount, freezes x and z, and drags
 * the camera along. hasDone is set only during this upward leg.
 */
using UnityEngine;

public class LinearMove : Move {

	public float speed = 2f;
	public float upSpeed = 5f;
	public float deathSpeedWhenUp = 2f;
	public float minSpeed = 0.1f;
	public float doneDistane = 1f;
	public float acceleration;
	public float direction = 1f;
	public float distance;
	/// <summary>
	/// 0..1 where 0 is the starting point and 1 is the target point
	/// </summary>
	public float accelerationDistance;

	public bool allowNormalizedDoneDistance;
	public float minNormalizedDoneDistance;

	public float moveUpDistance = -1f;
	public float delayToNextWhenMoveUp;
	public float heightToNextWhenMoveUp;
	public float cameraOffsetWhenMoveUp = 2f;

	private float currentSpeed;

	private Vector3 targetPoint;
	private float initialDistance;
	private float time;

	public override void OnPositionChanged() {
		targetPoint = transform.position;
		// The target lies distance away, on the side opposite to direction's sign. For example, a
		// start x of 0, a distance of 5 and a direction of 1 give a target x of -5.
		targetPoint.x = Generator.startPosition.x + distance * Mathf.Sign(direction) * -1f;
		// Only the x gap counts toward normDist, even on the vertical leg, where the x gap stays
		// near 0 and normDist reads as full progress.
		initialDistance = Mathf.Abs(transform.position.x - targetPoint.x);
	}

	// Use this for initialization
	void Start () {

		allowSplash = true;
		currentSpeed = speed;
		if (moveUpDistance > 0f) {
			delayToNext = delayToNextWhenMoveUp;
			heightToNext = heightToNextWhenMoveUp;
			// A threshold of 1 cannot be exceeded by the clamped normDist, so progress alone never
			// completes a move-up object.
			minNormalizedDoneDistance = 1f;
		}

		time = Time.time + delay;
	}

	void FixedUpdate() {
		bool objective = true;

		if (Time.time < time) return;

		if (hasClosed && !IngameUI.isRunning) {
			rigidbody.velocity = Vector3.zero;
			return;
		}

		float delta = Mathf.Abs(transform.position.x - targetPoint.x);

		Vector3 direction = targetPoint - transform.position;
		float distanceLeft = direction.magnitude;
		direction.Normalize();

		bool wasClosed = hasClosed;

		float normDist = 1f - Mathf.Clamp01(delta / initialDistance);
		// compareSpeed is the speed that would reach the target in one physics step. Once it is
		// below currentSpeed, the velocity is capped to land on the target and hasClosed is set.
		float compareSpeed = distanceLeft / Time.fixedDeltaTime;
		
		if (distanceLeft < doneDistane || compareSpeed < currentSpeed || ((normDist > Mathf.Max(minNormalizedDoneDistance, normalizedDoneDistance) && allowNormalizedDoneDistance))) {
			if (moveUpDistance < 0f) {
				hasDone |= objective;
				allowSplash = true;
			}
		}

		if (compareSpeed < currentSpeed) hasClosed |= objective;

		rigidbody.velocity = direction * Mathf.Min(compareSpeed, currentSpeed);

		// This happens on the first physics step that closes, and only for move-up objects.
		// Resetting moveUpDistance to -1 lets the upward leg set hasDone.
		if (!wasClosed && hasClosed && moveUpDistance >= 0f) {
			targetPoint = transform.position + Vector3.up * moveUpDistance;
			moveUpDistance = -1f;
			currentSpeed = upSpeed;
			allowSplash = false;
			death.speedMultiplier = deathSpeedWhenUp;
		}

		// Upward velocity above 0.5 marks the upward leg, which locks the horizontal axes and
		// rotation so only the rise remains.
		if (rigidbody.velocity.y > 0.5f) {
			rigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
			CameraCtrl.MoveUp(transform.position + Vector3.up * cameraOffsetWhenMoveUp);
		}

		if (normDist >= accelerationDistance && !hasDone) {
			currentSpeed += acceleration * Time.deltaTime;
		}

		currentSpeed = Mathf.Max(currentSpeed, minSpeed);
	}
}

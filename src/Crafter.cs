/*
 * Runs a timed crafting sequence once Activate enables it. Each frame Update handles just the
 * first phase whose timer is still non-negative: slide down, fill, pause, craft, pause then show
 * the jelly, pause then tell Showroom, then fly upward until destroyed. Timers count past zero,
 * and the negative value hands control to the next branch. Rotate and Shake run every frame;
 * currentCraftTime drives them, and they fade out over the end of the craft.
 */
using System;
using UnityEngine;

public class Crafter : MonoBehaviour 
{

	[Serializable]
	public class ShakeData
	{
		public float amplitudeMin;
		public float amplitudeMax;
		public float sensivity;
		public float frequency;
		public float rotationAmplitude;
		public float fadeoutPercent;
	}

	[Serializable]
	public class RotationData
	{
		public float maxSpeed;
		public float acceleration;
		public float fadeoutPercent;
	}

	public float moveDownTime;

	public float startOffset;

	public float fillTime;

	public GameObject fillUpEffect;

	public float craftTime;
	public GameObject craftingEffect;

	public float beforeCraft;
	public float beforeJellySpawn;
	public float beforeGoUp;

	public float readyToPlayTime;

	public Transform rotaryPart;
	public Transform shakablePart;

	public GameObject jelly;

	public Transform jellySpawnPoint;

	public float moveUpAcceleration;
	public float destroyInTime;

	public float startSpeed;

	public ShakeData shake;

	public RotationData rotation;

	/// <summary>
	/// Becomes true on the frame beforeGoUp drops below zero, the same frame Showroom.OnCrafterDone
	/// is called.
	/// </summary>
	public bool finished
	{
		get
		{
			return beforeGoUp < 0;
		}
	}

	/// <summary>
	/// Equals 1 before filling starts and reaches 0 or slightly less when filling is done.
	/// </summary>
	public float fillProgress
	{
		get
		{
			return currentFillTime / fillTime;
		}
	}



	/// <summary>
	/// Read live. Update decrements beforeCraft, beforeJellySpawn and beforeGoUp in place, so this
	/// sum shrinks as the sequence runs.
	/// </summary>
	public float duration
	{
		get
		{
			return moveDownTime + fillTime + craftTime + beforeCraft + beforeJellySpawn + beforeGoUp;
		}
	}


	public float jellyAppearIn
	{
		get
		{
			return moveDownTime + fillTime + craftTime + beforeCraft + beforeJellySpawn;
		}
	}


	float currentCraftTime;
	float currentFillTime;
	float currentMoveDownTime;

	void OnEnable()
	{
		currentFillTime = fillTime;
	}

	Vector3 shakeOffset;
	Vector4 shakeRotation;

	Vector3 shakeTarget;
	Vector4 shakeRotationTarget;
	/// <summary>
	/// The time when the next random shake target is drawn.
	/// </summary>
	float shakeTime = -1;

	float shakeAmplitude;

	float rotationSpeed;
	Vector3 currentRotation;
	Vector3 startPos;
	Vector3 destinationPos;

	float moveUpSpeed;

	bool soundStarted = false;

	float destroyAt = -1;

	// Use this for initialization
	void Start () 
	{
		// The placed position is the destination; the object is lifted by startOffset and then
		// slides back down.
		destinationPos = transform.position;
		transform.position += Vector3.up * startOffset;
		startPos = transform.position;

		currentFillTime = fillTime;
		currentMoveDownTime = moveDownTime;

		// Keeps Update from running until Activate re-enables the component.
		enabled = false;

		initialPos = shakablePart.localPosition;

		soundStarted = false;
	}

	public void Activate()
	{
		moveUpSpeed = startSpeed;
		// A value of -1 means "not crafting", so Rotate and Shake stay idle until beforeCraft runs
		// out.
		currentCraftTime = -1;
		currentFillTime = fillTime;
		rotationSpeed = 0;
		currentRotation = rotaryPart.rotation.eulerAngles;
		this.enabled = true;
	}

	void Shake()
	{
		// Factor is 1 early in the craft, then falls to 0 over the last fadeoutPercent of
		// craftTime. With craftTime 2 and fadeout 0.25: remaining 1 gives 1, 0.25 gives 0.5, 0
		// gives 0. Outside crafting (-1) it clamps to 0.
		float per = 1 - Mathf.Clamp01(((craftTime * shake.fadeoutPercent) - currentCraftTime) / (craftTime * shake.fadeoutPercent));

		if (currentCraftTime >= 0)
		{
			if (Time.time > shakeTime)
			{
				// A new target is drawn every 1/frequency seconds; a frequency of 10 means every
				// 0.1 seconds.
				shakeTime = Time.time + 1 / shake.frequency;

				shakeAmplitude = UnityEngine.Random.Range(shake.amplitudeMin, shake.amplitudeMax);

				shakeTarget = UnityEngine.Random.insideUnitSphere * shakeAmplitude;
				// Flattened so that the shake moves only horizontally.
				shakeTarget.y = 0;


				shakeRotationTarget = new Vector4(
					UnityEngine.Random.Range(-shake.rotationAmplitude, shake.rotationAmplitude),
					UnityEngine.Random.Range(-shake.rotationAmplitude, shake.rotationAmplitude),
					UnityEngine.Random.Range(-shake.rotationAmplitude, shake.rotationAmplitude),
					UnityEngine.Random.Range(-shake.rotationAmplitude, shake.rotationAmplitude)
				);
			}

		}
		else
		{
			shakeTarget = Vector3.zero;
			shakeRotationTarget = Vector4.zero;
		}

		shakeRotation = Vector4.Lerp(shakeRotation, shakeRotationTarget * per, Time.deltaTime * shake.sensivity);
		shakeOffset = Vector3.Lerp(shakeOffset, shakeTarget * per, Time.deltaTime * shake.sensivity);


		shakablePart.localPosition = initialPos + shakeOffset;
		// Offsets are added around the identity rotation (w = 1), so zero offsets give no
		// rotation.
		shakablePart.localRotation = new Quaternion(shakeRotation.x, shakeRotation.y, shakeRotation.z, 1 + shakeRotation.w);
	}

	void Rotate()
	{
		if (currentCraftTime >= 0)
		{

			float per = 1 - Mathf.Clamp01(((craftTime * rotation.fadeoutPercent) - currentCraftTime) / (craftTime * rotation.fadeoutPercent));

			// Speed builds up to maxSpeed and carries over between frames; Activate resets it to
			// 0.
			rotationSpeed += rotation.acceleration * Time.deltaTime;
			if (rotationSpeed > rotation.maxSpeed)
			{
				rotationSpeed = rotation.maxSpeed;
			}

			currentRotation.y += rotationSpeed * per * Time.deltaTime;
			rotaryPart.rotation = Quaternion.Euler(currentRotation);
		}
	}

	Vector3 initialPos;

	// Update is called once per frame
	void Update ()
	{
		if (currentMoveDownTime >= 0)
		{
			if (soundStarted == false)
			{
				Music.PlayCrafting();
				soundStarted = true;
			}

			currentMoveDownTime -= Time.deltaTime;
			// Blend weight is (remaining/total)³, going from 1 at startPos down to 0 at the
			// destination. Halfway through, 0.5³ = 0.125, so the object is already seven-eighths
			// of the way down.
			transform.position = Vector3.Lerp(destinationPos, startPos, Mathf.Pow(Mathf.Clamp01(currentMoveDownTime / moveDownTime), 3));
		}
		else if (currentFillTime >= 0)
		{
			if (fillUpEffect.particleSystem.isPlaying == false)
			{
				fillUpEffect.particleSystem.Play();
			}

			currentFillTime -= Time.deltaTime;
			if (currentFillTime < 0)
			{
				fillUpEffect.particleSystem.Stop();
			}
		}
		else if (beforeCraft >= 0)
		{
			beforeCraft -= Time.deltaTime;

			if (beforeCraft < 0)
			{
				// Setting this hands control to the crafting branch and switches on Rotate and
				// Shake.
				currentCraftTime = craftTime;
				if (craftingEffect != null)
				{
					craftingEffect.particleSystem.Play();
				}

			}
		}
		else if (currentCraftTime >= 0)
		{
			currentCraftTime -= Time.deltaTime;

			if (currentCraftTime < 0)
			{
				currentCraftTime -= Time.deltaTime;
				if (craftingEffect != null)
				{
					craftingEffect.particleSystem.Stop();
				}

			}
		}
		else if (beforeJellySpawn >= 0)
		{
			beforeJellySpawn -= Time.deltaTime;

			if (beforeJellySpawn < 0)
			{
				jelly.SetActive(true);
			}
		}
		else if (beforeGoUp >= 0)
		{
			beforeGoUp -= Time.deltaTime;

			if (beforeGoUp < 0)
			{
				// Destruction is scheduled destroyInTime after this point, and the final branch
				// carries it out.
				destroyAt = Time.time + destroyInTime;
				Showroom.OnCrafterDone();
			}
		}
		else
		{
			readyToPlayTime -= Time.deltaTime;

			moveUpSpeed += moveUpAcceleration * Time.deltaTime;
			transform.position += Vector3.up * moveUpSpeed * Time.deltaTime;

			if (Time.time >= destroyAt)
			{
				Destroy(gameObject);
			}
		}



		Rotate();
		Shake();


	}
}

/*
 * Drives the player's jelly blob: presses come in through the static OnPress, and landing and
 * contact callbacks decide when a jump may actually fire. Jump either launches at once, when
 * OnJellyCollisionStay has seen nearly flat ground this frame, or stores the press time so that
 * OnJellyCollisionEnter can fire it on a landing that comes soon enough. Update kills the blob
 * when DeathSomething.This rises above it, and knocks it loose when it drifts sideways out of its
 * lane. Kill raises the static onDeath, which CameraCtrl and DeathSomething subscribe to. Start
 * needs DeathSomething.This and Showroom.avatar to be set already.
 */
using System;
using UnityEngine;

public class Avatar : MonoBehaviour {
	public delegate void OnDeathDlg();

	public bool showRoom;

	public JellyMesh mesh;

	public float strength;
	public float jumpRotation;
	public float stabilization;
	public float deathSpeed;
	public float minAngle;
	public float stabilizationRotationMin;
	public float stabilizationRotationMax;
	public float height;
	public float jumpAttemptDelay;
	public bool useSimpleSplashEffect;
	public bool useSimpleDeathEffect;
	public bool useSimpleCoinEffect;
	public bool useJumpEffect;

	public AudioClip[] landingSounds;
	public AudioClip[] jumpSounds;
	public AudioClip[] collectableSounds;
	public AudioClip[] deathSounds;

	public float splashDelay = 1;
	public float landingSoundDelay = 1;
	public float splashMinVelocity = 2;
	public float splashSoundMinVelocity = 2;

	public float autoDeathOffset = 2;

	public Vector3 deathDirection = Vector3.zero;

	DeathSomething death;
	/// <summary>
	/// Only Kill invokes this, and only on the main avatar. CameraCtrl and DeathSomething add their
	/// handlers in Start and remove them in OnDestroy.
	/// </summary>
	public static OnDeathDlg onDeath;

	public bool isDead
	{
		get
		{
			return dead;
		}
	}

	Vector3 startPos = Vector3.zero;
	/// <summary>
	/// Goes up on each collision enter and down on each exit. Jump treats a zero count as being
	/// airborne.
	/// </summary>
	int contactCnt = 0;
	/// <summary>
	/// Cleared by the first Stay callback of each frame, then OR-ed with every contact whose normal
	/// has y above 0.9, so it means "on nearly flat ground this frame".
	/// </summary>
	bool hasContacts = false;

	bool jumped = false;
	int frame = 0;

	bool dead = false;

	/// <summary>
	/// A value of -1 means no press is pending. Otherwise it holds the time of a press made in the
	/// air.
	/// </summary>
	float jumpAttemptTime = -1;

	/// <summary>
	/// Start sets all three to Time.time. The two splash times then move forward by splashDelay or
	/// landingSoundDelay after each splash or sound.
	/// </summary>
	float jumpNotEarlierThan = 0;
	float splashNotEarlierThan = 0;
	float splashSoundNotEarlierThan = 0;

	/// <summary>
	/// Shared by input, camera, collectables and DeathSomething. OnEnable sets it unless the avatar
	/// is a showroom copy, and MarkMain also sets it.
	/// </summary>
	public static Avatar This;

	Vector3 lastPosition;

	GameObject jumpEffect;
	float jumpEffectTime = -1;

	GameObject deathEffectInst;

	RigidbodyConstraints initialConstraint;

	void OnEnable()
	{
		if (showRoom == false)
		{
			This = this;
		}

		// Captured before the rotation freeze below is OR-ed in, so that OnGameStarted can restore
		// the unfrozen constraints.
		initialConstraint = mesh.CentralPoint.Body3D.constraints;

		mesh.CentralPoint.Body3D.constraints |= RigidbodyConstraints.FreezeRotationX
			| RigidbodyConstraints.FreezeRotationY
			| RigidbodyConstraints.FreezeRotationZ
			;
		
	}

	/// <summary>
	/// Turns the avatar into a showroom copy: Jump ignores presses and Update returns early after
	/// its death-height check. This is left pointing where it was.
	/// </summary>
	public void ResetMain()
	{
		showRoom = true;
		mesh.enabled = false;
	}

	/// <summary>
	/// Reactivates the reference point objects before the mesh is enabled. The optional hop uses
	/// 30% of strength and fires only on an active GameObject.
	/// </summary>
	public void MarkMain(bool jump = false)
	{
		showRoom = false;
		This = this;


		if (mesh.ReferencePoints != null)
		{
			foreach (var p in mesh.ReferencePoints)
			{
				p.GameObject.SetActive(true);
			}
		}
		
		
		mesh.enabled = true;

		if (gameObject.activeSelf && jump)
		{
			JumpItself(strength * 0.3f);
		}

	}

	// Use this for initialization
	void Start()
	{
		// Update reads this every frame, so DeathSomething's OnEnable must already have run.
		death = DeathSomething.This;

		renderer.material = Showroom.avatar.material;

		startPos = mesh.transform.position;

		jumpNotEarlierThan = Time.time;
		splashNotEarlierThan = Time.time;
		splashSoundNotEarlierThan = Time.time;
		jumpAttemptTime = -1;

		lastPosition = transform.position;

		if (useJumpEffect)
		{
			jumpEffect = Instantiate(Showroom.avatar.tail) as GameObject;
			jumpEffect.transform.parent = transform;
			jumpEffect.transform.localPosition = Vector3.zero;
			jumpEffect.transform.localRotation = Quaternion.identity;
		}


		// Interpolation makes each rigidbody's rendered pose smooth between physics steps.
		foreach (var p in mesh.ReferencePoints)
		{
			p.Body3D.interpolation = RigidbodyInterpolation.Interpolate;
		}
	}

	public static void OnPress(bool isDown)
	{
		if (isDown)
		{
			This.Jump();
		}
	}

	public static void OnGameStarted()
	{
		// Lets the central body rotate again after the freeze applied in OnEnable.
		This.mesh.CentralPoint.Body3D.constraints = This.initialConstraint;
	}

	void OnJellyCollisionEnter(JellyMesh.JellyCollision collision)
	{
		contactCnt++;

		// Buffered jump. With jumpAttemptDelay 0.2 and a press at 10.0, a landing at 10.15 jumps
		// and clears the request, while a landing at 10.3 does not jump.
		if (jumpAttemptTime >= 0 && (Time.time - jumpAttemptTime) < jumpAttemptDelay)
		{
			jumpAttemptTime = -1;
			JumpItself(strength);
		}

		var move = Move.FindMove(collision.Collision.gameObject);
		// Only the first contact's normal is used for the touch and splash tests.
		var normal = collision.Collision.contacts[0].normal;

		var splash = useSimpleSplashEffect ? Showroom.avatar.splash_middle : Showroom.avatar.splash;

		// A Move counts as touched only when the contact normal points upward, as when landing on
		// its top.
		if (move != null && normal.y > 0)
		{
			move.touched = true;
		}

		if (Time.time > splashNotEarlierThan && !dead)
		{
			if ((move == null || move.allowSplash))
			{
				var pos = collision.Collision.contacts[0].point;
				// Splashes only on surfaces whose normal y exceeds 0.6, which is within about 53
				// degrees of upright.
				if (normal.y > 0.6f)
				{

					// The splash sits under the avatar's x and z rather than at the contact point.
					// The normal is flattened in z and used to lift the splash 0.01 off the
					// surface.
					pos.z = transform.position.z;
					pos.x = transform.position.x;

					normal.z = 0;
					normal.Normalize();

					if (collision.Collision.relativeVelocity.magnitude > splashMinVelocity)
					{
						if (collision.Collision.relativeVelocity.y > 0.5f)
						{
							var inst = Instantiate(splash, pos + normal * 0.01f, splash.transform.rotation) as GameObject;
							// Parented to the hit object so it moves with it. The rotation is
							// reapplied as local rotation after parenting.
							inst.transform.parent = collision.Collision.transform;
							inst.transform.localRotation = splash.transform.rotation;
							splashNotEarlierThan = Time.time + splashDelay;
						}

					}
				}
			}
		}

		// The landing sound has its own cooldown and speed threshold and ignores surface angle and
		// Move.
		if (Time.time > splashSoundNotEarlierThan && !dead)
		{
			if (collision.Collision.relativeVelocity.magnitude > splashSoundMinVelocity)
			{
				splashSoundNotEarlierThan = Time.time + landingSoundDelay;

				float absX = Mathf.Abs(collision.Collision.relativeVelocity.x);
				float absY = Mathf.Abs(collision.Collision.relativeVelocity.y);

				Music.PlayAvatarLanding(landingSounds, 1.1f, 1.3f, false, 0.7f);

			}
		}
	}

	void OnJellyCollisionExit(JellyMesh.JellyCollision collision)
	{
		contactCnt--;
	}

	void OnJellyCollisionStay(JellyMesh.JellyCollision collision)
	{

		// Frame-change check: the first Stay callback in a frame resets hasContacts, and later
		// callbacks in the same frame accumulate into it.
		if (Time.frameCount != frame)
		{
			frame = Time.frameCount;
			hasContacts = false;
		}

		if (collision.Collision.gameObject.layer == LayerMask.NameToLayer("Blob"))
		{
			return;
		}

		foreach (var c in collision.Collision.contacts)
		{
			hasContacts |= c.normal.y > 0.9f;
		}
	}

	/// <summary>
	/// Does not set dead. It drops all constraints and pushes forward at 30% of strength, and only
	/// Kill ends the run.
	/// </summary>
	public void KillOffCourse()
	{
		if (dead)
		{
			return;
		}

		if (mesh.ReferencePoints != null)
		{
			foreach (var p in mesh.ReferencePoints)
			{
				p.GameObject.SetActive(true);
			}
		}

		mesh.enabled = true;

		mesh.CentralPoint.Body3D.constraints = RigidbodyConstraints.None;
		mesh.CentralPoint.Body3D.velocity = Vector3.forward * strength * 0.3f;
	}

	/// <summary>
	/// Repeat calls return at once. Showroom copies destroy themselves; the main avatar sets dead,
	/// disables this component and raises onDeath.
	/// </summary>
	public void Kill()
	{
		if (dead)
		{
			return;
		}

		deathDirection = Vector3.zero;

		Instantiate(Showroom.avatar.death01, transform.position, Quaternion.identity);
		Instantiate(useSimpleDeathEffect ? Showroom.avatar.death03_middle : Showroom.avatar.death03, transform.position + Vector3.up * height * 0.8f, Quaternion.identity);

		if (jumpEffect != null && jumpEffect.particleSystem.isPlaying)
		{
			jumpEffect.particleSystem.Stop();
		}

		renderer.enabled = false;

		if (showRoom)
		{
			Destroy(gameObject);
		}
		else
		{
			dead = true;
			enabled = false;
			onDeath();

			Music.PlayAvatarJump(deathSounds, 0.9f, 1.1f, false, 1f);

		}

	}


	/// <summary>
	/// Checks run in order: showroom, dead, then cooldown. On ground the jump fires now; in the air
	/// the press is stored for OnJellyCollisionEnter.
	/// </summary>
	void Jump(bool fromShowRoom = false)
	{
		if (fromShowRoom == false && showRoom)
			return;
		if (dead)
			return;

		if (Time.time < jumpNotEarlierThan)
			return;

		jumped = true;

		// A zero count overrides a stale hasContacts left over from an earlier frame's Stay.
		if (contactCnt == 0)
			hasContacts = false;

		if (hasContacts)
		{
			JumpItself(strength);
		}
		else
		{
			jumpAttemptTime = Time.time;
		}


	}

	/// <summary>
	/// Zeroes every reference point's velocity, then launches the central body along a random tilt
	/// divided by its y component so that vertical speed always equals power. For a raw direction
	/// (0.5, 1, 0), normalized to (0.447, 0.894, 0), dividing by 0.894 gives (0.5, 1, 0) × power.
	/// </summary>
	void JumpItself(float power)
	{

		if (dead)
			return;

		// Clearing this blocks a second press from jumping before the next Stay callback sees
		// ground.
		hasContacts = false;
		foreach (var p in mesh.ReferencePoints)
		{
			p.Body3D.velocity = Vector3.zero;
		}
		Vector3 dir = Vector3.up;

		dir.x = UnityEngine.Random.Range(-0.9f, 0.9f);
		dir.z = UnityEngine.Random.Range(-0.9f, 0.9f);
		dir.Normalize();

		float dot = Vector3.Dot(Vector3.up, dir);
		mesh.CentralPoint.Body3D.velocity = (dir * power) / dot;

		if (jumpSounds.Length > 0)
		{
			Music.PlayAvatarJump(jumpSounds, 1.1f, 1.3f, false, 1f);
		}

		if (jumpEffect != null)
		{
			
			// Stop then Play restarts the trail. jumpEffectTime starts the 0.1 second grace period
			// checked in Update.
			jumpEffect.particleSystem.Stop();
			jumpEffect.particleSystem.Play();
			jumpEffectTime = Time.time;
		}
	}

	void UpdateInShowRoom()
	{

	}

	// Update is called once per frame
	void Update()
	{

		// Runs before the showroom return, so showroom copies are destroyed too when the hazard
		// passes them.
		if (death.transform.position.y > transform.position.y)
		{
			Kill();
		}


		if (showRoom)
		{
			UpdateInShowRoom();
			return;
		}

		if (dead)
		{
			mesh.AddForce(deathDirection * deathSpeed, true, ForceMode.Impulse);
			if (deathEffectInst != null)
			{
				deathEffectInst.transform.rotation = Quaternion.identity;
			}
			return;
		}

		if (!IngameUI.isRunning)
		{
			return;
		}


		// If any reference point is more than autoDeathOffset from startPos.x (for example x 2.3
		// against 0 with an offset of 2), the avatar is knocked loose toward that point, flattened
		// in z.
		foreach (var point in mesh.ReferencePoints)
		{
			float dist = Mathf.Abs(point.GameObject.transform.position.x - startPos.x);
			if (dist > autoDeathOffset)
			{
				KillOffCourse();
				deathDirection = point.GameObject.transform.position - mesh.CentralPoint.GameObject.transform.position;
				deathDirection.z = 0;
				deathDirection.Normalize();
				return;
			}
		}


		Vector3 delta = transform.position - lastPosition;
		// The trail stops once the avatar is descending and at least 0.1 seconds have passed since
		// the jump.
		if (jumpEffect != null
			&& jumpEffect.particleSystem.isPlaying
			&& (Time.time - jumpEffectTime) > 0.1f
			&& delta.y < 0
		)
		{
			jumpEffect.particleSystem.Stop();
		}


		Vector3 targetDir = startPos - transform.position;
		targetDir.y = 0;
		targetDir.z = 0;

		Vector3 newDir = targetDir;
		newDir.Normalize();


		float tilt = Vector3.Angle(transform.up, Vector3.up);

		float stabilizationRotation = Mathf.Lerp(stabilizationRotationMin, stabilizationRotationMax, (tilt - minAngle) / (90 - minAngle));


		float sign = Mathf.Sign(Vector3.Cross(transform.up, Vector3.up).z);
		float rot = Mathf.Abs(tilt) / Time.deltaTime;
		stabilizationRotation = Mathf.Min(stabilizationRotation, rot);

		float diff = Mathf.Abs(targetDir.x) * stabilization;

		// The early returns above skip this line, so delta then spans more than one frame.
		lastPosition = transform.position;
	}
}

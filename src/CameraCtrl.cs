/*
 * Moves the camera vertically toward a smoothed target that normally only rises. The target is
 * held to at most maxOffsetFromAvatar above the avatar, and the camera never drops below the
 * highest point it has reached. In head-start mode it follows the avatar's height directly. On
 * death it aims 10 units above the avatar, locks the target, switches to the death speeds and
 * shakes its rotation through iTween.
 */
using UnityEngine;

public class CameraCtrl : MonoBehaviour
{
	public float blendSpeed;
	public float offset;
	Vector3 target;

	float initialFov;
	public float maxOffsetFromAvatar;

	public float maxOffsetFromAvatarWhenDead;
	public float blendSpeedWhenDead;

	bool finished = false;

	public float shakeAmplitudeZ = 0.2f;
	public float shakeAmplitudeY = 0.2f;
	public float shakeDuration = 0.5f;

	public float headUpBlendSpeed;
	bool headStart;
	/// <summary>
	/// The highest local y reached so far, starting from the initial position; the smoothed target
	/// is never set below it.
	/// </summary>
	float maxHeight;

	static CameraCtrl This;

	void OnEnable()
	{
		This = this;
	}

	void Start()
	{
		initialFov = Camera.main.fieldOfView;
		target = transform.localPosition;

		maxHeight = transform.localPosition.y;

		Avatar.onDeath += OnDeath;
	}

	void OnDestroy()
	{
		Avatar.onDeath -= OnDeath;
	}

	void OnDeath()
	{
		// Must come before finished is set, because MoveTo ignores calls once finished is true.
		MoveTo(Avatar.This.transform.localPosition + Vector3.up * 10);

		finished = true;
		blendSpeed = blendSpeedWhenDead;
		maxOffsetFromAvatar = maxOffsetFromAvatarWhenDead;

		iTween.ShakeRotation(gameObject, new Vector3(0.1f, shakeAmplitudeY, shakeAmplitudeZ), shakeDuration);

	}

	public static void MoveUp(Vector3 to)
	{
		This.MoveUpImpl(to);
	}

	/// <summary>
	/// Unlike MoveUp, this can also lower the target.
	/// </summary>
	public static void MoveTo(Vector3 to)
	{
		if (This.finished)
			return;

		This.target.y = to.y;
	}


	public static void HeadStart(bool enable)
	{
		This.headStart = enable;
	}

	void MoveUpImpl(Vector3 to)
	{
		if (finished)
			return;

		if (to.y > target.y)
		{
			target.y = to.y;
		}
	}

	/// <summary>
	/// Vertical fov = 2·atan(tan(horizontal/2)/aspect). For 90° at aspect 2: tan 45° = 1, divided
	/// by 2 is 0.5, atan gives 26.57°, doubled is 53.13°.
	/// </summary>
	float xfov_to_yfov(float xfov, float aspect)
	{
		xfov = xfov * Mathf.Deg2Rad;
		var yfov = 2f * Mathf.Atan(Mathf.Tan(xfov * 0.5f) / aspect);
		return yfov * Mathf.Rad2Deg;
	}

	// Update is called once per frame
	void Update()
	{

		if (Input.GetKeyUp(KeyCode.Escape))
		{
			Application.Quit();
		}

		if (headStart)
		{
			float avatarH = Avatar.This.transform.localPosition.y;
			target.y = Mathf.Max(maxHeight, avatarH);
			transform.localPosition = Vector3.Lerp(transform.localPosition, target, headUpBlendSpeed * Time.deltaTime);
		}
		else
		{
			float avatarH = Avatar.This.transform.localPosition.y;

			Vector3 t = target;
			// The cap is applied before offset is added. With avatar at 5, target at 12, a cap of
			// 4 and an offset of 1, the camera aims at 10.
			if (target.y - avatarH > maxOffsetFromAvatar)
			{
				t.y = Avatar.This.transform.localPosition.y + maxOffsetFromAvatar;
			}

			t.y += offset;

			t.y = Mathf.Max(maxHeight, t.y);

			// Each frame the camera covers a blendSpeed × deltaTime fraction of the remaining gap;
			// Vector3.Lerp clamps that fraction at 1.
			transform.localPosition = Vector3.Lerp(transform.localPosition, t, blendSpeed * Time.deltaTime);

			maxHeight = Mathf.Max(maxHeight, transform.localPosition.y);


		}

	}
}

/*
 * Plays music and game sounds through five AudioSources created on one long-lived object, and the
 * static methods reach that instance through This. The first instance to enable keeps itself
 * across level loads and later copies destroy themselves, so the mute flags stay with the first
 * one. Effect calls pass through PlaySound, which drops them while sound is muted, and Play then
 * picks a random clip and pitch. The music starts only from the muteMusic setter, so Start's copy
 * of the saved flag is what first plays it.
 */
using UnityEngine;

/// <summary>
/// Background music and sound effects, each on its own AudioSource; one instance survives level
/// loads like GameState.
/// </summary>
public class Music : MonoBehaviour
{
	static Music This;

	public AudioClip[] musicClips;
	public AudioClip[] craftingClips;

	AudioSource background;
	AudioSource crafting;
	AudioSource landing;
	AudioSource jump;
	AudioSource common;

	bool soundOff;
	bool musicOff;

	void OnEnable()
	{
		// A duplicate from a reloaded scene destroys itself.
		if (This != null)
		{
			Destroy(gameObject);
			return;
		}

		DontDestroyOnLoad(gameObject);
		This = this;

		background = gameObject.AddComponent<AudioSource>();
		crafting = gameObject.AddComponent<AudioSource>();
		landing = gameObject.AddComponent<AudioSource>();
		jump = gameObject.AddComponent<AudioSource>();
		common = gameObject.AddComponent<AudioSource>();
	}

	void Start()
	{
		// GameState's Start has already loaded the save table, because the scene creates it first.
		muteSound = GameState.muteSounds;
		muteMusic = GameState.muteMusic;
	}

	public static bool muteSound
	{
		get
		{
			return This.soundOff;
		}
		set
		{
			This.soundOff = value;
			if (value)
			{
				// Muting stops the four effect sources; the background music has its own flag.
				This.crafting.Stop();
				This.landing.Stop();
				This.jump.Stop();
				This.common.Stop();
			}
		}
	}

	public static bool muteMusic
	{
		get
		{
			return This.musicOff;
		}
		set
		{
			This.musicOff = value;
			if (value)
				This.background.Stop();
			else if (!This.background.isPlaying)
				Play(This.background, This.musicClips, 1f, 1f, true, 1f);
		}
	}

	public static void PlayAvatarLanding(AudioClip[] clips, float minPitch, float maxPitch, bool loop, float volume)
	{
		PlaySound(This.landing, clips, minPitch, maxPitch, loop, volume);
	}

	public static void PlayAvatarJump(AudioClip[] clips, float minPitch, float maxPitch, bool loop, float volume)
	{
		PlaySound(This.jump, clips, minPitch, maxPitch, loop, volume);
	}

	public static void PlayCommonSound(AudioClip[] clips, float pitch)
	{
		// Min and max are the same pitch, so Random.Range returns exactly that pitch.
		PlayCommonSound(clips, pitch, pitch);
	}

	public static void PlayCommonSound(AudioClip[] clips, float minPitch, float maxPitch, bool loop = false, float volume = 1f)
	{
		PlaySound(This.common, clips, minPitch, maxPitch, loop, volume);
	}

	public static void PlayCrafting()
	{
		PlaySound(This.crafting, This.craftingClips, 1f, 1f, false, 1f);
	}

	static void PlaySound(AudioSource source, AudioClip[] clips, float minPitch, float maxPitch, bool loop, float volume)
	{
		if (!This.soundOff)
			Play(source, clips, minPitch, maxPitch, loop, volume);
	}

	static void Play(AudioSource source, AudioClip[] clips, float minPitch, float maxPitch, bool loop, float volume)
	{
		// A null or empty list plays nothing and leaves the source as it was.
		if (clips == null || clips.Length == 0)
			return;

		// The int Random.Range excludes its upper bound: three clips give index 0, 1 or 2.
		source.clip = clips[Random.Range(0, clips.Length)];
		source.pitch = Random.Range(minPitch, maxPitch);
		source.loop = loop;
		source.volume = volume;
		source.Play();
	}
}

// Stand-in for the iTween animation plug-in: each call adds a component that moves, turns, scales or
// shakes its object over the time (scaled time) and then removes itself.
using UnityEngine;

public class iTween : MonoBehaviour
{
	enum Kind { Move, Rotate, Scale, ShakeScale, ShakeRotation }

	Kind kind;
	bool done;
	float time;
	float elapsed;
	Vector3 from;
	Vector3 to;

	public static void MoveTo(GameObject target, Vector3 position, float time)
	{
		iTween t = Begin(target, Kind.Move, time);
		t.from = target.transform.position;
		t.to = position;
	}

	public static void RotateTo(GameObject target, Vector3 eulerAngles, float time)
	{
		iTween t = Begin(target, Kind.Rotate, time);
		t.from = target.transform.rotation.eulerAngles;
		// The target angles are moved next to the start ones, so the turn takes the short way.
		t.to = t.from + new Vector3(Turn(t.from.x, eulerAngles.x), Turn(t.from.y, eulerAngles.y), Turn(t.from.z, eulerAngles.z));
	}

	public static void ScaleTo(GameObject target, Vector3 scale, float time)
	{
		iTween t = Begin(target, Kind.Scale, time);
		t.from = target.transform.localScale;
		t.to = scale;
	}

	public static void ShakeScale(GameObject target, Vector3 amount, float time)
	{
		Shake(target, Kind.ShakeScale, amount, time, target.transform.localScale);
	}

	public static void ShakeRotation(GameObject target, Vector3 amount, float time)
	{
		Shake(target, Kind.ShakeRotation, amount, time, target.transform.localEulerAngles);
	}

	static void Shake(GameObject target, Kind kind, Vector3 amount, float time, Vector3 current)
	{
		iTween old = Find(target, kind);
		iTween t = Begin(target, kind, time);
		// A shake that replaces a running one keeps the value from before the first shake.
		t.from = old != null ? old.from : current;
		t.to = amount;
	}

	static iTween Find(GameObject target, Kind kind)
	{
		foreach (iTween t in target.GetComponents<iTween>())
		{
			if (t.kind == kind && !t.done)
			{
				return t;
			}
		}
		return null;
	}

	// A new tween of a kind replaces the running one of that kind on the object.
	static iTween Begin(GameObject target, Kind kind, float time)
	{
		iTween t = Find(target, kind);
		if (t == null)
		{
			t = target.AddComponent<iTween>();
			t.kind = kind;
		}
		t.time = time;
		t.elapsed = 0f;
		return t;
	}

	void Update()
	{
		elapsed += Time.deltaTime;
		float f = time > 0f ? Mathf.Clamp01(elapsed / time) : 1f;
		bool end = f >= 1f;
		switch (kind)
		{
			case Kind.Move:
				transform.position = Vector3.Lerp(from, to, f);
				break;
			case Kind.Rotate:
				transform.rotation = Quaternion.Euler(Vector3.Lerp(from, to, f));
				break;
			case Kind.Scale:
				transform.localScale = Vector3.Lerp(from, to, f);
				break;
			case Kind.ShakeScale:
				transform.localScale = end ? from : from + Jiggle();
				break;
			case Kind.ShakeRotation:
				transform.localEulerAngles = end ? from : from + Jiggle();
				break;
		}
		if (end)
		{
			done = true;
			Destroy(this);
		}
	}

	static float Turn(float from, float to)
	{
		float d = (to - from) % 360f;
		if (d > 180f)
		{
			d -= 360f;
		}
		else if (d < -180f)
		{
			d += 360f;
		}
		return d;
	}

	Vector3 Jiggle()
	{
		return new Vector3(Random.Range(-to.x, to.x), Random.Range(-to.y, to.y), Random.Range(-to.z, to.z));
	}
}

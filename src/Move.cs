/*
 * Base component for moving platforms. It holds the scoring, camera, timing and state fields that
 * subclasses and other code read. Subclasses set hasDone when the move counts as finished and
 * hasClosed when the target is reached. FindMove locates the Move tied to any game object.
 */
using UnityEngine;

public class Move : MonoBehaviour {

	public int points = 1;
	public bool main = true;
	public bool trackThis = true;
	public float height;
	public float heightToNext;
	public float camHeight;
	public float delayToNext;
	public bool followAvatar;
	public float deathSpeedMultiplier = 1f;
	public float avatarOffset = 2f;
	[HideInInspector]
	public float normalizedDoneDistance;
	public bool simpleContactEffect;
	[HideInInspector]
	public bool allowSplash = true;
	[HideInInspector]
	public bool scored;
	[HideInInspector]
	public bool touched;
	[HideInInspector]
	public Vector3 startPoint;
	[HideInInspector]
	public float delay;
	[HideInInspector]
	public DeathSomething death;

	public string[] forbidden;

	[HideInInspector]
	public bool hasDone;
	[HideInInspector]
	public bool hasClosed;

	public virtual void OnPositionChanged() {
		
	}

	public static Move FindMove(GameObject inGO) {
		if (inGO == null) return null;

		// The object and its children are searched first. Only if nothing is found does the search
		// walk up through the ancestors, stopping at the first one that has a Move. It returns
		// null if none is found.
		Move m = (Move) inGO.GetComponentInChildren(typeof(Move));
		
		if (m == null) {
			GameObject go = inGO;
			while (go.transform.parent != null) {
				go = go.transform.parent.gameObject;
				m = (Move) go.GetComponent(typeof(Move));
				if (m != null) break;
			}
		}

		return m;
	}
}

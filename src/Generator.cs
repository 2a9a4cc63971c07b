/*
 * Spawns a vertical stack of platform prefabs while a run is in progress, picking each from the
 * sets of the current difficulty level and placing it above the previous one. Start sorts the
 * levels by priority and starts the timers. OnGameStarted then sets the start point and starting
 * priority that Update relies on. Each frame, Update lays the levels out on a timeline, scores
 * platforms the avatar has climbed past, and, once the tracked Move is done, asks FetchPrefab for
 * the next prefab, then configures, positions and records it in a capped list. Collectables are
 * spawned now and then and are all destroyed when the avatar dies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Generator : MonoBehaviour
{
	/// <summary>
	/// Set in OnEnable; the static members work through the most recently enabled instance.
	/// </summary>
	private static Generator This;

	public DeathSomething death;
	public Material newRecordMaterial;
	public GameObject collectable;
	public AudioClip[] newRecord;
	/// <summary>
	/// Range in seconds for the cooldown after a platform is allowed to move up.
	/// </summary>
	public float moveUpTimeMin, moveUpTimeMax;
	public float screenShotDelayMin, screenShotDelayMax;
	public float fadeInTime = 0.5f;

	[Serializable]
	public class Set
	{
		public string name;
		public GameObject[] prefabs;
		public bool inSequence;
		public int spawnNumberMin;
		public int spawnNumberMax;
		/// <summary>
		/// A chosen set's recycleCounter is reset to this, and every set's counter drops by one at
		/// each set selection, so the set is a candidate again only once its counter reaches zero
		/// or below.
		/// </summary>
		public int recycleIn;

		/// <summary>
		/// Prefabs still to take from this set before another set is chosen.
		/// </summary>
		[HideInInspector]
		public int spawnNumber;
		[HideInInspector]
		public int recycleCounter;
		public float minDelay;
		public float maxDelay;

		/// <summary>
		/// Combined with the level's own probability by taking the smaller of the two.
		/// </summary>
		public float moveUpProbability = 0.5f;
		/// <summary>
		/// The done distance is drawn from this range and given to the main Move's
		/// normalizedDoneDistance.
		/// </summary>
		public float minDoneDistance = 1.0f;
		public float maxDoneDistance = 1.0f;
	}

	[Serializable]
	public class DifficultyLevel
	{
		public string name;
		/// <summary>
		/// Levels are sorted ascending by this, and levels below startPriority get no time slot.
		/// </summary>
		public int priority;
		/// <summary>
		/// While above zero, the level stays current even after later levels have started; each
		/// fetched prefab lowers it by one.
		/// </summary>
		public int count;
		public float duration;
		public float collectableUpTimeMin;
		public float collectableUpTimeMax;
		[HideInInspector]
		public float time;
		public Set[] sets;
		[HideInInspector]
		public Set currentSet;

		public bool enabled = true;
		public float moveUpProbability = 0.5f;
		public float collectableProbablity = 0.5f;
		/// <summary>
		/// False while a sequence set is part-way through, which keeps the level current.
		/// </summary>
		[HideInInspector]
		public bool canBeCanceled = true;
	}

	List<GameObject> generated = new List<GameObject>();
	/// <summary>
	/// When this many platforms exist, the oldest is destroyed before a new one is added.
	/// </summary>
	public int maxCnt = 5;
	Vector3 startPoint;
	Move lastMovable;
	GameObject lastObject;
    bool highScoreReached;

	void OnEnable()
	{
		This = this; 
	}

	void Start()
	{
		nextMoveUpTime = Time.time + UnityEngine.Random.Range(moveUpTimeMin, moveUpTimeMax);
		nextScreenShotTime = Time.time;

		death = DeathSomething.This;
		Avatar.onDeath += OnDeath;

		UnityEngine.Random.seed = DateTime.Now.Second * DateTime.Now.Millisecond;

		// Bubble sort ascending by priority; the strict comparison keeps levels with equal
		// priority in their order, so difficulty[0] is the lowest priority.
		for(int i = 0; i < difficulty.Length - 1; i++)
		{
			for(int j = 0; j < difficulty.Length - i - 1; j++)
			{
				if(difficulty[j].priority > difficulty[j + 1].priority)
				{
					DifficultyLevel tmp = difficulty[j];
					difficulty[j] = difficulty[j + 1];
					difficulty[j + 1] = tmp;
				}
			}
		}

		// The first collectable timer uses the range of the lowest-priority level, so difficulty
		// must not be empty.
		nextCollectableTime = Time.time + 
			UnityEngine.Random.Range(difficulty[0].collectableUpTimeMin, difficulty[0].collectableUpTimeMax);
	}

    void OnDestroy()
    {
		Avatar.onDeath -= OnDeath;
	}

	bool dead;
	void OnDeath()
	{
		// Stops further screenshots in Update.
		dead = true;

		for(int i = 0; i < collectables.Count; i++)
		{
			if(collectables[i] != null)
				GameObject.Destroy(collectables[i]);
		}
		collectables.Clear();
	}

    public static Vector3 startPosition { get { return This.startPoint; } }

	int startPriority;
	/// <summary>
	/// The start point keeps the avatar's x and z but takes y from pos. ahead maps 0→0, 1→3, 2→4
	/// and anything else to 5.
	/// </summary>
	public static void OnGameStarted(Vector3 pos, int ahead)
	{
		Vector3 tmp = Avatar.This.transform.position;
		tmp.y = pos.y;
		This.startPoint = tmp;

		if(ahead == 0)
			This.startPriority = 0;
		else if(ahead == 1)
			This.startPriority = 3;
		else if(ahead == 2)
			This.startPriority = 4;
		else
			This.startPriority = 5;
	}

	/// <summary>
	/// Makes up to 20 attempts. When no set is current or the current set is used up, a new set is
	/// drawn from candidates: sets that differ from the current one, have prefabs and whose recycle
	/// counter has run out, or any set when the level has fewer than two.
	/// </summary>
	GameObject FetchPrefab(Move last, DifficultyLevel level)
	{
		Set set = level.currentSet;

		int index = 0;

		int tries = 20;

		while (tries > 0)
		{
			tries--;

			if (level.currentSet == null || level.currentSet.spawnNumber <= 0)
			{
				List<Set> candidates = new List<Set>();

				foreach (Set levelSet in level.sets)
				{
					if ((levelSet != level.currentSet && levelSet.prefabs.Length > 0 && levelSet.recycleCounter <= 0) || level.sets.Length < 2)
						candidates.Add(levelSet);

					levelSet.recycleCounter--;
				}

				level.currentSet = candidates[UnityEngine.Random.Range(0, candidates.Count)];

				set = level.currentSet;
				set.recycleCounter = set.recycleIn;

				level.canBeCanceled = !set.inSequence;

				// A sequence set yields all of its prefabs in order. Otherwise the count comes
				// from Random.Range with an exclusive max, so min 2 and max 5 give 2, 3 or 4.
				if (set.inSequence)
					set.spawnNumber = set.prefabs.Length;
				else
					set.spawnNumber = UnityEngine.Random.Range(set.spawnNumberMin, set.spawnNumberMax);

				// A count of zero leaves spawnNumber at zero, so the next attempt picks another
				// set.
				if (set.spawnNumber == 0)
					continue;
			}

			// Length 4 with spawnNumber 4 gives index 0, then 1, 2 and 3 as spawnNumber falls.
			if (set.inSequence)
				index = set.prefabs.Length - set.spawnNumber;
			else
				index = UnityEngine.Random.Range(0, set.prefabs.Length);

			// Up to 50 picks try to avoid prefab names the previous Move forbids; in a sequence, a
			// forbidden prefab is skipped by moving the sequence on.
			if (last != null && last.forbidden != null)
			{
				int pickTries = 50;

				for (; pickTries > 0; pickTries--)
				{
					if (Array.FindIndex(last.forbidden, delegate(string forbObj) { return forbObj == set.prefabs[index].name; }) < 0)
						break;

					if (set.inSequence)
					{
						set.spawnNumber--;

						if (set.spawnNumber == 0)
						{
							level.canBeCanceled = true;
							break;
						}

						index = set.prefabs.Length - set.spawnNumber;
					}
					else
						index = UnityEngine.Random.Range(0, set.prefabs.Length);
				}

				// After 50 failures, a linear scan takes the first allowed prefab; if none exists,
				// the set is marked used up so the next attempt picks another set.
				if (pickTries <= 0)
				{
					bool found = false;
					for (int i = 0; i < set.prefabs.Length; i++)
					{
						bool forbidden = false;
						foreach (string obj in last.forbidden)
						{
							if (obj == set.prefabs[i].name)
							{
								forbidden = true;
								break;
							}
						}

						if (!forbidden)
						{
							index = i;
							found = true;
							break;
						}
					}

					if (found)
						break;

					level.currentSet.spawnNumber = 0;
				}
				else
					break;
			}
			else
				break;
		}

		if (level.count > 0)
			level.count--;

		set.spawnNumber--;

		if (set.spawnNumber == 0)
			level.canBeCanceled = true;

		return set.prefabs[index];
	}

	float nextMoveUpTime;
	float nextCollectableTime;
	float nextScreenShotTime;
	void Update()
	{
		if (!IngameUI.isRunning)
			return;

		float currentTime = IngameUI.startedTime;

		// Lays the levels back to back from the run's start: with startedTime 10 and durations 30
		// and 20, they begin at 10 and 40. Skipped levels get no duration and their count is
		// cleared.
		foreach (DifficultyLevel it in difficulty)
		{
			it.time = currentTime;

			if (it.priority >= startPriority && it.enabled)
				currentTime += it.duration;
			else
				it.count = 0;
		}

		DifficultyLevel currentDifficulty = null;

		// The current level is the last enabled level that has started, but a level that still has
		// count left or is mid-sequence holds its place.
		foreach (DifficultyLevel it in difficulty)
		{
			if (!it.enabled)
				continue;

			if (Time.time < it.time)
				break;

			currentDifficulty = it;

			if (it.count > 0 || !it.canBeCanceled)
				break;
		}

		if (generated.Count != 0)
		{
			foreach (GameObject it in generated)
			{
				Component[] moves = it.GetComponentsInChildren(typeof(Move));

				foreach (Move move in moves)
				{
					// Once the avatar's center is above a platform, the camera rises to it, and a
					// main, touched platform is scored only once; the new-record effect fires at
					// most once per Generator.
					if (Avatar.This.transform.position.y + Avatar.This.height * 0.5f > move.transform.position.y)
					{
						CameraCtrl.MoveUp(move.startPoint + Vector3.up * move.camHeight);

						if (!move.scored && move.main && move.touched)
						{
                            if (Scores.Count(move.points) && !highScoreReached)
                            {
                                NewRecordObject record = move.GetComponentInChildren<NewRecordObject>();
                                if (record != null)
                                {
                                    highScoreReached = true;
                                    record.Activate(newRecordMaterial, fadeInTime);
                                    Music.PlayCommonSound(newRecord, 1.0f, 1.0f);
                                }
                            }

                            move.scored = true;
						}
					}
				}
			}
		}

		if (lastMovable != null && lastMovable.followAvatar && !Avatar.This.isDead)
			CameraCtrl.MoveTo(Avatar.This.transform.position + Vector3.up * lastMovable.avatarOffset);

		if (Time.time > nextScreenShotTime && !dead)
		{
			nextScreenShotTime = Time.time + UnityEngine.Random.Range(screenShotDelayMin, screenShotDelayMax);
			Screenshot.Take();
		}

		// The next platform is made only when none is tracked yet or the tracked one reports done.
		if (lastMovable == null || lastMovable.hasDone)
		{
			GameObject go = FetchPrefab(lastMovable, currentDifficulty);
			if (go == null)
				return;

			if (generated.Count == maxCnt)
			{
				GameObject.Destroy(generated[0]);
				generated.RemoveAt(0);
			}


			lastObject = GameObject.Instantiate(go) as GameObject;

			// Each Move waits at least a delay drawn from the set's range, or the previous
			// platform's delayToNext if that is longer.
			float minDelay = UnityEngine.Random.Range(currentDifficulty.currentSet.minDelay, currentDifficulty.currentSet.maxDelay);
			float minDoneDistance = UnityEngine.Random.Range(currentDifficulty.currentSet.minDoneDistance, currentDifficulty.currentSet.maxDoneDistance);
			Move newLastMovable = null;

			Component[] moves = lastObject.GetComponentsInChildren(typeof(Move));
			foreach (Move move in moves)
			{
				move.delay = lastMovable == null ? 0.0f : lastMovable.delayToNext;
				move.delay = Mathf.Max(move.delay, minDelay);

				if (move.main)
				{
					move.normalizedDoneDistance = minDoneDistance;
				}

				// Each prefab needs a Move that is both main and trackThis, because newLastMovable
				// is used without a null check below.
				if(move.main && move.trackThis)
					newLastMovable = move;

				move.death = death;
			}

			Renderer[] renderers = lastObject.GetComponentsInChildren<Renderer>();
			foreach(var r in renderers)
			{
				r.material = Showroom.platform;
			}

			// Moving up needs both a chance win and an expired cooldown, and taking it restarts
			// the cooldown. Otherwise every LinearMove gets -1 as its moveUpDistance.
			bool moveUp = UnityEngine.Random.value < Mathf.Min(currentDifficulty.moveUpProbability, currentDifficulty.currentSet.moveUpProbability);
			if(moveUp && Time.time > nextMoveUpTime)
				nextMoveUpTime = Time.time + UnityEngine.Random.Range(moveUpTimeMin, moveUpTimeMax);
			else if(Time.time <= nextMoveUpTime)
				moveUp = false;


			LinearMove[] linearMoves = lastObject.GetComponentsInChildren<LinearMove>();
			foreach (LinearMove move in linearMoves)
			{
				if(!moveUp)
					move.moveUpDistance = -1.0f;
			}

			// Height 1, avatar height 2 and a previous heightToNext of 0.5 raise the start point
			// by 3.5.
			startPoint += Vector3.up * (newLastMovable.height + Avatar.This.height);

			if (lastMovable != null)
				startPoint += Vector3.up * lastMovable.heightToNext;

			lastObject.transform.position = startPoint;

			// Moves get their start point only after the object is positioned, so
			// OnPositionChanged sees the final location.
			foreach (Move move in moves)
			{
				move.startPoint = startPoint;
				move.OnPositionChanged();
			}

			lastMovable = newLastMovable;
			generated.Add(lastObject);

			if(!lastMovable.followAvatar)
				CameraCtrl.MoveUp(startPoint);

			death.SetTarget(startPoint);
			death.speedMultiplier = lastMovable.deathSpeedMultiplier;

			// A collectable needs both a chance win and an expired cooldown; it sits half the new
			// platform's height above the start point.
			if (UnityEngine.Random.value < currentDifficulty.collectableProbablity && Time.time > nextCollectableTime)
			{
				nextCollectableTime = Time.time + UnityEngine.Random.Range(currentDifficulty.collectableUpTimeMin, currentDifficulty.collectableUpTimeMax);

				GameObject collectableObject = GameObject.Instantiate(collectable,
				                                        startPoint + Vector3.up * newLastMovable.height * 0.5f, Quaternion.identity) as GameObject;

				collectables.Add(collectableObject);
			}
		}

		for (int i = 0; i < collectables.Count; i++)
		{
			// i-- rechecks the element that shifted into the removed slot.
			if (collectables[i] == null)
			{
				collectables.RemoveAt(i);
				i--;
			}
		}
	}

	List<GameObject> collectables = new List<GameObject>();
	public Generator.DifficultyLevel[] difficulty;
	public UILabel currentDifficulty;
	public UILabel currentSet;
	public UILabel currentPlatform;
	public UILabel prevPlatform;
}

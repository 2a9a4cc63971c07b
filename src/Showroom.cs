using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The menu's jelly picker: shows one skin on the main jelly, lets a swipe browse the skins and
/// crafts a random skin that is not owned yet. Its Start must run before the Avatar's Start.
/// </summary>
public class Showroom : MonoBehaviour
{
	[Serializable]
	public class Skin
	{
		public string name;
		public Material material;
		public GameObject tail;
		public GameObject splash;
		public GameObject splash_middle;
		public GameObject death01;
		public GameObject death03;
		public GameObject death03_middle;
		public GameObject coin01;
		public GameObject coin02;
		public GameObject coin02_middle;
	}

	public static Showroom This;

	public Skin[] skins;
	public Material platformMaterial;
	public GameObject crafterPrefab;
	public Transform crafterPoint;
	public float swipeThreshold = 30f;

	int shown;
	bool isCrafting;
	Crafter crafter;
	Vector3 dragStart;
	bool swiped;
	bool pressed;

	public static Skin avatar { get { return This.skins[This.shown]; } }
	public static Material platform { get { return This.platformMaterial; } }
	public static bool canPlay { get { return Owns(This.shown); } }
	public static bool crafting { get { return This.isCrafting; } }
	public static float fillProgress { get { return This.crafter != null ? This.crafter.fillProgress : 0f; } }

	public static bool hasSmthToCraft
	{
		get
		{
			for (int i = 0; i < This.skins.Length; i++)
			{
				if (!Owns(i))
					return true;
			}
			return false;
		}
	}

	public static bool canUnlockNow
	{
		get
		{
			return !crafting && hasSmthToCraft && GameState.collectables >= GameState.This.jellyCost;
		}
	}

	void OnEnable()
	{
		This = this;
	}

	void Start()
	{
		// GameState's Start has already loaded the save table, because the scene creates it first.
		shown = GameState.selectedSkin;
	}

	static bool Owns(int index)
	{
		// Skin 0 is owned from the first launch; the list is null until the first craft.
		string[] owned = GameState.availableSkins;
		return index == 0 || (owned != null && Array.IndexOf(owned, This.skins[index].name) >= 0);
	}

	static void Show(int index)
	{
		This.shown = index;
		Avatar.This.renderer.material = avatar.material;
		if (Owns(index))
			GameState.selectedSkin = index;
	}

	public static void SpawnRandom()
	{
		List<int> left = new List<int>();
		for (int i = 0; i < This.skins.Length; i++)
		{
			if (!Owns(i))
				left.Add(i);
		}
		Show(left[UnityEngine.Random.Range(0, left.Count)]);

		This.isCrafting = true;
		GameObject go = Instantiate(This.crafterPrefab, This.crafterPoint.position, This.crafterPrefab.transform.rotation) as GameObject;
		This.crafter = go.GetComponent<Crafter>();
		This.StartCoroutine(ActivateLater(This.crafter));
	}

	static IEnumerator ActivateLater(Crafter c)
	{
		// Crafter.Start sets enabled = false, so Activate waits until that Start has run.
		yield return null;
		c.Activate();
	}

	public static void OnCrafterDone()
	{
		string[] had = GameState.availableSkins;
		int n = had == null ? 0 : had.Length;
		string[] now = new string[n + 1];
		if (had != null)
			had.CopyTo(now, 0);
		now[n] = avatar.name;
		GameState.availableSkins = now;
		GameState.selectedSkin = This.shown;
		This.isCrafting = false;

		// The crafted jelly leaves the crafter, which rises and destroys itself later.
		GameObject jelly = This.crafter.jelly;
		jelly.transform.parent = null;
		Avatar.This.ResetMain();
		jelly.GetComponent<Avatar>().MarkMain(true);

		IngameUI.OnCraftingDone();

		if (n == 0)
			Analytics.OnFirstCraft();
		// Skin 0 plus the crafted ones.
		Analytics.OnCraft(n + 2);
	}

	public static void StartDrag()
	{
		This.dragStart = Input.mousePosition;
		This.swiped = false;
		This.pressed = true;
	}

	public static void OnDrag()
	{
		if (This.pressed && !This.swiped)
			CheckSwipe();
	}

	public static bool EndDrag()
	{
		// A release whose press came before the game was ready has no start point: a plain tap.
		if (!This.pressed)
			return false;
		This.pressed = false;
		if (!This.swiped)
			CheckSwipe();
		return This.swiped;
	}

	static void CheckSwipe()
	{
		float dx = Input.mousePosition.x - This.dragStart.x;
		if (Mathf.Abs(dx) <= This.swipeThreshold)
			return;

		This.swiped = true;
		// A drag to the left shows the next skin, to the right the previous one, wrapping around.
		int count = This.skins.Length;
		Show((This.shown + (dx < 0 ? 1 : count - 1)) % count);
		IngameUI.OnSelectAvatar();
	}

	public static void OnGameStarted()
	{
		Avatar.OnGameStarted();
	}
}

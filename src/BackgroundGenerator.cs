/*
 * Builds an endless vertical column of background pieces from a fixed pool. For each prefab, Start
 * makes 2 × maxObjectsAhead hidden instances; an instance is free when its renderers are disabled.
 * Start stacks maxObjectsAhead random pieces upward. Each time the middle piece falls below the
 * camera, Update hides the bottom piece, shifts the array down and stacks a new random piece on
 * top. Piece heights come from the mesh bounds z extent times the y scale.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BackgroundGenerator : MonoBehaviour {

	public GameObject[] prefabs;

	public bool useScale; 
	public Vector2 randomScaleMinMax;
	public float scaleSpeed;
	/// <summary>
	/// Chosen once in Start and written as the x scale of every instance.
	/// </summary>
	float randScale;

	public int maxObjectsAhead = 4;
	/// <summary>
	/// One array per prefab, in the same order as prefabs, so a prefab index is also a pool index.
	/// </summary>
	List<GameObject[]> pool = new List<GameObject[]>();

	void ApplyScale(GameObject obj)
	{
		var v = obj.transform.localScale;
		v.x = randScale;
		obj.transform.localScale = v;
	}

	/// <summary>
	/// An instance is treated as free when its first child renderer is disabled; all of its
	/// renderers are then enabled. When none is free, a new instance is created and returned
	/// without being added to the pool.
	/// </summary>
	GameObject GetInstance(int index)
	{
		var instances = pool[index];

		foreach (var instance in instances)
		{
			if (instance.GetComponentInChildren<Renderer>().enabled)
			{
				continue;
			}

			var rs = instance.GetComponentsInChildren<Renderer>();

			foreach (var r in rs)
			{
				r.enabled = true;
			}

			return instance;
		}

		Debug.LogError("nope, nope, nope, nope");

		var inst = Instantiate(prefabs[index]) as GameObject;
		inst.transform.parent = transform;
		inst.transform.localRotation = prefabs[index].transform.rotation;
		ApplyScale(inst);
		return inst;

	}

	/// <summary>
	/// Returns the object to the pool just by hiding its renderers; its position is left as it is.
	/// </summary>
	void MarkDeleted(GameObject obj)
	{
		var rs = obj.GetComponentsInChildren<Renderer>();

		foreach (var r in rs)
		{
			r.enabled = false;
		}
	}

	// Use this for initialization
	void Start()
	{

		if (useScale)
		{
			randScale = UnityEngine.Random.Range(randomScaleMinMax.x, randomScaleMinMax.y);
		}
		else
		{
			randScale = 1;
		}

		foreach (var p in prefabs)
		{

			// Holds twice the visible count, so even if every visible piece used this one prefab,
			// half the pool would stay free.
			GameObject[] list = new GameObject[maxObjectsAhead * 2];
			for (int i = 0; i < maxObjectsAhead * 2; i++)
			{
				list[i] = Instantiate(p) as GameObject;
				list[i].transform.parent = transform;
				list[i].transform.localRotation = p.transform.rotation;
				ApplyScale(list[i]);

				var rs = list[i].GetComponentsInChildren<Renderer>();
				foreach (var r in rs)
				{
					r.enabled = false;
				}
			}

			pool.Add(list);
		}

		currentObjects = new GameObject[maxObjectsAhead];

		Vector3 pos = Vector3.zero;

		for (int i = 0; i < maxObjectsAhead; i++)
		{
			var ind = UnityEngine.Random.Range(0, prefabs.Length);
			if (i != 0)
			{
				// The mesh's z extent times the y scale is used as the half-height, which assumes
				// the prefab is rotated so that local z faces world up. Each piece is placed one
				// half-height above the previous piece's centre plus its own half-height; the
				// previous one was added below, after that piece was placed.
				pos += Vector3.up * prefabs[ind].GetComponent<MeshFilter>().sharedMesh.bounds.extents.z * prefabs[ind].transform.localScale.y;
			}

			currentObjects[i] = GetInstance(ind);
			currentObjects[i].transform.localPosition = pos;

			float halfHeight = prefabs[ind].GetComponent<MeshFilter>().sharedMesh.bounds.extents.z * prefabs[ind].transform.localScale.y;

			pos += Vector3.up * halfHeight;

		}
	}

	/// <summary>
	/// Ordered bottom to top, with index 0 the lowest piece.
	/// </summary>
	GameObject[] currentObjects;

	// Update is called once per frame
	void Update()
	{
		// Integer division happens before CeilToInt, so 4 gives 2 and 5 also gives 2.
		int ind = Mathf.CeilToInt(maxObjectsAhead / 2);

		if (currentObjects[ind].transform.position.y < Camera.main.transform.position.y)
		{
			MarkDeleted(currentObjects[0]);

			for (int i = 0; i < maxObjectsAhead - 1; i++)
			{
				currentObjects[i] = currentObjects[i + 1];
			}

			var index = UnityEngine.Random.Range(0, prefabs.Length);

			// Spacing is the old top piece's half-height plus the new piece's half-height. A top
			// piece at y 10 with half-height 3, plus a new piece with half-height 2, puts the new
			// piece at y 15.
			var height = currentObjects[maxObjectsAhead - 2].GetComponent<MeshFilter>().sharedMesh.bounds.extents.z * currentObjects[maxObjectsAhead - 2].transform.localScale.y;
			height += prefabs[index].GetComponent<MeshFilter>().sharedMesh.bounds.extents.z * prefabs[index].transform.localScale.y;

			Vector3 basePos = currentObjects[maxObjectsAhead - 2].transform.localPosition;
			Vector3 overTheBasePos = basePos + Vector3.up * height;

			var newPiece = GetInstance(index);
			newPiece.transform.localPosition = overTheBasePos;

			currentObjects[maxObjectsAhead - 1] = newPiece;

		}
	}
}

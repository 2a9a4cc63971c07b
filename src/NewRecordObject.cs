/*
 * Fades a renderer's tint alpha from 0 up to 1 over the given time. The component stays hidden and
 * disabled until Activate supplies a material and turns both on.
 */
using UnityEngine;

public class NewRecordObject : MonoBehaviour {

	private float time;
	private float allTime;
	
	void Start () {
		renderer.enabled = false;
		enabled = false;
	}
	
	public void Activate(Material material, float fadeTime) {
		renderer.material = material;
		renderer.enabled = true;
		time = fadeTime;
		allTime = fadeTime;
		enabled = true;
	}

	void Update () {
		time -= Time.deltaTime;
		Color color = renderer.material.GetColor("_TintColor");
		color.a = Mathf.Clamp01(1f - time / allTime);
		renderer.material.SetColor("_TintColor", color);
	}
}

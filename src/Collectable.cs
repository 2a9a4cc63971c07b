/*
 * A pickup that shows an idle effect from Start. On first contact with a Blob-layer collider it
 * plays a sound, adds amount to GameState.collectables, tells the UI, spawns the pickup effect and
 * destroys itself along with the idle effect.
 */
using UnityEngine;

public class Collectable : MonoBehaviour 
{
	public int amount;

	GameObject spawnedEffect;

	bool done = false;

	void Start()
	{
		spawnedEffect = Instantiate(Showroom.avatar.coin01) as GameObject;
		spawnedEffect.transform.position = transform.position;
	}

	void OnDestroy()
	{
		if (spawnedEffect != null)
		{
			spawnedEffect.particleSystem.Stop();
		}
	}

	void OnTriggerEnter(Collider collider)
	{
		if (done)
		{
			return;
		}

		if (collider.gameObject.layer == LayerMask.NameToLayer("Blob"))
		{
			Music.PlayCommonSound(Avatar.This.collectableSounds, 1f, 1f, false, 1f);

			// Set at once so a second Blob collider entering before the destroy takes effect
			// cannot count the pickup twice.
			done = true;

			GameState.collectables += amount;

			IngameUI.OnCollectablesUpdated();

			GameObject eff = Avatar.This.useSimpleCoinEffect ? Showroom.avatar.coin02_middle : Showroom.avatar.coin02;
			Instantiate(eff, transform.position, Quaternion.identity);
			Destroy(spawnedEffect);
			Destroy(gameObject);
		}
	}


}

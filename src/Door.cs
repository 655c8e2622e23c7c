/*
 * A destructible character that, on death, leaves a registered remains object, bursts into physics
 * shards and emits smoke. Die aims the door along the hit direction first so that each shard,
 * spawned with the door's rotation, flies roughly the way the blow travelled.
 */
using UnityEngine;

public class Door : Character {
	public Sprite[] misc;
	public Rigidbody2D shardPrefab;

	public GameObject smoke;

	public int amount = 7;
	public float maxForce = 100;
	public float spread = 70;
	public float minForce = 100;
	public GameObject remains;

	public override void Die (Vector3 dir)
	{		
		GameObject rem = Instantiate(remains,transform.position,transform.rotation);
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(rem);
		int n = 0;
		// This must come before the shards spawn, because SpawnShard reads its base direction from
		// the new rotation.
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
		// The length check stops the loop when misc is empty; otherwise it spawns exactly `amount`
		// shards, each with a random sprite from misc.
		while (n < amount && misc.Length > 0) {
			int m = Random.Range(0,misc.Length);
			if (m < misc.Length) {
				SpawnShard(misc[m]);
				n += 1;
			}
		}
		GameObject sm = Instantiate(smoke,transform.position,transform.rotation);
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(sm);
		Destroy (gameObject);
	}
	/// <summary>
	/// The shard gets a force of random size between minForce and maxForce along its right axis,
	/// turned by up to half the spread either way (spread 70 gives ±35°). It then gets a random
	/// integer spin and random flips so that repeated sprites look different.
	/// </summary>
	void SpawnShard (Sprite sprite) {
		Rigidbody2D shard = Instantiate(shardPrefab,transform.position,transform.rotation);
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(shard.gameObject);
		Vector3 force = shard.transform.right * (Random.Range(minForce,maxForce));
		float spread_angle = Random.Range(-spread / 2, spread / 2);
		force = Quaternion.Euler(0,0,spread_angle) * force;
		shard.AddForce(force);
		// This spin comes after the force, so it changes only how the shard looks, not where it
		// flies.
		shard.transform.Rotate(new Vector3(0,0,Random.Range(-180,180)));
		shard.gameObject.GetComponent<SpriteRenderer>().sprite = sprite;
		shard.gameObject.GetComponent<SpriteRenderer>().flipX = Random.Range(0f,1f) < 0.5f;
		shard.gameObject.GetComponent<SpriteRenderer>().flipY = Random.Range(0f,1f) < 0.5f;
	}
}

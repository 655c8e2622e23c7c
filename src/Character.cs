/*
 * Base class for physics-driven actors: it caches the Rigidbody2D on Awake and strips itself down
 * when the main camera carries a LevelEditor. Any damage becomes death, which passes the hit
 * direction to an optional Death component before the object is destroyed.
 */
using UnityEngine;

[RequireComponent(typeof(Rigidbody2D))]
public class Character : MonoBehaviour {

	protected Rigidbody2D rigidbody2d;

	public virtual void Awake ( ) {
		rigidbody2d = GetComponent<Rigidbody2D>();
	}

	// Use this for initialization
	public virtual void Start () {
		// Removing the Rigidbody2D and Death here leaves only a static visual that can be placed
		// in the level.
		if (Camera.main.GetComponent<LevelEditor>() != null) // We're in editor mode.
		{
			enabled = false;
			Destroy(this);
			Destroy(GetComponent<Rigidbody2D>());
			if (GetComponent<Death>() != null) {
				GetComponent<Death>().enabled = false;
				Destroy(GetComponent<Death>());
			}
			gameObject.layer = 1; // set to collide only with level.
		}
	}

	public virtual void FixedUpdate () {
	}

	public virtual void Damage (DamageInfo damage) {
		Die(damage.direction);
	}

	public virtual void Die (Vector3 dir) {
		Death death = GetComponent<Death>();
		if (death != null) {
			death.Die (dir);
		}
		Destroy(gameObject);
	}
}

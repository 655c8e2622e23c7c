/*
 * An enemy that walks forward and, on hitting moveMask in front, waits lookTime and then turns 90°
 * right or left as TurnRight says before walking on. The turning flag stops Move during a turn, so
 * only one turn runs at a time. Setting TurnRight also flips the child sprite so that it matches.
 */
using UnityEngine;
using System.Collections;

public class Patroller : Enemy {
	public LayerMask moveMask;
	public float speed = 5;
	[SerializeField]
	private bool turnRight = true;
	public float turnSpeed = 180;
	public float lookTime = 0.5f;

	bool turning;

	public bool TurnRight {
		get {return turnRight;}
		set {
			turnRight = value;
			GetComponentInChildren<SpriteRenderer>().flipX = turnRight;
		}
	}
	// Use this for initialization
	public override void Awake () {
		// This override does not call Character.Awake; it only syncs the sprite flip with the
		// serialized turnRight.
		GetComponentInChildren<SpriteRenderer>().flipX = TurnRight;
	}

	protected override void Move () {
		if (turning == false) {
			Vector3 step = transform.right * speed * Time.deltaTime;
			GetComponent<Rigidbody2D>().MovePosition(new Vector2 (transform.position.x + step.x, transform.position.y + step.y));
			if (Blocked()) {
				if (TurnRight) {
					StartCoroutine(Turn(Quaternion.Euler(0,0,-90) * transform.right));
				} else {
					StartCoroutine(Turn(Quaternion.Euler(0,0,90) * transform.right));
				}
			} 
		}
	}
	/// <summary>
	/// Three rays, each 1 unit long, start at the centre and at one collider radius to either side,
	/// covering the body width.
	/// </summary>
	protected bool Blocked () {
		bool block = false;
		CircleCollider2D col = GetComponent<CircleCollider2D>();
		Vector3 tang =(Quaternion.Euler(0,0,-90) * transform.right);
		for (int i = -1; i <= 1; ++i) {
			Vector3 pos = transform.position + tang * col.radius * i;
			block = block || Physics2D.Raycast(pos,transform.right, 1, moveMask);
		}
		return block;
	}

	IEnumerator Turn (Vector3 direction) {
		turning = true;
		yield return new WaitForSeconds(lookTime);
		float angle = Vector3.Angle(transform.right, direction);

		Vector3 cross = Vector3.Cross(transform.right, direction);

		// The sign constants here are the opposite of Pacer's, and cross.z less than zero flips
		// the sign; for a turn of about 180°, TurnRight alone decides.
		float dir = (angle > 179.95f && TurnRight == false) ? -1 : 1;
		if (cross.z < 0) {
			dir = -dir;
		}
		while (true) {
			
			float rotate = turnSpeed * Time.deltaTime;
			// Once the remaining angle is smaller than one frame's rotation, the rotation snaps to
			// the exact target heading, so it never overshoots.
			if (rotate < Vector3.Angle(transform.right,direction)) {
				transform.Rotate(transform.forward,rotate * dir);
			} else {
				angle =  Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
				transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
				break;
			}
			yield return new WaitForSeconds(0);
		}
		turning = false;
	}
}

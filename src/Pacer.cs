/*
 * An enemy that walks straight ahead until rays in front of it hit moveMask. It then stops and
 * looks around by turning alternately left and right of its original heading, pausing between
 * turns, and finally faces back the way it came. The looking flag keeps Move from stepping or
 * starting another look while this coroutine runs.
 */
using UnityEngine;
using System.Collections;

public class Pacer : Enemy {
	public LayerMask moveMask;
	public float speed = 5;
	public bool TurnRight = true;
	public float turnSpeed = 180;
	public int turnCount = 2;
	public float lookTime = 0.5f;

	bool turning;
	bool looking;

	protected override void Move () {
		if (looking == false) {
			Vector3 step = transform.right * speed * Time.deltaTime;
			GetComponent<Rigidbody2D>().MovePosition(new Vector2 (transform.position.x + step.x, transform.position.y + step.y));
			if (Blocked()) {
				StartCoroutine(CoLook());
			} 
		}
	}
	/// <summary>
	/// Three rays, each 1 unit long, start at the centre and at one collider radius to either side,
	/// so obstacles across the full body width are caught.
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
	IEnumerator CoLook () {
		looking = true;
		Vector3 forward = transform.right;
		for (int i = 0; i < turnCount; ++i) {
			// The turns are relative to the heading stored before looking; with turnCount 2, it
			// turns +90°, then -90°, then reverses.
			yield return Turn(Quaternion.Euler(0,0,90 * ((i%2==0) ? 1 : -1)) * forward);
			yield return new WaitForSeconds(lookTime);
		}
		yield return Turn(-forward);
		looking = false;
	}

	/// <summary>
	/// The enemy rotates by at most turnSpeed multiplied by the frame time on each frame, and snaps
	/// exactly to the target once the remaining angle is smaller than one step. For a turn of about
	/// 180°, the cross product gives no side, so TurnRight picks the sign.
	/// </summary>
	IEnumerator Turn (Vector3 direction) {
		turning = true;
		float angle = Vector3.Angle(transform.right, direction);

		Vector3 cross = Vector3.Cross(transform.right, direction);

		float dir = (angle > 179.95f && TurnRight == false) ? 1 : -1;
		if (cross.z > 0) {
			dir = -dir;
		}
		while (true) {
			
			float rotate = turnSpeed * Time.deltaTime;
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

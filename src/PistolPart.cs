using UnityEngine;

/// <summary>
/// A part knocked off the gun: flies off along its facing, slows down, and goes back to its owner
/// when he touches it.
/// </summary>
public class PistolPart : MonoBehaviour {

	public bool integral;
	public int idx;
	public GameObject owner;

	public float speed = 4f;
	public float slowDown = 2f;

	Rigidbody2D rb;

	void Start () {
		rb = GetComponent<Rigidbody2D>();
		rb.velocity = transform.right * speed;
	}

	void FixedUpdate () {
		rb.velocity = rb.velocity * Mathf.Lerp(1f, 0f, slowDown * Time.deltaTime);
	}

	void OnTriggerEnter2D (Collider2D col) {
		if (col.gameObject == owner) {
			owner.GetComponent<GunHealth>().Pickup(this);
			Destroy(gameObject);
		}
	}
}

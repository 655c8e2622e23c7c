using UnityEngine;

/// <summary>
/// The player: moves with the axes, faces the mouse and throws the gun on a click.
/// </summary>
public class Player : Character {

	public Gun gunPrefab;
	public AudioSource pickUpSound;
	public float speed = 5;

	private bool hasGun = true;

	/// <summary>
	/// Getting the gun back installs the collected parts.
	/// </summary>
	public bool HasGun {
		get {return hasGun;}
		set {
			hasGun = value;
			if (hasGun) {
				GetComponent<GunHealth>().Install();
			}
		}
	}

	public override void FixedUpdate () {
		rigidbody2d.velocity = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")) * speed;
	}

	void Update () {
		Vector3 diff = Camera.main.ScreenToWorldPoint(Input.mousePosition) - transform.position;
		float angle = Mathf.Atan2(diff.y, diff.x) * Mathf.Rad2Deg;
		transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
		if (Input.GetMouseButtonDown(0) && HasGun) {
			Throw();
		}
	}

	/// <summary>
	/// The gun flies off along the facing and ignores the player until it has left him.
	/// </summary>
	void Throw () {
		Gun gun = Instantiate(gunPrefab,transform.position,transform.rotation);
		gun.thrower = gameObject;
		Physics2D.IgnoreCollision(gun.GetComponent<Collider2D>(), GetComponent<Collider2D>());
		GetComponent<GunHealth>().SetGun(gun.gameObject);
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(gun.gameObject);
		HasGun = false;
	}
}

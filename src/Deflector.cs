/*
 * A Shield variant that sends a ranged hit back as a new bullet when Protected accepts the hit.
 * Any hit that Protected rejects kills it.
 */
using UnityEngine;

public class Deflector : Shield {

	public override void Damage (DamageInfo damage) {
		if (Protected(damage)) {
			if (damage.type == DamageInfo.Type.Ranged) {
				Bullet b = Instantiate(bulletPrefab,transform.position,transform.rotation);			
				Vector3 d = -damage.direction;
				float angle =  Mathf.Atan2(d.y,d.x);
				// Subtracting 90 degrees turns the bullet's local up axis, rather than its right
				// axis, toward the reflected direction.
				angle = -90 + angle * Mathf.Rad2Deg;
				b.transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
				GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(b.gameObject);
				b.SetShooter(gameObject);
			}
			
		} else {		
			Die(damage.direction);
		}
	}
}

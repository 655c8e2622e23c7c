/*
 * The base enemy runs Move, Look and Special every physics step; subclasses fill in Move and
 * Special. Look shoots the Player at once if it is seen. Otherwise a gun-tagged target that stays
 * in the view cone charges a lock timer, drawn as a line that fades from grey to red, and a full
 * timer fires a bullet. Sight is tested by casting several rays across the target's width within a
 * distance and angle limit.
 */
using UnityEngine;

public class Enemy : Character {

	public float viewDistance = 16;
	public float viewAngle = 35;

	public float lockTime = 1.5f;
	[Range(0,1)]
	public float lockRefillPercent; // set to 1 for no refill! 0 for full refill!

	float locktimer;

	public LayerMask mask;
	public AudioSource pistolShot;
	public Bullet bulletPrefab;
	public LineRenderer line;

	public override void Start () {
		base.Start();
	}


	public override void FixedUpdate (){
		Move();
		Look();
		Special();
	}

	protected virtual void Special () {
	}

	protected virtual void Move () {
	}

	protected virtual void Look () {
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		line.enabled = false;
		if (player == null) {
			return;
		}
		// The player is checked with 5 rays across its collider, so a partly hidden player still
		// counts as seen; the gun is checked with a single centre ray.
		bool playersight = Insight(player, 5);
		if (playersight) {
			KillPlayer(player);
		} else {
			GameObject target = GameObject.FindGameObjectWithTag("Gun");
			if (target == null) {
				return;
			}
			bool targetsight = Insight(target,1);
			if (targetsight ) {
				// The timer is clamped to lockTime, and firing resets it to lockRefillPercent of
				// lockTime. With lockTime 1.5 and a percent of 0.4, the next shot needs a further
				// 0.9 seconds of sight.
				locktimer = Mathf.Min(locktimer + Time.deltaTime, lockTime);
				if (locktimer >= lockTime) {
					Fire(target);
					locktimer = lockRefillPercent * lockTime;
				}
				line.enabled = true;
				// Example: locktimer 0.75 of 1.5 gives percent 0.5, a half-grey, half-red colour
				// and an alpha of about 0.71.
				float percent = locktimer/lockTime;
				Color col = Color.gray * (1-percent) + Color.red * percent;
				col.a = Mathf.Sqrt(percent);
				line.startWidth = 1f/8;
				line.endWidth = 1f/8;
				line.startColor = col;
				line.endColor = col;
				line.SetPosition(0,transform.position);
				line.SetPosition(1,target.transform.position);
			} else {
				// Losing sight drains the timer at the same rate it charges, with a floor of zero,
				// so a brief break keeps most of the progress.
				locktimer = Mathf.Max(locktimer - Time.deltaTime, 0);
			}
		}
		
	
		
	}


	/// <summary>
	/// The sample points lie on a line through the target, perpendicular to the line of sight, and
	/// span the collider's diameter. With 5 feelers and radius 0.5, the offsets are -0.5, -0.25, 0,
	/// 0.25 and 0.5. With one feeler, the distance is 0 and the CircleCollider2D is never read.
	/// </summary>
	protected bool Insight (GameObject target, int feelers) { // count may be 1 for center, 3 for circleradius, 5 for forcefield.
		Vector3 diff = target.transform.position - transform.position;
		bool sight = false;
		Vector3 dir = Quaternion.Euler(0,0,-90) * diff.normalized;
		CircleCollider2D col = target.GetComponent<CircleCollider2D>();
		float middle = (float)(feelers - 1) / 2;
		float dist = (feelers == 1) ? 0 : (2f*col.radius) / (feelers - 1);
		for (int i = 0; i < feelers; ++i) {
			float delta = i - middle;
			Vector3 targetpos = target.transform.position + dir * delta * dist; 
			Vector3 diffcheck = targetpos - transform.position;
			float angle = Vector3.Angle(transform.right, diffcheck);
			// A point counts only if it is within half of viewAngle of the facing direction and
			// its forward distance is no more than viewDistance. The raycast against mask must
			// also hit nothing. One clear point is enough.
			if (angle <= viewAngle / 2) {
				float dir_proj = diffcheck.magnitude * Mathf.Cos(angle * Mathf.Deg2Rad);
				if (dir_proj <= viewDistance) {
					sight = sight || !Physics2D.Raycast(transform.position, diffcheck, diffcheck.magnitude, mask);
				}
			}
		}
		return sight;
	}

	protected void KillPlayer (GameObject player) {
		pistolShot.pitch = Random.Range(0.75f,1.25f);
		pistolShot.Play();
		Vector3 diff = player.transform.position - transform.position;
		// The enemy kills the player directly through Character.Die, then turns to face the shot.
		player.GetComponent<Character>().Die(diff.normalized);
		float angle =  Mathf.Atan2(diff.y,diff.x)* Mathf.Rad2Deg;
		transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
	}

	protected void Fire (GameObject target) {
		pistolShot.pitch = Random.Range(0.75f,1.25f);
		pistolShot.Play();
		Bullet b = Instantiate(bulletPrefab,transform.position,transform.rotation);			
		Vector3 d = target.transform.position - transform.position;
		float angle =  Mathf.Atan2(d.y,d.x);
		// Subtracting 90 degrees points the bullet's local up axis at the target.
		angle = -90 + angle * Mathf.Rad2Deg;
		b.transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(b.gameObject);
		b.SetShooter(gameObject);
	}
}

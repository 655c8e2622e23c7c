using UnityEngine;

/// <summary>
/// Bullet class, does functions that any bullet will do in the scene
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]
public class Bullet : MonoBehaviour
{
    public GameObject collisionSmoke;
    public TrailRenderer trail;

    public float bulletSpeed = 100f;
    protected GameObject shooter;

    private bool exited = false;

    /// <summary>
    /// Give the bullet velocity, and destroys it after 2.5 seconds if doesn't collide
    /// </summary>
    void Start()
    {
        trail = GetComponentInChildren<TrailRenderer>();
        // The bullet travels along its local up axis, taking its facing from the spawn rotation.
        // It is destroyed after 2.5 s even if it hits nothing.
        GetComponent<Rigidbody2D>().velocity = bulletSpeed * transform.up;
        Destroy(gameObject, 2.5f);
    }

    /// <summary>
    /// Makes the bullets have no collisions with the shooter, until exits collider
    /// </summary>
    /// <param name="shooter"> The shooter of the current bullet </param>
    public void SetShooter(GameObject shooter)
    {
        this.shooter = shooter;

        // The bullet spawns inside the shooter, so collisions with every solid collider of the
        // shooter are ignored until it leaves.
        foreach (Collider2D c in shooter.GetComponentsInChildren<Collider2D>())
        {
            if (!c.isTrigger) // Triggers such as trail do not contribute to physics collisions
            {
                Physics2D.IgnoreCollision(GetComponent<Collider2D>(), c);
            }

        }
    }
    /// <summary>
    /// Determines what functionally happens when bullet collidres with an object in the scene
    /// </summary>
    /// <param name="collision">The collision that the bullet makes</param>
    public virtual void OnCollisionEnter2D(Collision2D collision)
    {
        // Determining if what the bullet collided with is of the class Character (ie Player/Boss)
        if (collision.gameObject.GetComponent<Character>() != null)
        {
            // Create new damage info, 
            DamageInfo damage = new DamageInfo(DamageInfo.Type.Ranged, gameObject, GetComponent<Rigidbody2D>().velocity);

            // Damages the character
            collision.gameObject.GetComponent<Character>().Damage(damage);
        }
        else if (collision.gameObject.GetComponent<Gun>() != null)
        {
            DamageInfo damage = new DamageInfo(DamageInfo.Type.Ranged, gameObject, GetComponent<Rigidbody2D>().velocity);

            // Damages the Gun
            collision.gameObject.GetComponent<Gun>().Damage(damage);
        }

        // The trail is detached before the bullet is destroyed, so it lingers for trail.time
        // seconds instead of vanishing.
        if (trail != null)
        {
            trail.transform.parent = null;
            Destroy((trail.gameObject), trail.time);
        }
        // Smoke is turned 180 degrees about z, so it faces back along the bullet's path.
        Vector3 smokedir = transform.eulerAngles + new Vector3(0.0f, 0.0f, 180.0f);

        GameObject effect = Instantiate(collisionSmoke, transform.position, Quaternion.Euler(smokedir));

        // A GameObject tagged "Game" with a GameMode must be in the scene for this call to
        // succeed.
        GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(effect);

        // Destroy the current object
        Destroy(gameObject);
    }

    /// <summary>
    /// Collisions from the shooter work as normal. The bullet is shot out of the gun
    /// </summary>
    /// <param name="col">The collider that has exited this collider's trigger area</param>
    void OnTriggerExit2D(Collider2D col)
    {
        // Leaving the shooter's trigger restores collisions with it, so a bullet coming back can
        // hit the shooter.
        if (shooter == col.gameObject)
        {
            exited = true;
            foreach (Collider2D c in shooter.GetComponentsInChildren<Collider2D>())
            {
                if (!c.isTrigger) // Triggers such as trail do not contribute to physics collisions
                {
                    Physics2D.IgnoreCollision(GetComponent<Collider2D>(), c, false);
                }

            }
        }
    }
}

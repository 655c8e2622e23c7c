using System.Collections;
using UnityEngine;
using System.Linq;

/// <summary>
/// Gun stats for the gun, such as stored parts, bullet prefab, and barrel end.
/// coolDown is in seconds and also delays the first shot after spawn. deflectionAngle is in degrees
/// from the gun's up axis.
/// </summary>
[System.Serializable]
public class GunStats
{
    /// <summary>
    /// The position of the end of the barrel
    /// </summary>
    public Transform barrelEnd;
    public Rigidbody2D bulletPrefab;

    // Smoke when firing the gun
    public GameObject gunSmoke;

    public int magSize = 7;

    public float coolDown = 0.2f; // Determines when the gun is allowed to fire again

    // The maximum angle within which a target is aimed at when firing
    public float deflectionAngle = 20f;
}

/// <summary>
/// Gun stats about its movement. 
/// bounces is how many collisions happen at full speed before speed and spin start to decay.
/// </summary>
[System.Serializable]
public class GunMovement
{
    public float speed = 8f;
    public float minKillVelocity = 1f;
    public float spinSpeed = 125f;
    public float speedSlowDown = 0.9f;
    public float spinSpeedSlowDown = 0.5f;
    public int bounces = 2;
}

/// <summary>
/// The gun class, implements the functionality of the gun, such as damage and healing
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
public class Gun : MonoBehaviour
{
    // Gun stats of the gun
    public GunStats stats = new GunStats();

    // Can the gun shoot
    private bool canShoot = true;

    private int currentMag;
  
    public GunMovement movement = new GunMovement();

    // The direction the gun is moving in
    [HideInInspector]
    public Vector3 heading = new Vector3(1, 0, 0);

    // The holder game object, or the object that this gun is the child of
    public Transform holder;

    // If the gun are healthy parts, for displaying visually
    public GameObject[] healthParts = new GameObject[2];

    // If the gun are 100% healthy parts, for display visually 
    public GameObject[] integralHealthParts = new GameObject[2];

    // The audio source for pistol shot 
    public AudioSource pistolShot;

    // The audio source for when the gun hits a wall
    public AudioSource wallHit;

    // The audio source for when the gun hits an enemy
    public AudioSource enemyHit;

    // The thrower of the gun
    public GameObject thrower;

    private bool exited = false;

    // Local variables held in the class to determine the 
    // local, physics, speed and spin 
    private float localSpeed;
    private float localSpinSpeed;

    // Determines whether the spin of the gun should be reversed for left and right-handedness
    [HideInInspector]
    public bool RightHandedness = true;

    // A counter that determines how many bounces
    // the gun has left at full speed.
    private int counter;

    // Rigidbody cached for instant use
    private Rigidbody2D rigidbody2d;

    /// <summary>
    /// Current mag property, that holds the current amount of bullets in the gun
    /// </summary>
    public int CurrentMag
    {
        get
        {
            return currentMag;
        }
    }

    /// <summary>
    /// Creates the initial velocity, rigidbody and holder of the gun upon creation
    /// </summary>
    void Start()
    {
        // Sets current mag to the assigned mag size
        currentMag = stats.magSize;

        // The gun cannot fire until the first cooldown has elapsed.
        canShoot = false;

        // Start Cooldown coroutine
        StartCoroutine(CoolDown());

        // Cache and create initial velocity for the rigidbody
        rigidbody2d = GetComponent<Rigidbody2D>();
        rigidbody2d.velocity = movement.speed * transform.right;

        counter = movement.bounces;
    }

    /// <summary>
    /// Calculates the velocity, spin speed, and the current heading of the gun every frame.
    /// </summary>
    void FixedUpdate()
    {
        //If there are still remaining bounces, set the local speed and spin to that of the movement
        if (counter > 0)
        {
            localSpeed = movement.speed;
            localSpinSpeed = movement.spinSpeed;

            localSpinSpeed = !RightHandedness ? (-localSpinSpeed) : localSpinSpeed;
        }
        else
        {
            localSpeed = Mathf.Lerp(localSpeed, 0f, movement.speedSlowDown * Time.deltaTime);
            localSpinSpeed = Mathf.Lerp(localSpinSpeed, 0f, movement.spinSpeedSlowDown * Time.deltaTime);
        }

        // If the rigidbody velocity isn't zero, apply a calculated velocity
        if (rigidbody2d.velocity != Vector2.zero)
        {
            rigidbody2d.velocity = localSpeed * (rigidbody2d.velocity.normalized);
        }

        // Spin turns the holder, not the gun body; subtracting makes a positive spin turn
        // clockwise.
        holder.eulerAngles -= new Vector3(0, 0, localSpinSpeed * Time.deltaTime);

        // If it can shoot, has bullets in the magazine, and the fire button is pressed down, fire
        if (canShoot && currentMag > 0 && Input.GetAxis("Fire1") > 0)
        {
            Fire();
        }

        // Set the heading to the direction of the current rigidbody velocity
        heading = rigidbody2d.velocity.normalized;
    }

    /// <summary>
    /// Fires the gun forwards by shooting a bullet and assigning variables to the Gun
    /// </summary>
    public void Fire()
    {
        //Disables gun firing for a time
        canShoot = false;

        // Decreases the gun's magazine size by 1
        currentMag--;

        // Reset the gun holder in relation to the gun body
        transform.eulerAngles = Vector3.RotateTowards(transform.eulerAngles, holder.eulerAngles, float.MaxValue, float.MaxValue);
        holder.localEulerAngles = Vector3.zero;

        // Apply current velocity in the updated positon 
        rigidbody2d.velocity = -transform.up * movement.speed;

        // Aim assist considers both Enemy and Player objects, skipping only the thrower.
        GameObject[] characters = GameObject.FindGameObjectsWithTag("Enemy");
        characters = characters.Concat(GameObject.FindGameObjectsWithTag("Player")).ToArray();

        GameObject ideal = null;
        // Only targets strictly inside deflectionAngle qualify, and each accepted target narrows
        // the limit, so the visible target with the smallest angle wins. Example: with a limit of
        // 20, targets at 15 and 8 degrees pick 8.
        float minAngle = stats.deflectionAngle;


        foreach (GameObject c in characters)
        {
            // If the enemy that it found is not the thrower
            if (c != thrower)
            {

                // Get the difference in position between the two objects
                Vector3 diffPos = c.transform.position - transform.position;

                // Get the angle between where we intend to move the aim assist, and the other enemy
                float angle = Vector3.Angle(diffPos, transform.up);
                // If the angle is less than the minAngle
                // Then this enemy is closer to the aim direction
                if (angle < minAngle)
                {
                    // A target counts as visible if the ray hits nothing or its first hit past the
                    // gun's own colliders, which the ray starts in, is the target itself.
                    RaycastHit2D hit = Physics2D.RaycastAll(transform.position, diffPos, diffPos.magnitude).FirstOrDefault(h => h.collider.attachedRigidbody != rigidbody2d);
                    // If nothing was hit, or the hit object
                    // is the enemy, then the enemy is in clear sight
                    if (!hit || hit.collider.gameObject == c)
                    {
                        minAngle = angle;
                        ideal = c; // Now this is the enemy you want to go towards
                    }

                }
            }
        }

        // Adjust the direction of the bullet towards where assisting the player.
        // The vector that needs to be computed
        if (ideal != null)
        {
            Vector3 difPos = ideal.transform.position - transform.position;

            // Atan2 is used to get the angle between the enemy, and the y.
            float theta = Mathf.Atan2(difPos.y, difPos.x) * Mathf.Rad2Deg;

            // Adjust the angle of the bullet by adding 90 degrees since this is where the tip of the 
            // bullet is facing as default. (Not pointing upwards).
            transform.rotation = Quaternion.AngleAxis(theta - 90, Vector3.forward);

            // Recoil is recomputed for the new facing.
            rigidbody2d.velocity = -1 * transform.up * movement.speed;
        }


        // Create the rigidbody of the bullet
        Rigidbody2D bullet = Instantiate(
            stats.bulletPrefab,
            stats.barrelEnd.position,
            stats.barrelEnd.rotation);

        GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(bullet.gameObject);

        // Make sure the bullet isn't colliding with the gun, 
        // So that there is no forced explosion
        bullet.GetComponent<Bullet>().SetShooter(gameObject);

        //randomize the pitch of the pistol shot each time the gun is shot
        pistolShot.pitch = Random.Range(0.7f, 1.3f);

        //play the pistol shot sound
        pistolShot.Play();

        // Apply a visual recoil by the gun rotating in there when firing
        // Note: Attach it in the animator in the game scene; otherwise
        // it won't do anything
        GetComponent<Animator>().SetTrigger("Fire");

        ///Spawn bullet smoke at the gun tip
        GameObject bulletSmoke = Instantiate(
            stats.gunSmoke,
            stats.barrelEnd.position,
            stats.barrelEnd.rotation);

        GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(bulletSmoke);

        // Since recoil can't decrease across bounces, give at least 1 bounce if it has been fired
        if (counter == 0)
        {
            counter = 1;
        }

        StartCoroutine(CoolDown());
    }

    /// <summary>
    /// Initializes the cooldown for the gun
    /// </summary>
    /// <returns>The IEnumerator</returns>
    IEnumerator CoolDown()
    {
        // Only one cooldown runs at a time, because canShoot stays false until it ends.
        yield return new WaitForSeconds(stats.coolDown);
        canShoot = true;
    }

    /// <summary>
    /// Damages the current gun and applies changes on how to damage the gun by checking the state of the gun and where the damage 
    /// came from
    /// </summary>
    /// <param name="damage"> Damage Info for handling the correct damage for the gun</param>
    public void Damage(DamageInfo damage)
    {
        // Sends the gun in the direction of the damage
        rigidbody2d.velocity = damage.direction.normalized * movement.speed;

        // Gives the gun at least one bounce at full speed after being hit
        if (counter == 0)
        {
            counter = 1;
        }

        // Passes the damage on to the thrower's gun health
        GunHealth gunHealth = thrower.GetComponent<GunHealth>();
        gunHealth.Damage(damage);
    }

    /// <summary>
    /// Destroys the current gun
    /// </summary>
    /// <param name="dir">The vector that determines where the gun should go</param>
    public void Die(Vector3 dir)
    {
        Destroy(gameObject);
    }

    /// <summary>
    /// Collisions from the thrower work as normal once the gun has left the thrower
    /// </summary>
    /// <param name="col">The collider that has exited this collider's trigger area</param>
    void OnTriggerExit2D(Collider2D col)
    {
        if (thrower == col.gameObject)
        {
            exited = true;
            // Collisions with the thrower's collider resume once the gun has left its trigger.
            Physics2D.IgnoreCollision(GetComponent<Collider2D>(), thrower.GetComponent<Collider2D>(), false);
        }
    }

    /// <summary>
    /// When the thrower touches the gun again after it has left, the thrower picks the gun back up.
    /// </summary>
    /// <param name="col">The collider that has entered this collider's trigger area</param>
    void OnTriggerEnter2D(Collider2D col)
    {
        // If the thrower is touching the gun for the second time, after it's been
        // initially shot out after pickup
        if (thrower == col.gameObject && exited)
        {
            col.GetComponent<Player>().HasGun = true;
            col.GetComponent<Player>().pickUpSound.Play();
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Collisions the function  the gun actually hits an object. If the object is a character, then we want
    /// to damage the character based on the gun's parts. Either way, play a sound.
    /// </summary>
    /// <param name="collision">The collision that we actually want to do </param>
    void OnCollisionEnter2D(Collision2D collision)
    {
        // Stop if it is a bullet
        if (collision.gameObject.tag == "Bullet")
        {
            return;
        }

        // Use up one of the remaining bounces
        if (counter > 0)
        {
            counter--;

        }

        if (collision.gameObject.GetComponent<Character>() != null)
        {
            // If it's enough to kill, create the damage and damage as guns, 
            // go to Gun Health
            if (localSpeed >= movement.minKillVelocity)
            {
                DamageInfo damage = new DamageInfo(DamageInfo.Type.Melee, gameObject, heading);
                collision.gameObject.GetComponent<Character>().Damage(damage);
            }
            // Else do not kill
            else
            {
                // Give at least one more bounce at full speed
                if (counter == 0)
                {
                    counter = 1;
                }
            }

            //Play the enemy hit sound
            enemyHit.pitch = Random.Range(0.8f, 1.3f);
            enemyHit.Play();
        }
        else //play the 'wall hit' sound
        {
            wallHit.pitch = Random.Range(0.8f, 1.3f);

            wallHit.Play();
        }

    }
}

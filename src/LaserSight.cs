using UnityEngine;
using System.Linq;


/// <summary>
/// Determines the laser sight in the gun for the player, when it's drawn.
/// Draws a line from the gun along its up axis for up to distance units, cut short at the first
/// raycast hit past the gun itself.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class LaserSight : MonoBehaviour
{
    private LineRenderer line;
    // The gun's body, whose colliders the ray starts in
    private Rigidbody2D gunBody;
    /// <summary>
    /// Distance of how long the player's laser sight goes on for
    /// </summary>
    public float distance = 2.5f;


    void Awake()
    {
        line = GetComponent<LineRenderer>();
        gunBody = GetComponentInParent<Rigidbody2D>();
    }


    /// <summary>
    /// Draw the laser sight in the gun, with a simulated raycast
    /// </summary>
    void Update()
    {
        //update the starting position of the laser with the position of the gun
        Vector3 start = transform.position;
        // Both ends of the line are kept at z -5 so it stays on one depth plane.
        start.z = -5;
        line.SetPosition(0, start);

        //simulate a raycast in the identical way the bullets are fired, past the gun's own colliders
        RaycastHit2D hit = Physics2D.RaycastAll(transform.position, transform.up, distance).FirstOrDefault(h => h.collider.attachedRigidbody != gunBody);

        //if it collides with something, set the end position of the laser sight to where it hit
        if (hit)
        {
            line.SetPosition(1, new Vector3(hit.point.x, hit.point.y, -5));
        }
        //if not, then extend it to the predetermined distance
        else
        {
            Vector3 end = transform.position + transform.up * distance;
            end.z = -5;
            line.SetPosition(1, end);
        }
    }
}

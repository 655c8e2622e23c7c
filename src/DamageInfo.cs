using UnityEngine;

/// <summary>
/// Damage info class. Holds information about where the damage came from, the type of the damage, 
/// and the direction of the damage.
/// </summary>
public class DamageInfo
{
    /// <summary>
    /// Type stays Melee unless a constructor sets it.
    /// </summary>
    public enum Type { Ranged, Melee }

    public Vector3 direction;
    public GameObject damager;
    public Type type = Type.Melee;


    /// <summary>
    /// Constructor that creates a DamageInfo with only the type
    /// </summary>
    /// <param name="type">The type of damage</param>
    public DamageInfo(Type type)
    {
        // This constructor leaves damager null and direction zero.
        this.type = type;
    }

    /// <summary>
    /// Constructor that creates a DamageInfo with the type, damager, and direction
    /// </summary>
    /// <param name="type">The type of damage</param>
    /// <param name="damager">The damager (where the damage came from)</param>
    /// <param name="direction">The direction of the damage</param>
    public DamageInfo(Type type, GameObject damager, Vector3 direction)
    {
        this.type = type;
        this.damager = damager;
        this.direction = direction;
    }
}

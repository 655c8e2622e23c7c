using UnityEngine;

/// <summary>
/// Enemy with a shield in front: hits on it are absorbed, others kill.
/// </summary>
public class Shield : Enemy {

	public float shieldAngle = 90; // full width of the shielded cone, as viewAngle.

	/// <summary>
	/// True when the hit comes from within shieldAngle / 2 of the facing.
	/// </summary>
	public bool Protected (DamageInfo damage) {
		return Vector3.Angle(-damage.direction, transform.right) <= shieldAngle / 2;
	}

	public override void Damage (DamageInfo damage) {
		if (!Protected(damage)) {
			Die(damage.direction);
		}
	}
}

using UnityEngine;

/// <summary>
/// Death effect of a character: leaves its remains where it died, turned along the hit.
/// </summary>
public class Death : MonoBehaviour {

	public GameObject remains;

	public void Die (Vector3 dir) {
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		GameObject rem = Instantiate(remains,transform.position,Quaternion.AngleAxis(angle,Vector3.forward));
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(rem);
	}
}

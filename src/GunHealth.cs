/*
 * Tracks two ordinary pistol parts and two integral parts, each as Destroyed, Collected or
 * Installed, and mirrors them on the attached Gun's part objects. Start must run before SetGun,
 * because SetGun reads the arrays. Damage needs SetGun to have been called first. Each hit strips
 * one ordinary part, bottom first and then top; a later hit destroys both integral parts together
 * and kills the gun. Every lost part is spawned as a registered PistolPart that the player can
 * pick up, and Install turns all collected parts into installed ones.
 */
using UnityEngine;

public class GunHealth : MonoBehaviour {

	[HideInInspector]
	public PartStatus[] parts;
	[HideInInspector]
	public PartStatus[] integralParts;

	public GameObject[] partsPrefab; // 0 bottom, 1 top.
	public GameObject[] integralPartsPrefab; // 0 bottom, 1 top.

	[HideInInspector]
	GameObject gun;
	public void SetGun (GameObject gun) {
		this.gun = gun;
		Gun g = gun.GetComponent<Gun>();
		g.healthParts[0].SetActive(parts[0] != PartStatus.Destroyed);
		g.healthParts[1].SetActive(parts[1] != PartStatus.Destroyed);
		g.integralHealthParts[0].SetActive(integralParts[0] != PartStatus.Destroyed);
		g.integralHealthParts[1].SetActive(integralParts[1] != PartStatus.Destroyed);
	}

	// Use this for initialization
	public void Start () {
		parts = new PartStatus[2];
		integralParts = new PartStatus[2];
		parts[0] = PartStatus.Installed;
		parts[1] = PartStatus.Installed;
		integralParts[0] = PartStatus.Installed;
		integralParts[1] = PartStatus.Installed;
	}


	public void Pickup (PistolPart part) {
		Player player = GetComponent<Player>();
		// Collecting an integral part restores HasGun only when neither integral slot is still
		// Destroyed, so both must be recovered.
		if (part.integral) {
			integralParts[part.idx] = PartStatus.Collected;
			if (integralParts[0] != PartStatus.Destroyed && integralParts[1] != PartStatus.Destroyed) {
				player.HasGun = true;
			}
		} else {
			// An ordinary part goes straight to Installed while the gun is held; otherwise it
			// waits as Collected until Install runs.
			parts[part.idx] = player.HasGun ? PartStatus.Installed : PartStatus.Collected;
		}
	}	

	public void Install () {
		if (parts[0] == PartStatus.Collected) {
			parts[0] = PartStatus.Installed;
		}
		if (parts[1] == PartStatus.Collected) {
			parts[1] = PartStatus.Installed;
		}
		if (integralParts[0] == PartStatus.Collected) {
			integralParts[0] = PartStatus.Installed;
		}
		if (integralParts[1] == PartStatus.Collected) {
			integralParts[1] = PartStatus.Installed;
		}
	}

	/// <summary>
	/// If no part is Installed, the hit has no effect; Collected parts are not lost.
	/// </summary>
	public void Damage (DamageInfo damage) {
		Gun g = gun.GetComponent<Gun>();
		if (parts[0] == PartStatus.Installed) {
			parts[0] = PartStatus.Destroyed;
			g.healthParts[0].SetActive(false);
			Inst(partsPrefab[0],damage.direction,false,0);
		} else if (parts[1] == PartStatus.Installed) {
			parts[1] = PartStatus.Destroyed;
			g.healthParts[1].SetActive(false);
			Inst(partsPrefab[1],damage.direction,false,1);
		} else if (integralParts[0] == PartStatus.Installed || integralParts[1] == PartStatus.Installed) {
			// Die
			// First destroy both if any are installed.
			integralParts[0] = PartStatus.Destroyed;
			integralParts[1] = PartStatus.Destroyed;
			g.integralHealthParts[0].SetActive(false);
			g.integralHealthParts[1].SetActive(false);
			Inst(integralPartsPrefab[0],damage.direction,true,0);
			Inst(integralPartsPrefab[1],damage.direction,true,1);
			Die (damage.direction);
		}
	}    

	/// <summary>
	/// The part is spawned at the gun and aimed along the damage direction, with a random deviation
	/// of up to 22.5 degrees either way. The integral flag, slot index and owner are written onto
	/// its PistolPart so that a later Pickup restores the right slot.
	/// </summary>
	void Inst (GameObject obj, Vector3 dir, bool integral, int idx) {
		// In direction of bullet with random deviation;
		GameObject part = Instantiate(obj,gun.transform.position,gun.transform.rotation);
		float angle = Mathf.Atan2(dir.y, dir.x) * Mathf.Rad2Deg;
		angle += Random.Range(-22.5f, 22.5f);
		part.transform.rotation = Quaternion.AngleAxis(angle,Vector3.forward);
		GameObject.FindGameObjectWithTag("Game").GetComponent<GameMode>().RegisterObject(part);
		PistolPart pp = part.GetComponent<PistolPart>();
		pp.integral = integral;
		pp.idx = idx;
		pp.owner = gameObject;
	}

	public enum PartStatus {
		Destroyed,
		Collected,
		Installed
	}

	public void Die (Vector3 dir) {
		gun.GetComponent<Gun>().Die(dir);
	}
}

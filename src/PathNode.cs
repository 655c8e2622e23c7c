/*
 * A waypoint with preferred look directions and a type tag; Arrived is true once another object is
 * within 0.1 units of it.
 */
using UnityEngine;

public class PathNode : MonoBehaviour {
	public Vector3[] directions; // try to look towards.
	public string type = string.Empty;

	public virtual void Start () {
	}

	public virtual void Update () {
	}

	public bool Arrived (GameObject other) { 
		return (other.transform.position - transform.position).sqrMagnitude < 0.01f;
	}
}

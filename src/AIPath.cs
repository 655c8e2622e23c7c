/*
 * Holds an ordered array of PathNode components and exposes its length, an emptiness check and
 * indexed access.
 */
using UnityEngine;

public class AIPath : MonoBehaviour {

	public PathNode[] path;
	
	public int Length {
		get {return path.Length;}
	}

	public bool Empty () {
		return path.Length == 0;
	}

	public PathNode this [int key] {	// Enable indexing into path.
		get {
			return path[key];
		}
		set {
			path[key] = value;
		}
	}
}

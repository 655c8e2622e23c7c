using UnityEngine;

/// <summary>
/// Sits on the object tagged "Game" in the play scene and holds the floor LevelLoad built;
/// what play spawns is put under it, so it goes with the floor.
/// </summary>
public class GameMode : MonoBehaviour {

	public GameObject floor;

	public GameObject CurrentFloor () {
		return floor;
	}

	/// <summary>
	/// Puts obj under the current floor.
	/// </summary>
	public void RegisterObject (GameObject obj) {
		obj.transform.parent = floor.transform;
	}
}

using UnityEngine;

public class Spinner : MonoBehaviour {

	// Update is called once per frame
	void Update () {
		// The angle comes from absolute game time at 90 degrees per second, so one full turn takes
		// 4 seconds.
		transform.rotation = Quaternion.AngleAxis(90 * Time.time, Vector3.forward);
	}
}

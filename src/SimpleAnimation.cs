using UnityEngine;

public class SimpleAnimation : MonoBehaviour {

	Vector3 pos;
	public float width = 8f, speed = 1f;

	// Use this for initialization
	void Start () {
		pos = transform.position;
	}
	
	// Update is called once per frame
	void Update () {
		// Oscillates around the start position, between pos.x - width and pos.x + width, with one
		// cycle every 2π/speed seconds.
		transform.position = pos + Vector3.right * Mathf.Sin(Time.time * speed) * width;
		
	}
}

using UnityEngine;

/// <summary>
/// Scrolls the editor camera; the view is kept across editor scene loads until ResetCam.
/// </summary>
public class EditorScroll : MonoBehaviour
{
	public float speed = 5f;

	private static Vector3? view;

	// Runs after every Awake, so a kept view wins over EditorIO centring on the player.
	void Start()
	{
		if (view.HasValue)
			transform.position = view.Value;
	}

	void Update()
	{
		transform.position += new Vector3(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"), 0) * speed * Time.deltaTime;
		view = transform.position;
	}

	/// <summary>
	/// The next editor scene starts from the camera's own place.
	/// </summary>
	public static void ResetCam()
	{
		view = null;
	}
}

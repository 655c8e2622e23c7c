/*
 * Tags placed objects with id, type and subtype, and removes only this component when the main
 * camera has no LevelEditor.
 */
using UnityEngine;

public class EditorObject : MonoBehaviour 
{
	public int id;
	public string type = string.Empty;
	public string subtype = string.Empty;

	private void Start ()
	{
		if (Camera.main.GetComponent<LevelEditor>() == null)
			Destroy(this);
	}
}

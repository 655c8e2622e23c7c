using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour
{

	/// <summary>
	/// The floor index is stored before saving so the play scene starts on the floor being edited.
	/// </summary>
	public void Play()
	{
		string file = "tmp";

		LevelLoad.loadTo = Camera.main.GetComponent<LevelEditor>().CurrFloor;

		EditorIO saver = Camera.main.GetComponentInChildren<EditorIO>();
		LevelIO.tmpFileName = file;
		saver.Save();

		SceneManager.LoadScene("LevelPlay");
	}
}

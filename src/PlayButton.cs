/*
 * Records the current floor for LevelLoad, saves the editor state as "tmp" and opens the LevelPlay
 * scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class PlayButton : MonoBehaviour
{

	public void Play()
	{
		LevelLoad.loadTo = Camera.main.GetComponent<LevelEditor>().CurrFloor;

		EditorIO saver = Camera.main.GetComponentInChildren<EditorIO>();
		LevelIO.tmpFileName = "tmp";
		saver.Save();

		SceneManager.LoadScene("LevelPlay");
	}
}

/*
 * Saves the editor state under the file name "tmp", then opens the EditorLevelLoad scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LoadButton : MonoBehaviour
{
	public void Load()
	{
		EditorIO saver = Camera.main.GetComponentInChildren<EditorIO>();
		LevelIO.tmpFileName = "tmp";
		saver.Save();
		
		SceneManager.LoadScene("EditorLevelLoad");
	}
}

/*
 * Saves the editor state as "tmp" along with a screenshot, then opens the EditorLevelSave scene;
 * the saving flag stops a second click from starting another run.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SaveButton : MonoBehaviour
{
	private bool saving = false;

	public void Save()
	{
		if (!saving)
			StartCoroutine(CoSave());
	}

	IEnumerator CoSave()
	{
		saving = true;
		yield return new WaitForEndOfFrame();
		string file = "tmp";
				
		EditorIO saver = Camera.main.GetComponentInChildren<EditorIO>();
		LevelIO.tmpFileName = file;
		saver.Save();

		// Take screenshot
		Screenshot(file);

		SceneManager.LoadScene("EditorLevelSave");
		saving = false;
	}

	void Screenshot(string filename)
	{
		Camera c = Camera.main;
		LevelEditor le = c.GetComponent<LevelEditor>();

		string filePath = LevelIO.levelFilePath + filename + ".png";

		// For the capture, the grid is hidden and the camera is widened to the whole screen;
		// afterwards the width goes back to 0.7 and the grid is shown again.
		le.DrawGrid = false;
		c.rect = new Rect(c.rect.x, c.rect.y, 1.0f, 1.0f);
		c.Render();
		Application.CaptureScreenshot(filePath);
		c.rect = new Rect(c.rect.x, c.rect.y, 0.7f, 1.0f);
		le.DrawGrid = true;
	}	
}

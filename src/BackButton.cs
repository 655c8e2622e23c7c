/*
 * Loads the Editor scene while a temporary level file name is set, and the MainMenu scene
 * otherwise.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class BackButton : MonoBehaviour {

    public void Load()
    {
        if(LevelIO.tmpFileName.Length > 0)
        {
            SceneManager.LoadScene("Editor");
        }
        else
        {
            SceneManager.LoadScene("MainMenu");
        }
    }
}

/*
 * A slot button in a list of levels. It shows the level name and, when a PNG with the same name
 * exists, its thumbnail. Load opens the Editor scene with this slot's file, and Play opens
 * LevelPlay with it. Save copies the pending temporary level and its image into this slot's file
 * name.
 */
using UnityEngine;
using System.IO;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LevelButton : MonoBehaviour {
    public Text text;
    private string fileName = string.Empty;
    public int id = -1;

    public string Name()
    {
        return text.text;
    }

    public void Name(string name)
    {
        text.text = name;
    }

    public void SetImage(string name)
    {
        string imagePath = LevelIO.levelFilePath + name + ".png";
        if (File.Exists(imagePath))
        {
            byte[] fileData = File.ReadAllBytes(imagePath);
            // The 2x2 size is only a placeholder; LoadImage resizes the texture to the decoded
            // PNG.
            Texture2D tex = new Texture2D(2, 2);
            tex.LoadImage(fileData);
            RawImage img = GetComponent<RawImage>();
            img.texture = tex;
        }
    }


    public string FileName
    {
        get { return fileName; }
        set
        {
            fileName = value;
            // Empty slots are tinted black and slots with a file white.
            GetComponent<RawImage>().color = fileName == string.Empty ? Color.black : Color.white;
        }
    }

    public void Load()
    {
        // The temporary file is deleted first so that EditorIO loads fileName instead of a pending
        // temporary level.
        LevelIO.DeleteTmp();

        LevelIO.fileName = FileName;

        ActionQueue.Clear();
        EditorScroll.ResetCam();
        // Editor state kept in static fields is reset so that the new level opens on floor 0 with
        // fresh undo history and camera.
        LevelEditor.currFloor = 0;

        SceneManager.LoadScene("Editor");
    }

    public void Save()
    {
        if(fileName.Length <= 0)
        {
            // An empty slot takes a name derived from its id; for example, id 4 gives "level4".
            FileName = "level" + this.id;
        }

        // Copy the level file
        string srcFile = LevelIO.levelFilePath + LevelIO.tmpFileName + LevelIO.fileExt;
        string dstFile = LevelIO.levelFilePath + fileName + LevelIO.fileExt;
        // Overwrites any existing file for this slot; the temporary file itself stays in place.
        File.Copy(srcFile, dstFile, true);

        // Copy the image if we have one tmp
        string imgSrc = LevelIO.levelFilePath + LevelIO.tmpFileName + ".png";
        string imgDst = LevelIO.levelFilePath + fileName + ".png";
        if (File.Exists(imgSrc))
        {
            File.Copy(imgSrc, imgDst, true);

            SetImage(FileName);
        }
    }

    public void Play()
    {
        // Empty slots do nothing.
        if(fileName.Length > 0)
        {
            LevelIO.fileName = FileName;
            SceneManager.LoadScene("LevelPlay");             
        }
    }
}

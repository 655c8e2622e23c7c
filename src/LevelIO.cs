/*
 * Holds the file-name state that editor, loader and menu scenes share through static fields.
 * DeleteTmp removes the temporary level file and its PNG image.
 */
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class LevelIO : MonoBehaviour
{
    /// <summary>
    /// When non-empty, EditorIO and LevelLoad read the temporary file instead of fileName.
    /// </summary>
    public static string tmpFileName = string.Empty;
    public static string fileName = string.Empty;
    public static string rootFilePath = string.Empty;
	public static string levelFilePath = "Levels/";
    public static string fileExt = ".pcht";


    public static void DeleteTmp()
    {
        string imgFile = levelFilePath + tmpFileName + ".png";
        if (File.Exists(imgFile))
        {
            File.Delete(imgFile);
        }

        string xmlFile = levelFilePath + tmpFileName + fileExt;
        if (File.Exists(xmlFile))
        {
            File.Delete(xmlFile);

            // The name is cleared only when the level file existed, even if only the image was
            // deleted.
            tmpFileName = string.Empty;
        }
    }
}

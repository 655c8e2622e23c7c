using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelect : MonoBehaviour
{
	private Dictionary<int, string> levels;

	public LevelButton levelImagePrefab;
	public Transform content;

	public bool CreateAdditional = true; // "New Level" button

	// Use this for initialization
	private void Start ()
	{
		levels = new Dictionary<int, string>();
		LoadNames();
		
	}


	/// <summary>
	/// Files count only if they end in LevelIO.fileExt and the rest, with "level" removed, parses
	/// as an int; a duplicate index would throw in Add.
	/// </summary>
	private void LoadNames()
	{
		string dir = LevelIO.levelFilePath;

		string[] fileNames = Directory.GetFiles(dir);
		for (int i = 0; i < fileNames.Length; i++)
		{
			string end = fileNames[i].Substring(fileNames[i].Length - LevelIO.fileExt.Length);
			if (end == LevelIO.fileExt)
			{
				string[] tmp = fileNames[i].Split(new char[] {'/', '\\'});
				string file = tmp[tmp.Length - 1];
				string levelName = file.Substring(0, file.Length - LevelIO.fileExt.Length);
				string idxText = levelName.Replace("level", string.Empty);
				int idx = -1;
				bool parsed = int.TryParse(idxText, out idx);

				if (parsed)
				{
					levels.Add(idx, levelName);
				}
			}
		}

		// With no levels maxIdx stays 0, so only the "New Level" button (if enabled) is created.
		int maxIdx = 0;
		foreach (KeyValuePair<int,string> pair in levels)
		{
			maxIdx = Mathf.Max(maxIdx, pair.Key);
		}
		int offset = CreateAdditional ? 1 : 0;
		// Buttons run from 1 to the highest index, so gaps in the numbering show as "New Level"
		// buttons.
		for (int i = 1; i <= maxIdx + offset; ++i)
		{
			LevelButton b = Instantiate(levelImagePrefab, content.position, content.rotation);
			b.transform.parent = content;
			b.transform.localScale = new Vector3(1f, 1f, 1f);
			b.id = i;
			if (levels.ContainsKey(i))
			{
				string level = levels[i];
				b.FileName = level;
				b.Name("Level " + i);
				b.SetImage(level);
			}
			else
				b.Name("New Level");
		}
		float factor = 3f;
		float h = 450f;
		// Content height grows by 450 per row of up to three buttons; e.g. 5 levels plus one new gives
		// 6/3*450 = 900, and 4 buttons also take two rows.
		h *= Mathf.Ceil((maxIdx + offset) / factor);
		content.GetComponent<RectTransform>().sizeDelta = new Vector2(content.GetComponent<RectTransform>().sizeDelta.x, h);
	}


}

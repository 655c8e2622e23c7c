using UnityEngine;
/// <summary>
/// Assigns the various tools available to the toolbox, and stores them
/// </summary>
public class ToolBox : MonoBehaviour
{
    /// <summary>
    /// Only index 0 starts active, and TileBrush casts index 0 to RoomTool.
    /// </summary>
    public EditorTool[] tools;

    /// <summary>
    /// When scene loads, activate the first editor tool and
    /// deactivate all the others
    /// </summary>
    void Start()
    {
        for (int i = 0; i < tools.Length; i++)
        {
            if (i == 0)
            {
                tools[i].gameObject.SetActive(true);
            }
            else
            {
                tools[i].gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Visually display the tool that is selected by the user
    /// </summary>
    /// <param name="tool">The tool to display</param>
    public void Select(EditorTool tool)
    {
        foreach (EditorTool t in tools)
        {
            // Only the passed tool stays active; a tool not in the array leaves every tool
            // inactive.
            t.gameObject.SetActive(t == tool);
        }
    }
}

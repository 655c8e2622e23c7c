/*
 * Shows exactly one of four editor panels at a time. Start opens the tile panel, and each button
 * handler activates its own panel while hiding the other three.
 */
using UnityEngine;

public class EditorPanel : MonoBehaviour {
    public GameObject tilePanel;
    public GameObject entityPanel;
    public GameObject decorPanel;
    public GameObject levelPanel;

    /// <summary>
    /// Sets the starting state to match OnTileButton, so the tile panel is visible first.
    /// </summary>
    public void Start()
    {
        tilePanel.SetActive(true);
        entityPanel.SetActive(false);
        decorPanel.SetActive(false);
        levelPanel.SetActive(false);
    }

    public void OnDecorButton()
    {
        tilePanel.SetActive(false);
        entityPanel.SetActive(false);
        decorPanel.SetActive(true);
        levelPanel.SetActive(false);
    }

    public void OnTileButton()
    {
        tilePanel.SetActive(true);
        entityPanel.SetActive(false);
        decorPanel.SetActive(false);
        levelPanel.SetActive(false);
    }

    public void OnEntityButton()
    {
        tilePanel.SetActive(false);
        entityPanel.SetActive(true);
        decorPanel.SetActive(false);
        levelPanel.SetActive(false);
    }

    public void OnLevelButton()
    {
        tilePanel.SetActive(false);
        entityPanel.SetActive(false);
        decorPanel.SetActive(false);
        levelPanel.SetActive(true);
    }
}

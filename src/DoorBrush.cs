/*
 * Makes its door tool the active tool in the toolbox and, when a brush prefab is set, gives that
 * prefab to the tool.
 */
using UnityEngine;

public class DoorBrush : EditorBrush
{
	public GameObject brush;
	public DoorTool tool;
	public string brushName = string.Empty;

	public override void Push()
	{
		if (toolbox != null)
			toolbox.Select(tool);
		if (brush != null)
			tool.doorPrefab = brush;
	}

}

/*
 * Makes its object tool the active tool in the toolbox and, when a prefab is set, gives that
 * prefab to the tool.
 */
using UnityEngine;

public class ObjectBrush : EditorBrush
{
	public GameObject brush;
	public ObjectTool tool;
	public string type = string.Empty;

	public override void Push()
	{
		if (toolbox != null)
			toolbox.Select(tool);
		if (brush != null)
			tool.objPrefab = brush;
	}

}

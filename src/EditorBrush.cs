/*
 * Base for palette buttons: it holds the toolbox, and Push does nothing unless a subclass
 * overrides it.
 */
using UnityEngine;

public class EditorBrush : MonoBehaviour
{
	public ToolBox toolbox;

	public virtual void Push()
	{
	}
}

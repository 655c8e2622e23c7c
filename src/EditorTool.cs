/*
 * Base for editor tools: it finds the tile under the mouse and checks that the mouse is inside the
 * camera viewport.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class EditorTool : MonoBehaviour
{
	protected EditorTile CurrentTile()
	{
		LevelEditor lvl = Camera.main.GetComponent<LevelEditor>();
		if (lvl != null)
		{
			Vector3 screenPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			return lvl.TileAt(screenPos);
		}

		return null;
	}

	protected bool MouseOnScreen()
	{
		Vector3 mousePos = Input.mousePosition;
		// The viewport is measured from the lower-left corner, so with a rect width of 0.7 on a
		// 1000-pixel screen, x from 0 to 699 passes.
		float height = Screen.height * Camera.main.rect.height;
		float width = Screen.width * Camera.main.rect.width;
		return mousePos.x >= 0 && mousePos.x < width && mousePos.y >= 0 && mousePos.y < height;
	}

	public abstract void Update();
}

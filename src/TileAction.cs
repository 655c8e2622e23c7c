using UnityEngine;

/// <summary>
/// One RoomTool drag: the tiles of its rectangle before (undo) and after (redo), from offset.
/// </summary>
public class TileAction
{
	public Vector2i offset;
	public Texture[,] undoGrid;
	public Texture[,] redoGrid;
	public bool[,] wasFloorGrid;
	public bool[,] isFloorGrid;
}

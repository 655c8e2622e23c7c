using UnityEngine;

/// <summary>
/// Editor tool that previews a floor, a wall line or a whole room while the left button is held,
/// and places it on release. The rectangle's before and after state is recorded as one TileAction.
/// </summary>
public class RoomTool : EditorTool
{
    [SerializeField]
    private TileBrush currentFloor;
    [SerializeField]
    private TileBrush currentWall;
    [SerializeField]
    private GameObject floorSelector;
    [SerializeField]
    private GameObject wallSelector;

    [HideInInspector]
    public bool RoomMode = false;
    [HideInInspector]
    public bool EraseMode = false;
    [HideInInspector]
    public bool floorSelected = true;
    /// <summary>
    /// (-1, -1) means no drag is in progress; Update only previews or places while both components
    /// are non-negative.
    /// </summary>
    [HideInInspector]
    public Vector2i firstIdx = new Vector2i(-1, -1);

    bool released = true;
    public Vector2i prevIdx = new Vector2i(-1, -1);


    /// <summary>
    /// Gets/Sets the current floor texture to apply
    /// </summary>
    public TileBrush CurrentFloor
    {
        get
        {
            return currentFloor;
        }

        set
        {
            currentFloor = value;
            // Picking a floor brush switches single-tile drawing to floors; picking a wall brush
            // (below) switches it to walls.
            floorSelected = true;                                                                  
        }
    }

    /// <summary>
    /// Gets/Sets the current wall texture to apply
    /// </summary>
    public TileBrush CurrentWall
    {
        get
        {
            return currentWall;
        }

        set
        {
            currentWall = value;
            floorSelected = false;
        }
    }

    /// <summary>
    /// Toggles Room Mode, if the room toggle is selected
    /// </summary>
    /// <param name="selected"></param>
    public void ToggleRoomMode(bool selected)
    {
        RoomMode = selected;
    }

    /// <summary>
    /// Toggles the Erase Mode, if the erase toggle is selected
    /// </summary>
    /// <param name="selected"></param>
    public void ToggleEraseMode(bool selected)
    {
        EraseMode = selected;
    }

    /// <summary>
    /// Sets the initial values of room mode and erase mode to false
    /// </summary>
    void Start()
    {
        RoomMode = false;
        EraseMode = false;
    }

    /// <summary>
    /// Draw support when there is mouse input
    /// </summary>
    public override void Update()
    {
        // Runs every frame so the selector markers follow whichever brushes are current.
        DisplaySelectors();

        // Get the editor attached to the camera, and the index on the grid
        //  position of the mouse
        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();
        Vector3 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        Vector2i idx = editor.Index(mousePos);

        // Set the index when the mouse click is pressed
        if (Input.GetMouseButtonDown(0) && MouseOnScreen())
        {
            // A drag starts only when the press lands on screen; otherwise firstIdx keeps its old
            // value.
            firstIdx = idx;
        }

        // Find the min and max values for both x and y of the index
        // as well as clamp the values to the grid size
        int minX = System.Math.Min(firstIdx.x, idx.x);
        minX = System.Math.Max(0, minX);
        int maxX = System.Math.Max(firstIdx.x, idx.x);
        maxX = System.Math.Min(editor.Tiles.GetLength(0) - 1, maxX);

        int minY = System.Math.Min(firstIdx.y, idx.y);
        minY = System.Math.Max(0, minY);
        int maxY = System.Math.Max(firstIdx.y, idx.y);
        maxY = System.Math.Min(editor.Tiles.GetLength(1) - 1, maxY);

        // If the first index isn't negative, meaning a click has been started
        if (firstIdx.x >= 0 && firstIdx.y >= 0)
        {
            // If the mouse is pressed down
            if (Input.GetMouseButton(0))
            {
                // Check if it's room mode
                if (RoomMode)
                {
                    // Preview the floor and the four walls of the room, bounded by
                    // the min and max values of x and y
                    DisplayFloor(new Vector2i(minX, minY), new Vector2i(maxX, maxY));

                    DisplayHorzWall(new Vector2i(minX, minY), new Vector2i(maxX, minY));
                    DisplayHorzWall(new Vector2i(minX, maxY), new Vector2i(maxX, maxY));

                    DisplayVertWall(new Vector2i(minX, minY), new Vector2i(minX, maxY));
                    DisplayVertWall(new Vector2i(maxX, minY), new Vector2i(maxX, maxY));
                }
                else
                {
                    if (floorSelected)
                    {
                        DisplayFloor(new Vector2i(minX, minY), new Vector2i(maxX, maxY));
                    }
                    else
                    {
                        // The wall direction comes from the cursor's offset from the centre of the
                        // start tile. A larger vertical offset draws a vertical wall down the
                        // start column; otherwise a horizontal wall runs along the start row.
                        // Example: offset (0.3, 1.2) gives a vertical wall.
                        Rect rect = editor.TileBounds(firstIdx);
                        float diffX = Mathf.Abs(mousePos.x - rect.center.x);
                        float diffY = Mathf.Abs(mousePos.y - rect.center.y);

                        if (diffX < diffY)
                        {
                            DisplayVertWall(new Vector2i(firstIdx.x, minY), new Vector2i(firstIdx.x, maxY));
                        }
                        else
                        {
                            DisplayHorzWall(new Vector2i(minX, firstIdx.y), new Vector2i(maxX, firstIdx.y));
                        }
                    }
                }
            }
            // Else, if the mouse is released
            else if (Input.GetMouseButtonUp(0))
            {
                // Record the action that necessary details
                TileAction action = new TileAction();

                // Calculate the height and width of the bounds
                int width = maxX - minX + 1;
                int height = maxY - minY + 1;

                // Store the index as the offset where the left corner of the building will be
                action.offset = new Vector2i(minX, minY);

                // Define the undoGrid, and the wasFloorGrid
                //  based on the dimensions of the building
                action.undoGrid = new Texture[height, width];
                action.wasFloorGrid = new bool[height, width];

                // Assign the value of the undoGrid and the wasFlor grid, based on the 
                //  dimensions discussed above
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        EditorTile tile = editor.TileAt(new Vector2i(minX + x, minY + y));
                        action.undoGrid[y, x] = tile.Texture();
                        action.wasFloorGrid[y, x] = tile.IsFloor;
                    }
                }

                // Place the four sides of the building
                if (RoomMode)
                {
                    PlaceFloor(new Vector2i(minX, minY), new Vector2i(maxX, maxY));

                    PlaceHorzWall(new Vector2i(minX, minY), new Vector2i(maxX, minY));
                    PlaceHorzWall(new Vector2i(minX, maxY), new Vector2i(maxX, maxY));

                    PlaceVertWall(new Vector2i(minX, minY), new Vector2i(minX, maxY));
                    PlaceVertWall(new Vector2i(maxX, minY), new Vector2i(maxX, maxY));
                }
                else
                {
                    if (floorSelected)
                    {
                        PlaceFloor(new Vector2i(minX, minY), new Vector2i(maxX, maxY));
                    }
                    else
                    {
                        Rect rect = editor.TileBounds(firstIdx);
                        float diffX = Mathf.Abs(mousePos.x - rect.center.x);
                        float diffY = Mathf.Abs(mousePos.y - rect.center.y);

                        if (diffX < diffY)
                        {
                            PlaceVertWall(new Vector2i(firstIdx.x, minY), new Vector2i(firstIdx.x, maxY));
                        }
                        else
                        {
                            PlaceHorzWall(new Vector2i(minX, firstIdx.y), new Vector2i(maxX, firstIdx.y));
                        }
                    }
                }

                // Assign the redoGrid, and the isFloorGrid, based on the dimensions
                //  of the building
                action.redoGrid = new Texture[height, width];
                action.isFloorGrid = new bool[height, width];

                // Record the action again
                for (int y = 0; y < height; y++)
                {
                    for (int x = 0; x < width; x++)
                    {
                        EditorTile tile = editor.TileAt(new Vector2i(minX + x, minY + y));
                        action.redoGrid[y, x] = tile.Texture();
                        action.isFloorGrid[y, x] = tile.IsFloor;
                    }
                }
                ActionQueue.OnAction(action);
                // Ends the drag, so the next frame neither previews nor places again until a new
                // press.
                firstIdx = new Vector2i(-1, -1);
            }
        }
    }

    /// <summary>
    /// Helper function that displays the currently selected room tile preview
    /// </summary>
    void DisplaySelectors()
    {
        bool roomMode = GetComponentInChildren<RoomTool>().RoomMode;

        // In room mode both markers are shown; otherwise only the marker for the active brush
        // kind.
        if (roomMode)
        {
            floorSelector.SetActive(true);
            floorSelector.transform.position = CurrentFloor.transform.position;
            wallSelector.SetActive(true);
            wallSelector.transform.position = CurrentWall.transform.position;
        }
        else if (floorSelected)
        {
            floorSelector.SetActive(true);
            wallSelector.SetActive(false);
            floorSelector.transform.position = CurrentFloor.transform.position;
        }
        else
        {
            floorSelector.SetActive(false);
            wallSelector.SetActive(true);
            wallSelector.transform.position = CurrentWall.transform.position;
        }
    }

    /// <summary>
    /// Helper function that displays the floor at a particular range of indices from idx, with the current floor
    /// </summary>
    /// <param name="firstIdx">The first index of the click</param>
    /// <param name="idx">The current/last index of the click</param>
    void DisplayFloor(Vector2i firstIdx, Vector2i idx)
    {
        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();

        // In room mode the floor is inset by one tile on each side. Example: x 1..5 gives floor x
        // 2..4, and a room one or two tiles across gets no floor because min passes max.
        int minX = RoomMode ? (firstIdx.x + 1) : firstIdx.x;
        int maxX = RoomMode ? (idx.x - 1) : idx.x;
        int minY = RoomMode ? (firstIdx.y + 1) : firstIdx.y;
        int maxY = RoomMode ? (idx.y - 1) : idx.y;
        // Go from min to max in x and y position and get each individual tile rect
        for (int x = minX; x <= maxX; x++)
        {
            for (int y = minY; y <= maxY; y++)
            {
                EditorTile tile = editor.TileAt(new Vector2i(x, y));
                // Erase mode previews a null texture instead of the brush.
                tile.PreviewTexture(EraseMode ? null : CurrentFloor.brush);
            }
        }
    }

    /// <summary>
    /// Helper function that places the floor at a particular range of indices from idx, with the current floor
    /// </summary>
    /// <param name="firstIdx">The first index of the click</param>
    /// <param name="idx">The current/last index of the click</param>
    void PlaceFloor(Vector2i firstIdx, Vector2i idx)
    {

        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();

        int minX = RoomMode ? (firstIdx.x + 1) : firstIdx.x;
        int maxX = RoomMode ? (idx.x - 1) : idx.x;
        int minY = RoomMode ? (firstIdx.y + 1) : firstIdx.y;
        int maxY = RoomMode ? (idx.y - 1) : idx.y;

        // Go from min to max in x and y position and get each individual tile rect
        for (int x = minX; x <= maxX; x++)
        {
            for (int y = minY; y <= maxY; y++)
            {
                EditorTile tile = editor.TileAt(new Vector2i(x, y));
                tile.ShowTexture(EraseMode ? null : CurrentFloor.brush);
                // The tile is marked as floor even in erase mode.
                tile.IsFloor = true;
            }
        }
    }

    /// <summary>
    /// Helper function that displays the horizontal wall at a particular range of indices from idx, with the current wall between firstIdx and idx
    /// </summary>
    /// <param name="firstIdx">The first index of the click</param>
    /// <param name="idx">The current/last index of the click</param>
    public void DisplayHorzWall(Vector2i firstIdx, Vector2i idx)
    {
        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();
        // Outside room mode the row is taken from firstIdx; in room mode it is the larger of the
        // two y values.
        int row = !RoomMode ? firstIdx.y : Mathf.Max(firstIdx.y, idx.y);

        int minX = Mathf.Min(firstIdx.x, idx.x);
        int maxX = Mathf.Max(firstIdx.x, idx.x);

        for (int i = minX; i <= maxX; i++)
        {
            EditorTile tile = editor.TileAt(new Vector2i(i, row));

            // Null tiles are skipped.
            if (tile != null)
            {
                Texture txt = (EraseMode) ? null : CurrentWall.brush;
                tile.PreviewTexture(txt);
            }
        }
    }

    /// <summary>
    /// Helper function that places the horizontal wall at a particular range of indices from idx, with the current wall between firstIdx and idx
    /// </summary>
    /// <param name="firstIdx">The first index of the click</param>
    /// <param name="idx">The current/last index of the click</param>
    public void PlaceHorzWall(Vector2i firstIdx, Vector2i idx)
    {
        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();
        int row = !RoomMode ? firstIdx.y : Mathf.Max(firstIdx.y, idx.y);

        int minX = Mathf.Min(firstIdx.x, idx.x);
        int maxX = Mathf.Max(firstIdx.x, idx.x);
        for (int i = minX; i <= maxX; i++)
        {
            EditorTile tile = editor.TileAt(new Vector2i(i, row));
            if (tile != null)
            {
                Texture txt = (EraseMode) ? null : CurrentWall.brush;
                tile.ShowTexture(txt);
                // Wall tiles are marked non-floor even in erase mode.
                tile.IsFloor = false;
            }
        }
    }

    /// <summary>
    /// Helper function that displays the vertical wall at a particular range of indices from idx, with the current wall between firstIdx and idx
    /// </summary>
    /// <param name="firstIdx">The first index of the click</param>
    /// <param name="idx">The current/last index of the click</param>
    public void DisplayVertWall(Vector2i firstIdx, Vector2i idx)
    {
        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();
        // Outside room mode the column is taken from firstIdx; in room mode it is the smaller of
        // the two x values.
        int column = !RoomMode ? firstIdx.x : Mathf.Min(firstIdx.x, idx.x);

        int minY = Mathf.Min(firstIdx.y, idx.y);
        int maxY = Mathf.Max(firstIdx.y, idx.y);

        for (int i = minY; i <= maxY; i++)
        {
            EditorTile tile = editor.TileAt(new Vector2i(column, i));
            if (tile != null)
            {
                Texture txt = (EraseMode) ? null : CurrentWall.brush;
                tile.PreviewTexture(txt);
            }
        }
    }

    /// <summary>
    /// Helper function that places the vertical wall at a particular range of indices from idx, with the current wall between firstIdx and idx
    /// </summary>
    /// <param name="firstIdx">The first index of the click</param>
    /// <param name="idx">The current/last index of the click</param>
    public void PlaceVertWall(Vector2i firstIdx, Vector2i idx)
    {
        LevelEditor editor = Camera.main.GetComponent<LevelEditor>();
        int column = !RoomMode ? firstIdx.x : Mathf.Min(firstIdx.x, idx.x);

        int minY = Mathf.Min(firstIdx.y, idx.y);
        int maxY = Mathf.Max(firstIdx.y, idx.y);

        for (int i = minY; i <= maxY; i++)
        {
            EditorTile tile = editor.TileAt(new Vector2i(column, i));
            if (tile != null)
            {
                Texture txt = (EraseMode) ? null : CurrentWall.brush;
                tile.ShowTexture(txt);
                tile.IsFloor = false;
            }
        }
    }

}

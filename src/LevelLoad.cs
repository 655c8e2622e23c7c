/*
 * Builds the play scene from a level XML file, one floor at a time. Load reads the file once and
 * keeps it, then builds floor loadTo; Load(idx) destroys the previous floor root held by
 * EditorPlayMode and builds the requested floor under a new root. Adjacent tiles with the same
 * texture name are merged into rectangles, so that one scaled tile object covers many cells.
 * Objects are resolved from Resources as in the editor, and flip also sets the facing of Pacer and
 * Patroller objects.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;

public class LevelLoad : LevelIO
{
    /// <summary>
    /// When set, this replaces the static fileName in Awake, but a pending tmpFileName still takes
    /// precedence in Load.
    /// </summary>
    public string levelNameOverride = string.Empty;

    /// <summary>
    /// Index of the floor that Load() builds first.
    /// </summary>
    public static int loadTo = 0;
    public static int floorIdx = 0;

    public GameObject floorPrefab;
    public GameObject wallPrefab;

    public GameObject clutterPrefab;
    public GameObject smallPrefab;
    public GameObject longPrefab;

    /// <summary>
    /// Inclusive bounding box of the valid tile positions on the floor being built; the check grid
    /// is indexed relative to minidx.
    /// </summary>
    private Vector2i minidx;
    private Vector2i maxidx;
    /// <summary>
    /// Replaced by the tile size stored in the file once Load runs.
    /// </summary>
    Vector2 tileSize = new Vector2(.5f, .5f);


    /// <summary>
    /// Position-to-tile map, rebuilt for every floor in Load(idx).
    /// </summary>
    private Dictionary<Vector2i, XML.Tile> floorMap;
    private XML.Level level;
    private GameObject currentFloor;

    // Use this for initialization
    void Awake()
    {
        if(levelNameOverride != string.Empty)
        {
            fileName = levelNameOverride;
        }

        Load();

    }

    /// <summary>
    /// There is no fallback for a missing file: FileMode.Open throws when the file does not exist.
    /// Load must run before Load(idx), which reads the level set here.
    /// </summary>
    public void Load() {
        string filePath = (tmpFileName.Length > 0) ? (levelFilePath + tmpFileName + fileExt) : (levelFilePath + fileName + fileExt);
        XmlSerializer serializer = new XmlSerializer(typeof(XML.Level));
        using FileStream fileStream = new FileStream(filePath, FileMode.Open);
        level = serializer.Deserialize(fileStream) as XML.Level;
        fileStream.Close();

        tileSize.x = level.tileWidth;
        tileSize.y = level.tileHeight;

        Load(loadTo);

        // EditorPlayMode is told the floor count; a level with 3 floors sets maxIdx to 3.
        GameObject.FindGameObjectWithTag("Game").GetComponent<EditorPlayMode>().maxIdx = level.floors.Length;
    }

    /// <summary>
    /// idx must be a valid floor index. The previous floor root and everything parented under it is
    /// destroyed before the new one is built.
    /// </summary>
    public void Load(int idx)
    {
        floorMap = new Dictionary<Vector2i, XML.Tile>();
        currentFloor = new GameObject("Floor " + idx);
        var editorPlayMode = GameObject.FindGameObjectWithTag("Game").GetComponent<EditorPlayMode>();
        if (editorPlayMode.CurrentFloor())
            Destroy(editorPlayMode.CurrentFloor());
        // The new root is registered before any tile or object is created, so that everything
        // built below is parented to it.
        editorPlayMode.floor = currentFloor;
        LoadFloor(level.floors[idx]);
    }

    private void LoadFloor(XML.Floor floor)
    {
        CreateTiles(floor.tiles);

        foreach (XML.ObjectKeyPair item in floor.objects)
        {
            PlaceObjects(item.name, item.objects);
        }
    }

    private void CreateTiles(XML.Tile[] tiles)
    {
        // Create the list
        minidx = new Vector2i(int.MaxValue, int.MaxValue);
        // A negative position is ignored, and for a duplicate position only the first tile is
        // kept.
        maxidx = new Vector2i(int.MinValue, int.MinValue);
        for (int i = 0; i < tiles.Length; i++)
        {
            Vector2i pos = tiles[i].Positon;
            XML.Tile tile = tiles[i];
            // Make sure the tile is legit
            if (pos.x >= 0 && pos.y >= 0)
            {
                // Add the tile
                if (!floorMap.ContainsKey(pos))
                    floorMap.Add(pos, tile);
                // Set the bounds
                minidx = Vector2i.Min(minidx, pos);
                maxidx = Vector2i.Max(maxidx, pos);
            }
        }
        // Layout the initial
        Place();
    }

    private void Place()
    {
        // Tiles spanning (2,3) to (5,4) give width 4 and height 2, and cell (3,4) maps to
        // check[1,1].
        int width = maxidx.x - minidx.x + 1;
        int height = maxidx.y - minidx.y + 1;
        bool[,] check = new bool[width, height];

        // Set all the squares as unchecked
        for (int x = 0; x < width; x++)
        {
            for (int z = 0; z < height; z++)
            {
                check[x, z] = false;
            }
        }

        // Row by row
        for (int z = minidx.y; z <= maxidx.y; z++)
        {
            for (int x = minidx.x; x <= maxidx.x; x++)
            {
                Vector2i currIdx = new Vector2i(x, z);

                Vector2i idxCheck = currIdx - minidx;

                // Is this tile unchecked?
                if (floorMap.ContainsKey(currIdx) && !check[idxCheck.x, idxCheck.y])
                {
                    // Get the rect
                    Vector2i endIdx = GetRect(currIdx, check);
                    // Set the check, all tiles inside rect are checked
                    Dirty(check, currIdx, endIdx);
                    // Set the tile
                    Set(currIdx, endIdx);
                }
            }
        }
    }

    /// <summary>
    /// Returns the inclusive top-right corner of a rectangle of one texture name starting at
    /// startIdx. The first row grows right until a different name, an empty cell or a covered cell,
    /// which fixes endIdx.x. Each later row is added only if all its cells up to endIdx.x match.
    /// For rows A A B and A A A starting at (0,0), row 0 stops at x=1, row 1 matches, and (1,1) is
    /// returned. Only names are compared.
    /// </summary>
    private Vector2i GetRect(Vector2i startIdx, bool[,] check)
    {
        string checkValue = string.Empty;
        Vector2i endIdx = maxidx;

        for (int z = startIdx.y; z <= endIdx.y; z++) // For each row
        {
            for (int x = startIdx.x; x <= endIdx.x; x++) // For each col
            {
                // Get the tile at the location
                XML.Tile tile = null;
                string tileVal = string.Empty;

                Vector2i idxCheck = new Vector2i(x - minidx.x, z - minidx.y);

                if (floorMap.ContainsKey(new Vector2i(x, z)))
                    tile = floorMap[new Vector2i(x, z)];

                if (tile != null) tileVal = tile.name;

                // If we mark this tile as our current checked value set it
                if (checkValue == string.Empty)
                {
                    checkValue = tileVal;
                }
                else if (tileVal != checkValue || check[idxCheck.x, idxCheck.y])
                {
                    // On the first row, lowering endIdx.x also ends the inner loop. On a later
                    // row, a mismatch means that row is excluded, so the rectangle stops just
                    // below it.
                    if (z == startIdx.y)
                        endIdx.x = x - 1;
                    else
                    {
                        endIdx.y = z - 1;
                        return endIdx;
                    }
                }
            }
        }
        return endIdx;
    }

    /// <summary>
    /// Marks every cell of the inclusive rectangle as covered, translating world indices into the
    /// check grid by minidx.
    /// </summary>
    private void Dirty(bool[,] check, Vector2i min, Vector2i max)
    {
        int x0 = min.x - minidx.x, z0 = min.y - minidx.y;
        int x1 = max.x - minidx.x, z1 = max.y - minidx.y;

        for (int x = x0; x <= x1; x++)
        {
            for (int z = z0; z <= z1; z++)
            {
                check[x, z] = true;
            }
        }
    }

    /// <summary>
    /// Creates one scaled tile object covering the rectangle. For start (0,0), end (1,1) and a tile
    /// size of 0.5, size is (2,2), the scale is 1 by 1, and the centre is ((0+1+1)*0.5/2, same) =
    /// (0.5, 0.5), with cell i spanning i*0.5 to (i+1)*0.5.
    /// </summary>
    private void Set(Vector2i start, Vector2i end) // inclusive start, inclusive end
    {
        Vector2i size = end - start + new Vector2i(1, 1);

        float width = tileSize.x * size.x;
        float height = tileSize.y * size.y;

        float x = (start.x + end.x + 1) * tileSize.x / 2;
        float z = (start.y + end.y + 1) * tileSize.y / 2;

        // The floor flag and the texture are taken from the start tile alone; the other tiles in
        // the rectangle only had their names compared.
        XML.Tile tile = floorMap[start];
        GameObject obj;
        if (tile.floor)
            obj = Instantiate(floorPrefab, new Vector3(x, z, -0.3f), transform.rotation);
        else
            obj = Instantiate(wallPrefab, new Vector3(x, z, -0.3f), transform.rotation);
        obj.transform.localScale = new Vector3(width, height, 0);

        // TileInit receives the cell count of the rectangle along each axis.
        obj.GetComponent<TileInit>().Tiling = size;

        string type = tile.floor ? "Floors/" : "Walls/";

        Texture texture = Resources.Load("Tiles/" + type + tile.name) as Texture;
        obj.GetComponent<TileInit>().Texture = texture;
        obj.transform.parent = currentFloor.transform;
    }

    /// <summary>
    /// Objects are parented to the floor root, so they are destroyed together with it when another
    /// floor is loaded.
    /// </summary>
    private void PlaceObjects(string type, XML.Object[] objects)
    {
        foreach (XML.Object item in objects)
        {
            GameObject obj = GetObject(type, item);
            if (obj == null)
                continue;
            
            obj.GetComponentInChildren<SpriteRenderer>().flipX = item.flip;

            obj.transform.parent = currentFloor.transform;

            SetBounds(type, obj);

            if(item.name == "Player")
            {
                Camera.main.transform.position = new Vector3(obj.transform.position.x,
                                                             obj.transform.position.y,
                                                             Camera.main.transform.position.z);
            }
            else if(item.name == "Pacer")
            {
                Debug.Log(item.flip);
                // For Pacer and Patroller objects the stored flip also sets TurnRight, so the
                // saved facing decides the starting direction.
                obj.GetComponent<Pacer>().TurnRight = item.flip;
            }
            else if(item.name == "Patroller")
            {
                obj.GetComponent<Patroller>().TurnRight = item.flip;
            }
            
        }
    }

    /// <summary>
    /// Resolves resources in the same way as EditorIO.GetObject, but adds no EditorObject to the
    /// result.
    /// </summary>
    private GameObject GetObject(string type, XML.Object item)
    {
        Vector3 pos = new Vector3(item.xPos, item.yPos, 0);

        string subfolder = (item.type != string.Empty) ? item.type + "/" : string.Empty;

        Sprite[] sprites = Resources.LoadAll<Sprite>(type + "/" + subfolder + item.name);
        if (sprites.Length > 0)
        {
            Object resource = Resources.Load(type + "/" + item.type, typeof(GameObject));
            if (resource == null)
            {
                Debug.Log(item);
                return null;
            }
            GameObject obj = Instantiate(resource, pos, Quaternion.Euler(0, 0, item.rotation)) as GameObject;
            if (obj == null)
            {
                return null;
            }

            if (item.id < sprites.Length)
            {
                obj.GetComponent<SpriteRenderer>().sprite = sprites[item.id];
            }
            else
            {
                Debug.Log(item.id + " @ " + type + "/" + subfolder + item.name);
            }

            obj.name = item.name;

            return obj;
        }
        else
        {
            UnityEngine.Object resource = Resources.Load<GameObject>(type + "/" + subfolder + item.name);
            if (resource != null)
            {
                GameObject obj = Instantiate(resource, pos, Quaternion.Euler(0, 0, item.rotation)) as GameObject;
                obj.name = item.name;

                return obj;
            }
            if (type == "Decor")
                Debug.Log(type + "/" + subfolder + item.name);
        }
        return null;
    }

    /// <summary>
    /// Refits Decor colliders and shadow polygons to the shown sprite, in the same way as
    /// EditorIO.SetBounds.
    /// </summary>
    private void SetBounds(string type, GameObject obj)
    {
        if (type == "Decor")
        {
            Vector2 boundSize = obj.GetComponent<SpriteRenderer>().sprite.bounds.size;
            BoxCollider2D col = obj.GetComponent<BoxCollider2D>();
            col.size = boundSize;
            col.offset = new Vector2(0, 0);

            SFPolygon poly = obj.GetComponentInChildren<SFPolygon>();

            if (poly != null)
            {
                Vector2 minV = -(col.size * 0.5f);
                Vector2 maxV = (col.size * 0.5f);

                poly.verts = new Vector2[4] { minV,
                                              new Vector2(minV.x, maxV.y),
                                              maxV,
                                              new Vector2(maxV.x, minV.y)};
            }

        }
    }
}

/// <summary>
/// Pairs one floor's tile grid with its objects, grouped by category name.
/// </summary>
public class FloorData
{
    public EditorTile[,] tiles;
    public Dictionary<string, List<GameObject>> objects = new Dictionary<string, List<GameObject>>();
}

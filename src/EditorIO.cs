/*
 * Moves a level between the LevelEditor on the main camera and an XML file in both directions.
 * Awake loads the temporary or named file if either name is set, and otherwise starts one empty
 * floor. Save and Load both visit every floor by setting lvl.CurrFloor to each index before
 * reading or filling it, then put the previous index back. Tiles are stored by grid position with
 * texture name and floor flag. Objects are stored grouped under the keys of lvl.Objects and
 * rebuilt from Resources on load. After a temporary file has been loaded, it is deleted.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Xml.Serialization;

public class EditorIO : LevelIO
{


    /// <summary>
    /// Set in Awake from the main camera; every other method depends on it.
    /// </summary>
    private LevelEditor lvl;

	// Use this for initialization
    void Awake()
    {
		lvl = Camera.main.GetComponent<LevelEditor>();

        if(!Debug.isDebugBuild)
        {
            // Change the default level file locations when built
            levelFilePath = "Levels/";
        }

        // Load itself chooses tmpFileName over fileName when both are set.
        if(fileName.Length > 0 || tmpFileName.Length > 0)
        {
            Load();
        }
        else
        {
            LoadEmpty();
        }

    }

    /// <summary>
    /// Captures the size, the tile size and every floor into an XML.Level and writes it over the
    /// target file.
    /// </summary>
    public void Save()
    {
        XML.Level level = new XML.Level();

        level.width = lvl.size.x;
        level.height = lvl.size.y;

        level.tileWidth = lvl.tileSize.x;
        level.tileHeight = lvl.tileSize.y;

        level.floors = new XML.Floor[lvl.floors.Count];

        // The loop reads lvl.Tiles and lvl.Objects after setting CurrFloor to each index, so the
        // floor that was being edited is remembered here and restored after the loop.
        int tempIdx = lvl.CurrFloor;
        for (int i = 0; i < lvl.floors.Count; i++ )
        {
            lvl.CurrFloor = i;
            // Tiles
            EditorTile[,] tiles = lvl.Tiles;

            XML.Floor floor = new XML.Floor();
            List<XML.Tile> tilesList = new List<XML.Tile>();

            // The first array dimension is stored as x and the second as the position's y, so
            // CreateTiles can look the tile up again through lvl.TileAt.
            for (int x = 0; x < tiles.GetLength(0); x++)
            {
                for (int z = 0; z < tiles.GetLength(1); z++)
                {
                    // Only tiles that show a texture are written.
                    if (tiles[x, z] != null)
                    {
                        XML.Tile tile = new XML.Tile();
                        Texture tex = tiles[x, z].ShownTexture();
                        if (tex != null)
                        {
                            tile.Positon = new Vector2i(x, z);
                            // Only the texture name is kept; on load the folder is rebuilt from
                            // the floor flag, as Tiles/Floors/ or Tiles/Walls/.
                            tile.name = tex.name;
                            tile.floor = tiles[x, z].IsFloor;
                            tilesList.Add(tile);
                        }
                    }
                }
            }
            floor.tiles = tilesList.ToArray();


            List<XML.ObjectKeyPair> pairs = new List<XML.ObjectKeyPair>();

            // Prefabs
            foreach (KeyValuePair<string, List<GameObject>> entry in lvl.Objects)
            {
                XML.ObjectKeyPair pair = new XML.ObjectKeyPair();
                pair.name = entry.Key;
                List<XML.Object> objects = new List<XML.Object>();

                for (int j = 0; j < entry.Value.Count; j++)
                {
                    GameObject obj = entry.Value[j];
                    if (obj == null)
                        continue;
                    XML.Object o = new XML.Object();
                    o.xPos = obj.transform.position.x;
                    o.yPos = obj.transform.position.y;
                    o.rotation = obj.transform.eulerAngles.z;
                    // Every saved object needs a SpriteRenderer on itself or a child and an
                    // EditorObject component.
                    o.flip = obj.GetComponentInChildren<SpriteRenderer>().flipX;

                    EditorObject editorObj = obj.GetComponent<EditorObject>();

                    // Unity adds "(Clone)" to instantiated names, so it is stripped here so that
                    // the saved name matches the resource name GetObject loads.
                    o.name = obj.name.Replace("(Clone)", string.Empty);
                    o.type = editorObj.subtype;
                    o.id = editorObj.id;

                    objects.Add(o);
                }
                pair.objects = objects.ToArray();

                pairs.Add(pair);
            }

            floor.objects = pairs.ToArray();

            level.floors[i] = floor;
        }
        lvl.CurrFloor = tempIdx;

        // Saving goes to the temporary file while one is pending. For example, "Levels/" +
        // "level3" + ".pcht". FileMode.Create overwrites any existing file.
        string filePath = (tmpFileName.Length > 0) ? (levelFilePath + tmpFileName + fileExt) : (levelFilePath + fileName + fileExt);

        XmlSerializer serializer = new XmlSerializer(typeof(XML.Level));

        using (FileStream fileStream = new FileStream(filePath, FileMode.Create))
        {
            serializer.Serialize(fileStream, level);
            fileStream.Close();
        }
    }

    /// <summary>
    /// Rebuilds all floors from the file, or falls back to a single empty floor when the file is
    /// missing.
    /// </summary>
    public void Load()
    {
        string filePath = (tmpFileName.Length > 0) ? (levelFilePath + tmpFileName + fileExt) : (levelFilePath + fileName + fileExt);

        if (!File.Exists(filePath))
        {
            LoadEmpty();
            return;
        }

        XmlSerializer serializer = new XmlSerializer(typeof(XML.Level));
        using FileStream fileStream = new FileStream(filePath, FileMode.Open);
        XML.Level level = serializer.Deserialize(fileStream) as XML.Level;

        lvl.size.x = level.width;
        lvl.size.y = level.height;

        lvl.tileSize.x = level.tileWidth;
        lvl.tileSize.y = level.tileHeight;

        // Existing floors are discarded, and one new floor is created for each floor in the file;
        // CurrFloor is pointed at each one so that LoadFloor fills the right floor.
        lvl.floors.Clear();

        int tempIdx = lvl.CurrFloor;
        for (int i = 0; i < level.floors.Length; i++ )
        {
            lvl.CreateNewFloor();
            lvl.CurrFloor = i;
            LoadFloor(level.floors[i]);
        }
        lvl.CurrFloor = tempIdx;
        fileStream.Close();

        // The temporary file is removed once it has been read. DeleteTmp then clears tmpFileName,
        // so later Save and Load calls use fileName.
        if(tmpFileName.Length > 0)
        {
            DeleteTmp();
        }
    }

    /// <summary>
    /// Leaves the editor with exactly one floor, selected.
    /// </summary>
    private void LoadEmpty()
    {
        lvl.floors.Clear();
        lvl.CreateNewFloor();
        lvl.CurrFloor = 0;
    }

    private void LoadFloor(XML.Floor floor)
    {
        CreateTiles(floor.tiles);

        foreach(XML.ObjectKeyPair item in floor.objects)
        {
            PlaceObjects(item.name, item.objects);
        }
    }

    /// <summary>
    /// Positions where lvl.TileAt returns null are skipped. The others show the texture found at
    /// Tiles/Floors/&lt;name&gt; or Tiles/Walls/&lt;name&gt;.
    /// </summary>
    private void CreateTiles(XML.Tile[] tiles)
    {
        for (int i = 0; i < tiles.Length; i++)
        {
            Vector2i pos = tiles[i].Positon;
            EditorTile tile = lvl.TileAt(pos);

            if (tile != null)
            {
                string type = tiles[i].floor ? "Floors/" : "Walls/";

                Texture texture = Resources.Load("Tiles/" + type + tiles[i].name) as Texture;
                tile.ShowTexture(texture);
                tile.IsFloor = tiles[i].floor;
                
            }
        }
    }

    /// <summary>
    /// The list for the category is created when it is missing. Each object is parented to the
    /// current floor's root and tagged with an EditorObject whose type is the category, so a later
    /// Save writes it back under the same key.
    /// </summary>
    private void PlaceObjects(string type, XML.Object[] objects)
    {
        if (!lvl.Objects.ContainsKey(type))
        {
            lvl.Objects.Add(type, new List<GameObject>());
        }

        foreach (XML.Object item in objects)
        {
            GameObject obj = GetObject(type, item);
            if (obj == null)
            {
                continue;
            }

            // This runs after GetObject has chosen the sprite, so a Decor collider fits the sprite
            // that is actually shown.
            SetBounds(type, obj);

            obj.GetComponentInChildren<SpriteRenderer>().flipX = item.flip;

            obj.transform.parent = lvl.FloorParent().transform;

            EditorObject editorObj = obj.AddComponent<EditorObject>();

            editorObj.type = type;
            editorObj.subtype = item.type;
            editorObj.id = item.id;

            lvl.Objects[type].Add(obj);

            // A Player object moves the camera onto it while keeping the camera's depth.
            if (item.name == "Player")
            {
                Camera.main.transform.position = new Vector3(obj.transform.position.x,
                                                             obj.transform.position.y,
                                                             Camera.main.transform.position.z);
            }
            
        }
    }

    /// <summary>
    /// Resolves an object in one of two ways. When sprites exist at type/subfolder/name, the
    /// generic prefab at type/item.type is instantiated and the sprite at index id is applied. For
    /// example, type "Decor", subtype "Furniture", name "Table", id 1 loads the sprites at
    /// Decor/Furniture/Table, the prefab at Decor/Furniture, and uses sprite 1. Otherwise a prefab
    /// named exactly type/subfolder/name is instantiated. It returns null when nothing is found.
    /// </summary>
    private GameObject GetObject(string type, XML.Object item)
    {
        Vector3 pos = new Vector3(item.xPos, item.yPos, 0);

        // An empty subtype means the resource sits directly under the category folder.
        string subfolder = (item.type != string.Empty) ? item.type + "/" : string.Empty;

        Sprite[] sprites = Resources.LoadAll<Sprite>(type + "/" + subfolder + item.name);
        if (sprites.Length > 0)
        {
            Object resource = Resources.Load(type + "/" + item.type, typeof(GameObject));
            if (resource == null)
            {
                Debug.Log(type + "/" + subfolder + item.name);
                return null;
            }
            GameObject obj = Instantiate(resource, pos, Quaternion.Euler(0, 0, item.rotation)) as GameObject;
            if(obj == null)
            {
                return null;
            }

            // An id beyond the sprite list keeps the prefab's own sprite and only logs the id.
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
            if(resource!=null)
            {
                GameObject obj = Instantiate(resource, pos, Quaternion.Euler(0, 0, item.rotation)) as GameObject;
                obj.name = item.name;

                return obj;
            }
            if(type == "Decor")
                Debug.Log(type + "/" + subfolder + item.name);
        }
        return null;
    }

    /// <summary>
    /// Only Decor objects are refitted, in the same way as in DecorBox.Create: the collider takes
    /// the sprite bounds centred on the object, and any shadow polygon traces that box.
    /// </summary>
    private void SetBounds(string type, GameObject obj)
    {
        if(type == "Decor")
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

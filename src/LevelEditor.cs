/*
 * Holds the level's floors, each with a tile grid filled on first use, per-type object lists and
 * its own parent GameObject. The static current floor decides which parent is active and which
 * floor Tiles, Objects and TileAt work on. The class also converts world positions to tile
 * indices, restores previewed tiles at the end of the frame and keeps the grid overlay sized to
 * the level.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using System.Linq;

public class LevelEditor : MonoBehaviour
{
	public Vector2i size = new Vector2i(20, 20);
	public Vector2 tileSize = new Vector2(.5f, .5f);
	public float lineWidth = .5f;
	public Material lineMaterial;

	[HideInInspector]
	public List<FloorData> floors = new List<FloorData>();
	[HideInInspector]
	static public int currFloor = 0;
	private List<GameObject> floorParent = new List<GameObject>();

	public EditorTile tilePrefab;
	private bool cleaning = false;
	
	private Queue<EditorTile> dirtyTiles = new Queue<EditorTile>();
	public Transform grid;
	
	private bool drawGrid = true;

	public GameObject FloorParent()
	{
		return floorParent[currFloor];
	}

	public int FloorCount
	{
		get { return floors.Count; }
	}

	public int CurrFloor
	{
		get
		{
			return currFloor;
		}
		set
		{
			currFloor = value;
			for (int i = 0; i < floors.Count; i++)
			{
				if (currFloor == i)
					floorParent[i].SetActive(true);
				else
					floorParent[i].SetActive(false);
			}
		}
	}
	public EditorTile[,] Tiles
	{
		get { return floors[CurrFloor].tiles; }
	}
	public Dictionary<string, List<GameObject>> Objects
	{
		get { return floors[CurrFloor].objects; }
	}

	public void Awake()
	{
		CurrFloor = currFloor;
	}

	public void CreateNewFloor()
	{
		FloorData f = new FloorData();
		f.tiles = new EditorTile[size.x, size.y];
		floors.Add(f);

		// The name counts from 1 because the floor has already been added, and the parent stays
		// hidden until CurrFloor selects it.
		GameObject floorParent = new GameObject("Floor " + floors.Count);
		this.floorParent.Add(floorParent);
		floorParent.SetActive(false);
	}

	public void MarkAsDirty(EditorTile tile)
	{
		// Contains keeps each tile in the queue once, and the cleaning flag lets only one
		// coroutine run; tiles marked while it waits join its queue.
		if (!dirtyTiles.Contains(tile))
			dirtyTiles.Enqueue(tile);
		if (!cleaning)
			StartCoroutine(CleanDirty());
	}

	private IEnumerator CleanDirty()
	{
		cleaning = true;
		// Waiting to the end of the frame lets previews render once before Clean reverts them.
		yield return new WaitForEndOfFrame();
		while (dirtyTiles.Count > 0)
		{
			EditorTile t = dirtyTiles.Dequeue();
			t.Clean();
		}
		cleaning = false;
	} 

	public Vector2i Index(Vector3 pos)
	{
		// Coordinates at or below zero give int.MinValue and those at or above size give
		// int.MaxValue, and TileAt rejects both. With tileSize 0.5, (3.2, 0.7) gives (6, 1).
		Vector2i ret = new Vector2i(int.MinValue, int.MinValue);
		if (pos.x > 0)
		{
			if (pos.x < size.x)
			{
				ret.x = (int)(pos.x / tileSize.x);
			}
			else
				ret.x = int.MaxValue;
		}
		if (pos.y > 0)
		{
			if (pos.y < size.y)
			{
				ret.y = (int)(pos.y / tileSize.y);
			}
			else
				ret.y = int.MaxValue;
		}
		return ret;
	}

	public Rect TileBounds(Vector2i idx)
	{
		if (idx.x < 0 || idx.y < 0)
			return new Rect();

		return new Rect()
		{
			yMin = idx.y * (tileSize.y),
			xMin = idx.x * tileSize.x,
			width = tileSize.x,
			height = tileSize.y
		};
	}

	public EditorTile TileAt(Vector2i idx)
	{
		if (idx.x < 0 || idx.y < 0 || idx.x >= Tiles.GetLength(0) || idx.y >= Tiles.GetLength(1))
			return null;
		EditorTile ret = Tiles[idx.x, idx.y];
		if (ret == null)
		{
			// A tile is created on first access at its cell centre, so index (2, 3) lands at
			// (1.25, 1.75), and its child is scaled to one cell.
			Vector3 pos = new Vector3((idx.x + 0.5f) * tileSize.x, (idx.y + 0.5f) * tileSize.y, 0);
			ret = Instantiate<EditorTile>(tilePrefab, pos, transform.rotation);
			ret.transform.parent = floorParent[CurrFloor].transform;
			Tiles[idx.x, idx.y] = ret;

			ret.Tile.transform.localPosition = new Vector3(0, 0, 0);
			ret.Tile.transform.localScale = new Vector3(tileSize.x, tileSize.y, 0);
		}
		return ret;
	}

	public EditorTile TileAt(Vector3 pos)
	{
		Vector2i idx = Index(pos);
		return TileAt(idx);
	}

	public bool DrawGrid
	{
		get { return drawGrid; }
		set
		{
			drawGrid = value;
			grid.gameObject.SetActive(value);
		}
	}
	
	public void Update()
	{
		Vector2 textureSize = new Vector2(size.x, size.y);
		grid.GetComponentInChildren<Renderer>().materials[0].SetTextureScale("_MainTex", textureSize);
		// Each frame the grid is centred on the level and sized from it: 20 tiles of 0.5 give
		// position 5 and scale 1, with one texture repeat per tile.
		grid.position   = new Vector3(size.x * tileSize.x / 2, size.y * tileSize.y / 2, 0);
		grid.localScale = new Vector3(0.1f * size.x * tileSize.x, 1, 0.1f * size.y * tileSize.y);
	}
}

/*
 * Places, selects, drags, rotates and deletes doors on the current floor, snapping them to tile
 * edges. A left click on empty space clones doorPrefab and lists the clone under type in the
 * floor's objects; a click on any collider selects that collider's object instead. The selection
 * is held in a static field shared by every DoorTool. The horiz flag records the door's
 * orientation, and Confine uses it to decide which axis snaps to the tile-edge grid.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DoorTool : EditorTool
{
	public GameObject doorPrefab;
	public Text text;
	public static GameObject seletedObject;
	public string type = "Door";

	private bool horiz = false;
	private LevelEditor lvl;

	// Use this for initialization
	private void Start()
	{
		lvl = Camera.main.GetComponent<LevelEditor>();
		// Objects belongs to the floor that is current at Start, so Update checks the key again
		// before each add.
		if (!lvl.Objects.ContainsKey(type))
			lvl.Objects.Add(type, new List<GameObject>());
	}

	public override void Update()
	{
		if (Input.GetMouseButtonDown(0) && MouseOnScreen())
		{
			Ray screenRay = Camera.main.ScreenPointToRay(Input.mousePosition);

			RaycastHit2D ray = Physics2D.Raycast(screenRay.origin, screenRay.direction, float.PositiveInfinity);
			if (ray.collider == null)
			{
				if (doorPrefab != null)
				{
					GameObject clone = Instantiate(doorPrefab, transform.position, transform.rotation);
					seletedObject = clone;
					if (!lvl.Objects.ContainsKey(type))
						lvl.Objects.Add(type, new List<GameObject>());
					lvl.Objects[type].Add(clone);
					clone.transform.parent = lvl.FloorParent().transform;
					horiz = false;
					if (clone.GetComponent<EditorObject>() == null)
					{	
						EditorObject o = clone.AddComponent<EditorObject>();
						o.type = type;
					}
				}
			}
			else
			{
				seletedObject = ray.collider.gameObject;
				float angle = Mathf.Abs(seletedObject.transform.eulerAngles.z);
				// && binds tighter than ||, so horiz is false below 45 degrees or between 135 and
				// 225 degrees: 90 gives true and 180 gives false.
				horiz = !(angle < 45 || angle > 135 && angle < 45 + 180);
			}
		}

		// Do nothing if no object is selected
		if (seletedObject == null)
			return;

		if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
			Delete();
		else if (Input.GetMouseButton(0))
			Move();
		else if (Input.GetKeyDown(KeyCode.R))
			Rotate();
	}
	
	public void Rotate()
	{
		horiz = !horiz;
		seletedObject.transform.Rotate(new Vector3(0, 0, 90));
		Confine(seletedObject.transform.position);
	}

	public void Delete()
	{
		lvl.Objects[type].Remove(seletedObject);
		Destroy(seletedObject);
		seletedObject = null;
	}

	public void Move()
	{
		if (MouseOnScreen())
		{
			Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			pos.z = 0;
			Confine(pos);
		}
	}

	/// <summary>
	/// Vertical doors (horiz false) snap x to half-tile steps shifted by a quarter tile, and y to
	/// whole tiles. With tileSize 0.5, x 1.1 becomes round(3.9)=4, then 4*0.25+0.125=1.125, and y
	/// 0.7 becomes 0.5.
	/// </summary>
	private void Confine(Vector3 pos)
	{
		float x1 = horiz ? 1f : 2f; // Factor
		float y1 = horiz ? 2f : 1f;
		float xO = horiz ? 0f : .25f * lvl.tileSize.x; // Offset
		float yO = horiz ? .25f * lvl.tileSize.y : 0f;
		Vector2 offset = new Vector2(xO, yO);

		Vector2 posV = new Vector2(pos.x, pos.y) - offset;

		float x = Mathf.Round(x1 * posV.x / lvl.tileSize.x);
		float y = Mathf.Round(y1 * posV.y / lvl.tileSize.y);
		pos.x = x * lvl.tileSize.x / x1 + offset.x;
		pos.y = y * lvl.tileSize.y / y1 + offset.y;

		seletedObject.transform.position = pos;
	}
}

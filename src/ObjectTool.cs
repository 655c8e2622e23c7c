/*
 * Places, selects, drags, rotates, flips and deletes free objects of one type on the current
 * floor. A left click on an object of the same type selects it, and a click on nothing or on
 * anything else clones objPrefab. The selection is a static field shared by all ObjectTool
 * instances. Each clone is listed under type in the floor's objects and tagged with an
 * EditorObject, so later clicks can select it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ObjectTool : EditorTool 
{
	public GameObject objPrefab;
	private LevelEditor lvl;

	public Text text;
	public static GameObject seletedObject;
	public string type = "Object";
	[HideInInspector]
	public bool flipX = true;
	public float snapAngle = 45f;
	bool moving = false;
	bool rotating = false;

	public void OnFlip(bool flip)
	{
		flipX = flip;
	}

	// Use this for initialization
	private void Start () 
	{
		lvl = Camera.main.GetComponent<LevelEditor>();
	}

	public override void Update () 
	{
		if (Input.GetMouseButtonDown(0) && MouseOnScreen())
			Select();

		// Do nothing if no object is selected
		if (seletedObject == null)
			return;

		if (Input.GetKeyDown(KeyCode.Delete) || Input.GetKeyDown(KeyCode.Backspace))
			Delete();
		else if (Input.GetMouseButton(0))
			Move();
		else if (Input.GetKey(KeyCode.R))
			Rotate();
		else if (Input.GetKeyDown(KeyCode.F))
			Flip();
	}

	public void Flip()
	{
		SpriteRenderer sr = seletedObject.GetComponentInChildren<SpriteRenderer>();
		sr.flipX = !sr.flipX;
	}

	public void Rotate()
	{
		Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

		Vector3 dir = pos - seletedObject.transform.position;
		dir.Normalize();

		float angle = Mathf.Atan2(dir.y, dir.x);
		angle = Mathf.Rad2Deg * angle;

		// Control snaps to snapAngle: a direction of 50 degrees gives round(1.11)=1, which becomes
		// 45.
		if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			angle = Mathf.Round(angle / snapAngle) * snapAngle;

		seletedObject.transform.rotation = Quaternion.AngleAxis(angle, Vector3.forward);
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
			if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
			{
				// Control snaps to half-tile steps: with tileSize 0.5, x 1.1 gives round(4.4)=4,
				// which places the object at 1.0.
				float x = Mathf.Round(2f * pos.x / lvl.tileSize.x);
				float y = Mathf.Round(2f * pos.y / lvl.tileSize.y);
				pos.x = .5f * x * lvl.tileSize.x;
				pos.y = .5f * y * lvl.tileSize.y;
			}
			seletedObject.transform.position = pos;
		}
	}

	public void Select()
	{
		Ray screenRay = Camera.main.ScreenPointToRay(Input.mousePosition);

		RaycastHit2D ray = Physics2D.Raycast(screenRay.origin, screenRay.direction, float.PositiveInfinity);
		if (ray.collider == null)
		{
			Create();
		}
		else
		{
			EditorObject o = ray.collider.gameObject.GetComponent<EditorObject>();
			if (o != null && o.type == type)
			{
				seletedObject = ray.collider.gameObject;
			}
			else
			{
				Create();
			}
		}
	}

	public void Create()
	{
		if (objPrefab != null)
		{
			GameObject clone = Instantiate(objPrefab, transform.position, transform.rotation);
			// The prefab needs a SpriteRenderer on itself or a child, and the clone is activated
			// even if the prefab is inactive.
			clone.GetComponentInChildren<SpriteRenderer>().flipX = flipX;
			seletedObject = clone;
			clone.SetActive(true);					
			if (!lvl.Objects.ContainsKey(type))
				lvl.Objects.Add(type, new List<GameObject>());
			lvl.Objects[type].Add(clone);
			clone.transform.parent = lvl.FloorParent().transform;
			if (clone.GetComponent<EditorObject>() == null)
			{
				EditorObject o = clone.AddComponent<EditorObject>();
				o.type = type;
			}
		}

	}
}

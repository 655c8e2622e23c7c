/*
 * Shows a texture on a child tile object and supports one-frame previews. PreviewTexture saves the
 * committed texture, shows the preview and queues the tile with LevelEditor. At the end of the
 * frame LevelEditor calls Clean, which puts the saved texture back. While a preview is up, Texture
 * returns the committed texture, and a null texture hides the child instead of drawing it.
 */
using UnityEngine;

public class EditorTile : MonoBehaviour
{
	[SerializeField]
	private GameObject tile;
	private LevelEditor lvl;
	private Texture oldTexture;
	bool dirty = false;

	[HideInInspector]
	private bool isFloor = true;
	
	public GameObject Tile
	{
		get { return tile; }
		set { tile = value; }
	}

	/// <summary>
	/// Floor tiles turn the SFPolygon component off, and all other tiles turn it on.
	/// </summary>
	public bool IsFloor
	{
		get { return isFloor; }
		set
		{
			isFloor = value;
			if (isFloor)
				GetComponent<SFPolygon>().enabled = false;
			else
				GetComponent<SFPolygon>().enabled = true;
		}
	}

	private void Awake()
	{
		lvl = Camera.main.GetComponent<LevelEditor>();
	}

	public void ShowTexture(Texture texture)
	{
		if (texture == null)
		{
			tile.SetActive(false);
			return;
		}
		tile.SetActive(true);
		Material mat = tile.GetComponent<Renderer>().material;
		mat.SetTexture("_MainTex", texture);
	}

	public Texture ShownTexture()
	{
		if (tile.activeSelf)
		{
			Material mat = tile.GetComponent<Renderer>().material;
			return mat.GetTexture("_MainTex");
		}
		return null;
	}

	public Texture Texture()
	{
		// If texture is previewing, return old texture
		if (dirty)
			return oldTexture;
		else
			return ShownTexture();
	}

	public void PreviewTexture(Texture texture)
	{
		Material mat = tile.GetComponent<Renderer>().material;
		// Only the first preview since the last Clean saves the texture, so stacked previews still
		// restore the committed one.
		if (!dirty)
		{
			if (tile.activeSelf)                
				oldTexture = mat.GetTexture("_MainTex");
			else
				oldTexture = null;
		}

		if (texture == null)
		{
			tile.SetActive(false);
		}
		else
		{
			tile.SetActive(true);
			mat.SetTexture("_MainTex", texture);
		}
		lvl.MarkAsDirty(this);
		dirty = true;
	}

	public void Clean()
	{
		dirty = false;
		if (oldTexture != null)
		{
			Material mat = tile.GetComponent<Renderer>().material;
			mat.SetTexture("_MainTex", oldTexture);
			tile.SetActive(true);
		}
		else
		{
			tile.SetActive(false);
		}
	}
}

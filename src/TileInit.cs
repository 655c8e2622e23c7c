/*
 * Outside the editor, applies a material, texture and tiling to a renderer; in a scene whose main
 * camera has a LevelEditor, it removes itself at Start. The Tiling and Texture setters push new
 * values to the renderer's first material straight away.
 */
using UnityEngine;

public class TileInit : MonoBehaviour {

	[SerializeField]
	private Texture texture;
	public Material mat;
	[SerializeField]
	private Vector2i tiling = new Vector2i(1, 1);

	public Vector2i Tiling
	{
		get { return tiling; }
		set
		{
			tiling = value;
			// Tiling counts repeats, so (3, 2) repeats the texture three times across and twice
			// up.
			Vector2 s = new Vector2(tiling.x, tiling.y);
			GetComponent<Renderer>().materials[0].SetTextureScale("_MainTex", s);
		}
	}

	public Texture Texture
	{
		get { return texture; }
		set
		{
			texture = value;
			GetComponent<Renderer>().materials[0].SetTexture("_MainTex", Texture);
		}
	}

	void Start () 
	{
		if (Camera.main.GetComponent<LevelEditor>() != null)
		{
			Destroy(this);
			return;
		}

		Renderer r = GetComponent<Renderer>();
		Vector2 s = new Vector2(tiling.x, tiling.y);

		// materials returns a copy of the array, so the material is set through sharedMaterial.
		r.sharedMaterial = mat;
		r.materials[0].SetTextureScale("_MainTex", s);
		r.materials[0].SetTexture("_MainTex", Texture);
        
	}
}

/*
 * Fills the palette with one TileBrush button for each asset in the Tiles/Floors and Tiles/Walls
 * resource folders. Each button shows its texture, is marked as floor or wall, and is linked to
 * this object's ToolBox.
 */
using UnityEngine;
using UnityEngine.UI;

public class TileBox : MonoBehaviour 
{
	public RectTransform floorContext;
	public RectTransform wallContext;

	public TileBrush buttonPrefab;

	// Use this for initialization
	private void Start () 
	{
		Object[] tmp = Resources.LoadAll("Tiles/Floors/");		
		for (int i = 0; i < tmp.Length; ++i)
		{
			TileBrush b = Instantiate(buttonPrefab, floorContext.position, floorContext.rotation);
			b.transform.parent = floorContext;
			// Setting parent keeps the world transform, so the scale is reset to 1 under the
			// panel.
			b.transform.localScale = new Vector3(1f, 1f, 1f);
			// Every asset in these folders must be a Texture, because the cast throws otherwise.
			b.brush = (Texture)tmp[i];
			b.GetComponent<RawImage>().texture = (Texture)tmp[i];
			b.type = TileBrush.Type.floor;
			b.toolbox = this.GetComponent<ToolBox>();
		}

		tmp = Resources.LoadAll("Tiles/Walls/");
		for (int i = 0; i < tmp.Length; ++i)
		{
			TileBrush b = Instantiate(buttonPrefab, floorContext.position, floorContext.rotation);
			b.transform.parent = wallContext;
			b.transform.localScale = new Vector3(1f, 1f, 1f);
			b.brush = (Texture)tmp[i];
			b.GetComponent<RawImage>().texture = (Texture)tmp[i];
			b.type = TileBrush.Type.wall;
			b.toolbox = this.GetComponent<ToolBox>();
		}
	}

}

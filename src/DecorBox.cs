/*
 * Builds the decor palette when the scene starts. Every sprite under the Decor/Clutter and
 * Decor/Furniture resource folders gets a brush button in decorContext. Each button holds an
 * inactive copy of a prefab as its brush: clutterPrefab for clutter sprites and smallPrefab for
 * furniture sprites. That copy is scaled to the editor's tile size and gets the sprite, a fitted
 * collider and an EditorObject tag. The scroll content is then resized so its height matches the
 * number of buttons.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class DecorBox : MonoBehaviour
{
    public RectTransform decorContext;
    public ObjectBrush buttonPrefab;

    public GameObject clutterPrefab;
    public GameObject smallPrefab;

    /// <summary>
    /// Taken from the main camera in Start; Create reads its tileSize, so Create must run after
    /// this assignment.
    /// </summary>
    private LevelEditor lvl;

	// Use this for initialization
	void Start () {
        lvl = Camera.main.GetComponent<LevelEditor>();

        Sprite[] clutterSprites = Resources.LoadAll<Sprite>("Decor/Clutter/");
        for (int i = 0; i < clutterSprites.Length; i++)
        {
            Create(clutterSprites[i], clutterPrefab, "Clutter");
        }
        Sprite[] furnitureSprites = Resources.LoadAll<Sprite>("Decor/Furniture/");
        for (int i = 0; i < furnitureSprites.Length; i++)
        {
            Create(furnitureSprites[i], smallPrefab, "Furniture");
        }

        Vector2 size = decorContext.sizeDelta;
        // The content height grows linearly with the sprite count; for example, 3 clutter plus 2
        // furniture sprites give 7.6 * 5 = 38.
        size.y = 7.6f * (furnitureSprites.Length + clutterSprites.Length);
        decorContext.sizeDelta = size;
    }

    private void Create(Sprite sprite, GameObject prefab, string type)
    {
        ObjectBrush newBtn = Instantiate(buttonPrefab, decorContext.position, decorContext.rotation);
        // Setting parent keeps the world transform, so the local scale is reset to 1 afterwards to
        // fit the button into the panel's own scale.
        newBtn.transform.parent = decorContext;
        newBtn.transform.localScale = new Vector3(1, 1, 1);

        GameObject clutter = Instantiate(prefab);
        clutter.transform.parent = newBtn.transform;
        // The copy stays inactive under the button, so it works only as a template for the brush
        // and never appears in the level itself.
        clutter.SetActive(false);
        clutter.transform.localScale = new Vector3(lvl.tileSize.x, lvl.tileSize.y, 1);
        clutter.GetComponent<SpriteRenderer>().sprite = sprite;
        EditorObject editorClutter = clutter.AddComponent<EditorObject>();
        editorClutter.type = "Decor";
        editorClutter.subtype = type;
        editorClutter.id = 0;

        clutter.name = sprite.name;
        // A sprite named, for example, "Table_2" gives the object the name "Table" and id 2.
        // Without an underscore the id stays 0, and Convert.ToInt32 throws if the part after the
        // first underscore is not a number.
        string[] tmp = clutter.name.Split('_');
        if (tmp.Length > 1)
        {
            clutter.name = tmp[0];
            editorClutter.id = Convert.ToInt32(tmp[1]);
        }

        // The collider takes the sprite's bounds centred on the object. EditorIO.SetBounds and
        // LevelLoad.SetBounds repeat this step for Decor objects they load.
        Vector2 boundSize = clutter.GetComponent<SpriteRenderer>().sprite.bounds.size;
        BoxCollider2D col = clutter.GetComponent<BoxCollider2D>();
        col.size = boundSize;
        col.offset = new Vector2(0, 0);

        SFPolygon poly = clutter.GetComponentInChildren<SFPolygon>();

        if(poly != null)
        {
            // The shadow polygon traces the collider box corners in order: bottom-left, top-left,
            // top-right, bottom-right. For a size of (2,1) that gives (-1,-0.5), (-1,0.5),
            // (1,0.5), (1,-0.5).
            Vector2 minV = -(col.size * 0.5f);
            Vector2 maxV = (col.size * 0.5f);

            poly.verts = new Vector2[4] {   minV,
                                            new Vector2(minV.x, maxV.y),
                                            maxV,
                                            new Vector2(maxV.x, minV.y)};
        }

        newBtn.brush = clutter;
        newBtn.GetComponentInChildren<Image>().sprite = sprite;
        newBtn.transform.GetChild(0).GetComponent<RectTransform>().sizeDelta = new Vector2(24, 24);
        
        newBtn.type = type;
        // ToolBox is looked up on this object and ObjectTool among its children, so both must be
        // present in this panel's hierarchy.
        newBtn.toolbox = GetComponent<ToolBox>();
        newBtn.tool = GetComponentInChildren<ObjectTool>();
    }
	
	
}

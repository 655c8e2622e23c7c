// Stand-in for the two asset packages the scripts use, written for this project: the soft-shadow
// package (SFPolygon, SFRenderer) and the image effects of UnityStandardAssets (Antialiasing,
// NoiseAndGrain). They hold what the scripts set; no shadow or effect is drawn.
using UnityEngine;

public class SFPolygon : MonoBehaviour
{
    public Vector2[] verts = new Vector2[0];
}

public class SFRenderer : MonoBehaviour
{
    public Rect extents;
}

namespace UnityStandardAssets.ImageEffects
{
    public class Antialiasing : MonoBehaviour { }

    public class NoiseAndGrain : MonoBehaviour { }
}

using UnityEngine;

/// <summary>
/// Play mode of an editor level; LevelLoad sets maxIdx to the floor count.
/// </summary>
public class EditorPlayMode : GameMode {

	public int maxIdx;
}

using System.Collections.Generic;

/// <summary>
/// The editor's record of tile actions, kept across scene loads.
/// </summary>
public static class ActionQueue
{
	private static readonly List<TileAction> actions = new List<TileAction>();

	public static void OnAction(TileAction action)
	{
		actions.Add(action);
	}

	public static void Clear()
	{
		actions.Clear();
	}
}

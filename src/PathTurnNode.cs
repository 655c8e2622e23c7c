/*
 * A waypoint whose type becomes "Turn" on Start.
 */
using UnityEngine;

public class PathTurnNode : PathNode {

	public int turnCount = 3;
	public float lookTime = 1f;

	public override void Start () {
		type = "Turn";
	}
}

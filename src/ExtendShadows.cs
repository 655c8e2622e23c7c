using UnityEngine;

public class ExtendShadows : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// The rect is min/max, so it is 2 wide and 2.5 tall, reaching further downward.
		GetComponent<SFRenderer>().extents = Rect.MinMaxRect(-1,-1.5f,1,1);
	}
}

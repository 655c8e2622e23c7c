/*
 * Lets UI buttons step the editor's current floor forward or backward with wrap-around, and add a
 * floor.
 */
using UnityEngine;

public class FloorChanger : MonoBehaviour {

    public void Next()
    {
        LevelEditor lvl = Camera.main.GetComponent<LevelEditor>();

        // With 3 floors, Next from index 2 wraps to 0, and Prev from 0 wraps to 2.
        if(lvl.CurrFloor + 1 >= lvl.FloorCount )
        {
            // wrap to the first floor
            lvl.CurrFloor = 0;
        }
        else
        {
            lvl.CurrFloor++;
        }
    }

    public void Prev()
    {
        LevelEditor lvl = Camera.main.GetComponent<LevelEditor>();
        if (lvl.CurrFloor - 1 < 0 )
        {
            // wrap to the last floor
            lvl.CurrFloor = lvl.FloorCount - 1;
        }
        else
        {
            lvl.CurrFloor--;
        }
    }

    public void NewFloor()
    {
        LevelEditor lvl = Camera.main.GetComponent<LevelEditor>();
        lvl.CreateNewFloor();
    }
}

using UnityEngine;

/// <summary>
/// Toolbox brush that selects the room tool and hands it a floor or wall texture.
/// </summary>
public class TileBrush : EditorBrush
{
    public Texture brush;
    public Type type;

    public enum Type { floor, wall };

    /// <summary>
    /// Selects the room tool and sets this brush as its current floor or wall
    /// </summary>
    public override void Push()
    {
        RoomTool rt = (RoomTool)this.toolbox.tools[0]; // The room tool is the first tool in the toolbox

        if (toolbox != null)
            toolbox.Select(rt);

        // Assigning through the properties also switches the tool between floor and wall drawing.
        if (type == Type.floor)
        {
            rt.CurrentFloor = this;
        }
        else
        {
            rt.CurrentWall = this;
        }
    }
}

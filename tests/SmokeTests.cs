using UnityEngine;
using Xunit;

public class SmokeTests : HostTest
{
    [Fact]
    public void EditorOpensOnOneBlankFloor()
    {
        Load("Editor");
        LevelEditor lvl = Camera.main.GetComponent<LevelEditor>();
        Assert.Equal(1, lvl.FloorCount);
        Assert.Equal(0, lvl.CurrFloor);
    }
}

using UnityEngine;
using Xunit;

public class BoardTests : GameTest
{
    [Fact]
    public void GridAndPositionsConvertBothWays()
    {
        Vector3 corner = Data.MatrixToPosition(7, 7);
        Assert.Equal(3.009f, corner.x, 3);
        Assert.Equal(-1.946f, corner.y, 3);
        BPoint back = Data.PositionToMatrix(corner + new Vector3(0.3f, -0.3f, 0f));
        Assert.Equal((7, 7), (back.x, back.y));
        BPoint outside = Data.PositionToMatrix(Data.MatrixToPosition(0, 0) + new Vector3(-0.9f, 0.9f, 0f));
        Assert.Equal((-1, -1), (outside.x, outside.y));
    }

    [Fact]
    public void PlacingAPieceTakesItsCellsAndScoresThem()
    {
        SaveGame(Empty, 0, 0, 1, 4);
        Play();
        Drag(Layer.blocks[0], 7, 0);
        Assert.Equal("......../......../......../......../......../......../......../#.......", Board());
        Assert.Equal(1, PlayerPrefs.GetInt("Score_cur"));
        Assert.Equal(2, Layer.blocks.Count);
    }
}

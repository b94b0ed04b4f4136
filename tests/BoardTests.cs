/*
 * Checks Data's conversions between board cells and world positions: the corner cell's
 * coordinates, a point 0.3 inside it mapping back to (7, 7), and a point 0.9 up-left of cell (0,
 * 0) giving (-1, -1).
 */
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
}

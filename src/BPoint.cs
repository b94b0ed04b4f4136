/// <summary>
/// A grid position: x is the row and y the column, as in BlockLayer.cells[x, y].
/// </summary>
public class BPoint
{
    public int x;
    public int y;

    public BPoint(int x, int y)
    {
        this.x = x;
        this.y = y;
    }
}

/// <summary>
/// Keeps a byte of edge bit flags for each cell of a width-by-height grid, set, cleared and tested
/// through Vector2i positions.
/// </summary>
public class EdgeMap
{
    byte[,] map;

    public int Width { get; private set; }
    public int Height { get; private set; }

    public EdgeMap( int width, int height )
    {
        this.Width = width;
        this.Height = height;
        map = new byte[width, height];
    }

    public void ClearAll()
    {
        for (int x = 0; x < Width; x++)
        {
            for (int y = 0; y < Height; y++)
            {
                map[x, y] = 0;
            }
        }
    }

    public byte GetValue( Vector2i pos )
    {
        return map[pos.x, pos.y];
    }

    public void SetEdge(Vector2i pos, Edges edge)
    {
        map[pos.x, pos.y] |= (byte)edge; 
    }

    public void ClearEdge(Vector2i pos, Edges edge)
    {
        map[pos.x, pos.y] &= (byte)~edge;
    }

    public bool HasEdge(Vector2i pos, Edges edge)
    {
        // True only when every bit of edge is set, so a mask of two edges needs both.
        return ( map[pos.x, pos.y] & (byte)edge ) == (byte)edge;
    }

}

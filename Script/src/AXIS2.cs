/// <summary>
/// Column and row of a battle cell.
/// </summary>
public struct AXIS2
{
    public int X;
    public int Y;
}

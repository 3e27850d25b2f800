namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>The style of a result grid cell handed to a GridCellPainter.</summary>
    public class GridCellStyle
    {
    }
}

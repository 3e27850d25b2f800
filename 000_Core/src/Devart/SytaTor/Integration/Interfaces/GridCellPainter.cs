namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>Base of the painters that a result grid asks to draw over its cells (FocusBorderPainter).</summary>
    public abstract class GridCellPainter
    {
    }
}

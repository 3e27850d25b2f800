namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
    /// <summary>
    /// The code completion engine's IGridCell, as its callers use it.
    /// </summary>
    public interface IGridCell
    {
    }
}

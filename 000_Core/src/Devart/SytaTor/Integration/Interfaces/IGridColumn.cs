namespace Devart.SytaTor.Integration.Interfaces
{
    /// <summary>
    /// The code completion engine's IGridColumn, as its callers use it.
    /// </summary>
    public interface IGridColumn
    {
    }
}

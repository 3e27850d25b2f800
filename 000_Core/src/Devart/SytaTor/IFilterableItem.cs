namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's IFilterableItem, as its callers use it.
    /// </summary>
    public interface IFilterableItem
    {
    }
}

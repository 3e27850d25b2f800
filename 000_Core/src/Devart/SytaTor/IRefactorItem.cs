namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's IRefactorItem, as its callers use it.
    /// </summary>
    public interface IRefactorItem
    {
    }
}

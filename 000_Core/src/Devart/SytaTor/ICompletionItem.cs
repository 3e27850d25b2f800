namespace Devart.SytaTor
{
    /// <summary>
    /// The code completion engine's ICompletionItem, as its callers use it.
    /// </summary>
    public interface ICompletionItem
    {
    }
}

namespace Devart.Windows.Forms.Drawing
{
    /// <summary>
    /// The code completion engine's IColoredCompletionItem, as its callers use it.
    /// </summary>
    public interface IColoredCompletionItem
    {
    }
}

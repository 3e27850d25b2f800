namespace Devart.SytaTor.ZalbeLia.Integration.PlugIns
{
    /// <summary>
    /// The code completion engine's ISelectionManager, as its callers use it.
    /// </summary>
    public interface ISelectionManager
    {
    }
}

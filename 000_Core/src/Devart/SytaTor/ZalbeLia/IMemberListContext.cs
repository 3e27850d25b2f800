namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IMemberListContext, as its callers use it.
    /// </summary>
    public interface IMemberListContext
    {
    }
}

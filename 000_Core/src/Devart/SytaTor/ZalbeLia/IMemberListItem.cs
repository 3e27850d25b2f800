namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IMemberListItem, as its callers use it.
    /// </summary>
    public interface IMemberListItem
    {
    }
}

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's INavigableContent, as its callers use it.
    /// </summary>
    public interface INavigableContent
    {
    }
}

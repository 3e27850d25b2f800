namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's IKeywordList, as its callers use it.
    /// </summary>
    public interface IKeywordList
    {
    }
}

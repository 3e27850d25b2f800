namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ITokenStreamEx, as its callers use it.
    /// </summary>
    public interface ITokenStreamEx
    {
    }
}

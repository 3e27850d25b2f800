namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's ISyntaxActionTargetEx, as its callers use it.
    /// </summary>
    public interface ISyntaxActionTargetEx
    {
    }
}

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The code completion engine's INodeOpenable, as its callers use it.
    /// </summary>
    public interface INodeOpenable
    {
    }
}

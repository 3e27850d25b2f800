namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's ICallStackManager, as its callers use it.
    /// </summary>
    public interface ICallStackManager
    {
    }
}

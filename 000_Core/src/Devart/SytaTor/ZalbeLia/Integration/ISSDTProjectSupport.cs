namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's ISSDTProjectSupport, as its callers use it.
    /// </summary>
    public interface ISSDTProjectSupport
    {
    }
}

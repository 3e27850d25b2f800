namespace Devart.SytaTor.Trial
{
    /// <summary>
    /// The code completion engine's IInitializeContainer, as its callers use it.
    /// </summary>
    public interface IInitializeContainer
    {
    }
}

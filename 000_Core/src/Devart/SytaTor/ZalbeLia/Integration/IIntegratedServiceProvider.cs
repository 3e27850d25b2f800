namespace Devart.SytaTor.ZalbeLia.Integration
{
    /// <summary>
    /// The code completion engine's IIntegratedServiceProvider, as its callers use it.
    /// </summary>
    public interface IIntegratedServiceProvider
    {
        T GetService<T>();
    }
}

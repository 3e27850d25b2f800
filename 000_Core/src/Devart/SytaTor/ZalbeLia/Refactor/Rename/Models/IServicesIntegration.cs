namespace Devart.SytaTor.ZalbeLia.Refactor.Rename.Models
{
    /// <summary>
    /// The code completion engine's IServicesIntegration, as its callers use it.
    /// </summary>
    public interface IServicesIntegration
    {
    }
}

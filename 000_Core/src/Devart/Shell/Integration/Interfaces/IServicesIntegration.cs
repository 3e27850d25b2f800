namespace Devart.Shell.Integration.Interfaces
{
    /// <summary>
    /// What a module's RegisterServices is handed: names the implementation of each service the
    /// module gives.
    /// </summary>
    public interface IServicesIntegration
    {
        /// <summary>The module gives TService, made as a TImplementation on the first request.</summary>
        void RegisterService<TService, TImplementation>() where TImplementation : TService;
    }
}

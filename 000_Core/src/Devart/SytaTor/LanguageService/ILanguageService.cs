namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The SQL language service as the code completion calls it: it hands out the parts of a
    /// server's language (its parser over a token stream, its name generator) for the server named.
    /// </summary>
    [System.Runtime.InteropServices.Guid("6d2f3a1e-5b8c-4e27-9f41-0c7a2b9e8d53")]
    public interface ILanguageService
    {
        T Resolve<T>(IServerInformation serverInformation, params object[] args);
    }
}

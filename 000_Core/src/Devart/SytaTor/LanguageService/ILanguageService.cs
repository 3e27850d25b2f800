namespace Devart.SytaTor.LanguageService
{
    /// <summary>
    /// The SQL language service as the code completion calls it: it hands out the parts of a
    /// server's language (its parser over a token stream, its name generator) for the server named.
    /// </summary>
    public interface ILanguageService
    {
        T Resolve<T>(IServerInformation serverInformation, params object[] args);
    }
}

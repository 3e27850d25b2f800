using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>Makes the token stream of a script's tokens for a server's dialect.</summary>
    public interface ITokenStreamProvider
    {
        /// <summary>skipHidden leaves out whitespace and comments.</summary>
        ITokenStreamEx CreateTokenStream(ISqlTokenSource tokenSource, IServerInformation serverInformation, bool skipHidden = true);
    }
}

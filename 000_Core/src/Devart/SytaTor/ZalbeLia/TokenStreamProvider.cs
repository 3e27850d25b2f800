using Devart.SytaTor.LanguageService;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>Makes the token streams that the completion's context detection reads (the container's ITokenStreamProvider).</summary>
  public class TokenStreamProvider : ITokenStreamProvider
  {
    public ITokenStreamEx CreateTokenStream(ISqlTokenSource tokenSource, IServerInformation serverInformation, bool skipHidden = true)
    {
      return new TokenStream(tokenSource, skipHidden);
    }
  }
}

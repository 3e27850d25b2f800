using Devart.SytaTor;

namespace U3FA
{
  /// <summary>
  /// Base of the occurrence finders: it keeps the editor window host that they search (RebH), given with the
  /// window's language service.
  /// </summary>
  internal abstract class OccurrencesFinderBase
  {
    private readonly IZalbeLiaWindowHost host;

    protected OccurrencesFinderBase(IZalbeLiaWindowHost host, IDbLanguageService languageService)
    {
      this.host = host;
    }

    /// <summary>The window host whose text and code tree are searched.</summary>
    protected IZalbeLiaWindowHost RebH()
    {
      return host;
    }
  }
}

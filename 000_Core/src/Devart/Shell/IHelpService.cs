using System.Collections;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>Shows the program's help: topics by F1 keyword, keyword or address, and help contexts.</summary>
  [Guid("1FDCD53E-0DC3-4E99-A40E-5683C09BF110")]
  public interface IHelpService : IService
  {
    /// <summary>Adds keywords and the topics they lead to.</summary>
    void AddKeywordMap(Hashtable keywordTable);

    /// <summary>Adds keywords and the web pages they lead to.</summary>
    void AddWebKeywordMap(System.Collections.Generic.Dictionary<string, string> keywordTable);

    void ShowHelpFromF1Keyword(string keyword);

    void ShowHelpFromKeyword(string keyword);

    void ShowHelpFromUrl(string url);

    IHelpContext CreateEmptyHelpContext();
  }
}

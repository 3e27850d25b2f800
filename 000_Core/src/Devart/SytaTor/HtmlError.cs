using System.Net;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor
{
  /// <summary>
  /// An error of a SQL document in the error list, whose description column draws HTML: the description
  /// is given there with its markup characters escaped, so that a statement's '&lt;' or '&amp;' shows as written.
  /// </summary>
  public class HtmlError : Error, IHtmlError
  {
    public HtmlError(IErrorProvider errorProvider, ErrorCategory category, string description, string moniker, TextSpan span)
      : base(errorProvider, category, description, moniker, span)
    {
    }

    public string HtmlDescription
    {
      get { return WebUtility.HtmlEncode(Description); }
    }
  }
}

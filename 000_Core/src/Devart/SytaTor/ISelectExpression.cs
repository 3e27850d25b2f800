using System.Collections.Generic;

namespace Devart.SytaTor
{
  /// <summary>
  /// A select statement as the language service parses it (IDbLanguageService.GetExpression): its select list and its from list.
  /// </summary>
  public interface ISelectExpression
  {
    IEnumerable<SelectedItemInfo> GetSelectList();

    IEnumerable<SelectedItemInfo> GetFromList();
  }
}

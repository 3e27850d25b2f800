using System;

namespace VelneNo.Syntax
{
  /// <summary>
  /// Arguments of a list's opening (SuggestionForm.Opening, ItemCollection.RaiseItemSelected):
  /// a is the list about to be shown; b says whether it opens, true when the list has items,
  /// and a subscriber clears it to keep the list closed.
  /// </summary>
  internal class b5 : EventArgs
  {
    public IItemCollection a;

    public bool b;

    public b5(IItemCollection source)
    {
      a = source;
      b = source != null && source.Count > 0;
    }
  }
}

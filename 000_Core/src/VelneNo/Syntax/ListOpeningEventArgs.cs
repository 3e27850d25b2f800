using System;

namespace VelneNo.Syntax
{
  /// <summary>
  /// Arguments of a list's opening (SuggestionForm.Opening, ItemCollection.RaiseItemSelected):
  /// a is the list about to be shown; b says whether it opens, true when the list has items,
  /// and a subscriber clears it to keep the list closed.
  /// </summary>
  internal class ListOpeningEventArgs : EventArgs
  {
    public IItemCollection a;

    public bool b;

    public ListOpeningEventArgs(IItemCollection source)
    {
      a = source;
      b = source != null && source.Count > 0;
    }
  }
}

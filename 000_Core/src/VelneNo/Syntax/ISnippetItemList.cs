using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// The item list of a snippet folder (ItemList implements it): items are created, found by hint and read through it.
  /// </summary>
  internal interface ISnippetItemList : INodeList
  {
    ISnippetItem AddItem();

    ISnippetItem InsertItem(int index);

    ISnippetItem FindItem(string value, bool caseSensitive);

    ISnippetItem ItemAt(int index);
  }
}

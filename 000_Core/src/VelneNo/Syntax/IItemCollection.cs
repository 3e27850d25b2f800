using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Syntax
{
  /// <summary>
  /// A list of items shown by the editor's list controls (completion lists, snippet and member
  /// lists). ItemCollection (over ArrayList) and the lists derived from it implement it: item
  /// names and texts, sub items (columns), the selected item, images and state.
  /// </summary>
  public interface IItemCollection : IList, ICollection, IEnumerable
  {
    void Sort(IComparer comparer);

    string GetItemName(int index);

    string GetItemText(int index);

    string[] GetItemNames();

    int GetSubItemCount();

    string GetSubItemText(int index, int subIndex);

    bool HasSubItem(int index);

    IItemCollection GetSubList();

    ImageList Images();

    bool IsEnabled();

    bool IsEditable();

    int SelectedIndex();

    void SetSelectedIndex(int index);

    /// <summary>The list's description (the completion list's detail popup caption).</summary>
    string Description { get; }

    /// <summary>The description's second part: the way back to the parent list.</summary>
    string DescriptionFormat { get; }

    /// <summary>True when items carry hints (shown beside the selected item).</summary>
    bool HasHints { get; }

    /// <summary>The hints by item (data) index.</summary>
    IList<string> Hints { get; }

    /// <summary>The font style of the list's hint text.</summary>
    FontStyle TextStyle { get; set; }

    /// <summary>The list this one was opened from (null for a top list).</summary>
    IItemCollection Parent { get; }
  }
}

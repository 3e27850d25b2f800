using System.Collections;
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
  }
}

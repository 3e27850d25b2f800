using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// Fills a code editor's navigation bar, registered in the service container by the language
  /// that knows the document's structure. The bar has two lists: 0 the objects, 1 the members of
  /// the selected object.
  /// </summary>
  public interface ICodeNavigationBarProvider
  {
    /// <summary>Raised when the entries changed and the bar must synchronize again.</summary>
    event EventHandler SynchRequired;

    /// <summary>The images of the entries, shown in both lists.</summary>
    ImageList ImageList { get; }

    /// <summary>Binds the provider to the editor whose text it reads and moves in.</summary>
    void Initialize(ITextEditor editor);

    /// <summary>Works out the entries and the selected ones for the caret at the position (column, line).</summary>
    void Synchronize(Point position);

    IList<ICodeNavigationBarItem> GetItems(int list);

    /// <summary>The index of the selected entry of the list, -1 for none.</summary>
    int GetSelectedIndex(int list);

    /// <summary>The text the list shows for the entry.</summary>
    string FormatItemText(int list, ICodeNavigationBarItem item);

    /// <summary>Moves the editor's caret to the entry.</summary>
    void Navigate(ICodeNavigationBarItem item);
  }
}

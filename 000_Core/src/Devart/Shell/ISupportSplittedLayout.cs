using System;
using System.Collections.Generic;

namespace Devart.Shell
{
  /// <summary>
  /// A document whose window can show two of its views at once, one above the other (the main
  /// view and one more): which view is the main one, which views are shown, how much of the
  /// height the main view takes, and what the window may let the user change.
  /// </summary>
  public interface ISupportSplittedLayout
  {
    /// <summary>The view shown in the main part of the split window.</summary>
    IDocumentView MainView { get; set; }

    /// <summary>True while the window shows the views split, false while it shows one view.</summary>
    bool IsLayoutActive { get; set; }

    /// <summary>True when the main view takes the whole window (the other views are hidden).</summary>
    bool IsMainViewProminent { get; set; }

    /// <summary>The share of the window's height, in percent, that the main view takes.</summary>
    int MainViewSpace { get; set; }

    /// <summary>The views shown now; the window edits this list when the user switches views.</summary>
    IList<IDocumentView> VisibleViews { get; }

    bool IsMainViewButtonIsolated { get; }

    bool IsMainViewButtonVisible { get; }

    Alignment ViewButtonsPosition { get; }

    bool CanSwapViews { get; }

    bool CanHideAdditionalViews { get; }

    bool CanChangeViewVisibility { get; }

    /// <summary>The document's own commands for the window's tool bar under the given command, or null.</summary>
    ICollection<CommandInfo> GetCommands(ICommand parentCommand);

    /// <summary>As GetCommands, for the document shown in a dialog window.</summary>
    ICollection<CommandInfo> GetCommandsForDialogWindow(ICommand parentCommand);

    /// <summary>Raised when the document has created its views.</summary>
    event EventHandler ViewsCreated;

    /// <summary>Raised when the document changed the view shown.</summary>
    event EventHandler<EventArgs<IDocumentView>> ViewChanged;
  }
}

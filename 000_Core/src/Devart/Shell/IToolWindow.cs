using System;
using System.Windows.Forms;

namespace Devart.Shell
{
  /// <summary>
  /// A dockable tool window (output, error list, property browser...) that hosts one control.
  /// </summary>
  public interface IToolWindow : IWindow
  {
    Guid Id { get; }

    /// <summary>The caption with its suffix (for example the name of the object shown).</summary>
    string FullCaption { get; set; }

    Control HostedControl { get; }

    /// <summary>Whether the hosted control was created already.</summary>
    bool IsControlCreated { get; }

    bool AutoHides { get; set; }

    bool IsFloating { get; set; }

    bool Tabbed { get; set; }

    WindowVisibility Visibility { get; set; }

    /// <summary>The object that the hosted control selected, shown in the property browser.</summary>
    object SelectedObject { get; set; }
  }
}

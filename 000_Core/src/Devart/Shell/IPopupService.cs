using System;
using System.Collections;
using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// Shows context menus. A popup provider registered for a type of object supplies the commands
  /// of the menu for a selection of such objects, and handles the ones it adds.
  /// </summary>
  [Guid("7F911020-5D28-475E-A7FE-5B65CD609E53")]
  public interface IPopupService
  {
    /// <summary>
    /// True while a popup menu is open.
    /// </summary>
    bool PopupMenuVisible { get; }

    void RegisterPopupProvider(Type objectType, IPopupProvider provider);

    /// <summary>
    /// The provider registered for the type or its nearest base type, or null.
    /// </summary>
    IPopupProvider GetPopupProvider(Type objectType);

    /// <summary>
    /// Shows the menu of the providers of the objects at the screen position.
    /// </summary>
    void ShowPopup(Point position, ICollection objects, ICommandTarget primaryCommandTarget);

    /// <summary>
    /// Shows the named popup menu bar at the screen position.
    /// </summary>
    void ShowPopup(string popupMenuBarName, Point position, ICommandTarget primaryCommandTarget);

    CommandStatus UpdateCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget);

    CommandStatus InvokeCommand(ICommand command, ICollection objects, ICommandTarget primaryCommandTarget);
  }
}

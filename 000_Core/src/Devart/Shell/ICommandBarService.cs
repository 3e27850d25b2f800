using System;
using System.Collections;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The shell's command bars: menus, toolbars and popup menus, reached by position or by name.
  /// Modules describe their bars and the controls on them by name; the service creates them when
  /// it is loaded and keeps their controls in step with the commands.
  /// </summary>
  [Guid("64D54674-339C-4CEE-9154-EED40C69434C")]
  public interface ICommandBarService : ICollection, IPopupService
  {
    ICommandBar this[int index] { get; }

    ICommandBar this[string name] { get; }

    /// <summary>
    /// Describes a bar. A bar with a parent is a submenu of it; a bar with a command is opened by
    /// that command's control. A bar described without a command and id is opened by no command.
    /// </summary>
    void AddCommandBar(CommandBarType type, string name, string displayName, string parentName, int position, bool defaultVisible, string commandName = null, string commandGroup = null, Guid id = default(Guid));

    /// <summary>
    /// Puts the control of the command on the named bar at the position.
    /// </summary>
    void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, CommandBarItemFlags flags = CommandBarItemFlags.None);

    /// <summary>
    /// Puts the control of the command on the named bar; the control opens the attached bar.
    /// </summary>
    void AddBarControl(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, string attachedCommandBar);

    void AddBarComboBox(CommandBarControlType type, string commandName, string commandGroup, string commandBarName, int position, int width, bool showCaption);

    void Unload();

    /// <summary>
    /// Updates the state of every control from its command.
    /// </summary>
    void UpdateControls();
  }
}

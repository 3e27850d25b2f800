using Devart.Shell;

namespace rc
{
  /// <summary>
  /// A command bar that holds controls: hosts add and remove controls through it by command,
  /// type and position. Implemented by PopupCommandBarBase.
  /// </summary>
  internal interface nH
  {
    string Name { get; }

    string DisplayName { get; }

    CommandBarType Type { get; }

    bool Visible { get; set; }

    CommandBarControlCollection Controls { get; }

    /// <summary>
    /// Creates a control for the command at the position and adds it to the bar.
    /// </summary>
    a8 Pzb(ICommand command, CommandBarControlType type, int position);

    /// <summary>
    /// Removes a control that belongs to this bar.
    /// </summary>
    void Yzv(a8 control);
  }
}

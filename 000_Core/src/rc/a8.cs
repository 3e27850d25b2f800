using Devart.Shell;

namespace rc
{
  /// <summary>
  /// A control on a command bar as seen by the bar and its handlers: the command it runs and
  /// how it shows. Implemented by CommandBarControl.
  /// </summary>
  internal interface a8
  {
    ICommand Command { get; }

    CommandBarControlType Type { get; }

    int Position { get; }

    string Caption { get; set; }

    string ToolTip { get; set; }

    bool Enabled { get; set; }

    bool Visible { get; set; }

    bool CanUpdate { get; }
  }
}

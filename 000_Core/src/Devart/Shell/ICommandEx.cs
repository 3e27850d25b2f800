namespace Devart.Shell
{
  /// <summary>
  /// A command that keeps the list of the command bar controls presenting it; the command bar
  /// service adds and removes them as it creates and drops the controls.
  /// </summary>
  public interface ICommandEx : ICommand
  {
    /// <summary>The text the command was registered with; restored when a query starts over.</summary>
    string DefaultText { get; }

    /// <summary>The tool tip the command was registered with.</summary>
    string DefaultToolTip { get; }

    void AddControl(ICommandBarControl control);

    void RemoveControl(ICommandBarControl control);
  }
}

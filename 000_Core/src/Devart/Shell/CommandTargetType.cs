namespace Devart.Shell
{
  /// <summary>
  /// The role of a command target in the chain that a command is routed through.
  /// </summary>
  public enum CommandTargetType
  {
    None,
    /// <summary>A filter, asked before every other target.</summary>
    Filter,
    /// <summary>The active window or view.</summary>
    Current,
    /// <summary>The active document.</summary>
    Document,
    /// <summary>A module that handles the command's group.</summary>
    Group,
    /// <summary>The default handler, asked when no other target handled the command.</summary>
    Default,
    /// <summary>The default handler asked to update the command's state.</summary>
    UpdateDefault,
    Standard,
    Application,
    ActiveWindow = Current,
    ActiveDocument = Document,
    Module = Group,
    FilteringTarget = Filter
  }
}

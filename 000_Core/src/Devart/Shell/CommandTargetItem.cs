using System.Diagnostics;

namespace Devart.Shell
{
  /// <summary>
  /// A command target with the role it plays in a command's target chain; both are fixed at
  /// construction.
  /// </summary>
  [DebuggerDisplay("{Type}: {Instance}")]
  public class CommandTargetItem : ICommandTargetItem
  {
    private readonly ICommandTarget instance;
    private readonly CommandTargetType type;

    public CommandTargetItem(ICommandTarget instance, CommandTargetType type)
    {
      this.instance = instance;
      this.type = type;
    }

    public ICommandTarget Instance
    {
      get { return instance; }
    }

    public CommandTargetType Type
    {
      get { return type; }
    }
  }
}

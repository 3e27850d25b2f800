namespace Devart.Shell
{
  /// <summary>
  /// One link of the chain of command targets that a command is routed through, with the role
  /// the target plays there.
  /// </summary>
  public interface ICommandTargetItem
  {
    ICommandTarget Instance { get; }

    CommandTargetType Type { get; }
  }
}

namespace Devart.Shell
{
  /// <summary>
  /// Keeps command filters: targets that are asked about every command before any other target;
  /// the filter added last is asked first.
  /// </summary>
  public interface IFilterCommands
  {
    void AddCommandsFilter(ICommandTarget target);

    void RemoveCommandsFilter(ICommandTarget target);
  }
}

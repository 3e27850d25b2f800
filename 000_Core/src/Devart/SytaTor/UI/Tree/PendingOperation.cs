namespace Devart.SytaTor.UI.Tree
{
  /// <summary>
  /// A hierarchy's change that the hierarchy control replays once it is not locked: its name and its event arguments.
  /// </summary>
  public class PendingOperation
  {
    private readonly object args;

    public PendingOperation(string name, object args)
    {
      Name = name;
      this.args = args;
    }

    public string Name { get; }

    public object GetArgs()
    {
      return args;
    }
  }
}

using Devart.Shell;

namespace Devart.SytaTor.QueryBuilder
{
  /// <summary>A diagram's table that the statement holds no item for (by its alias); 004's transmitters throw it.</summary>
  public class TableNotFoundException : MessageException
  {
    public TableNotFoundException(string name)
      : base(string.Format("'{0}' is not in the query.", name))
    {
      Name = name;
    }

    public string Name { get; private set; }
  }
}

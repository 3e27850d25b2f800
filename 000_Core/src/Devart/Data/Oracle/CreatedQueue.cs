namespace Devart.Data.Oracle
{
  /// <summary>
  /// A queue that OracleQueue has created, which no file holds: written from OracleQueue, which returns it
  /// holding only the queue's name and the connection it was created on.
  /// </summary>
  internal sealed class CreatedQueue
  {
    private readonly string name;
    private readonly OracleConnection connection;

    public CreatedQueue(string name, OracleConnection connection)
    {
      this.name = name;
      this.connection = connection;
    }

    public string Name { get { return name; } }

    public OracleConnection Connection { get { return connection; } }
  }
}

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A queue's subscriber (an agent: its name and address), which no file holds: written from
  /// OracleQueue, which sends both to sys.dbms_aqadm's add_subscriber, alter_subscriber and
  /// remove_subscriber and reads them back from queue_subscribers.
  /// </summary>
  internal sealed class Subscriber
  {
    private readonly string name;
    private readonly string address;

    public Subscriber(string name, string address)
    {
      this.name = name;
      this.address = address;
    }

    public string Name { get { return name; } }

    public string Address { get { return address; } }
  }
}

using System.Collections.Generic;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// A queue's subscribers in the server's order (OracleQueue.GetSubscribers), which no file holds.
  /// </summary>
  internal sealed class SubscriberList : List<Subscriber>
  {
    public void Add(string name, string address)
    {
      Add(new Subscriber(name, address));
    }
  }
}

using System.Collections.Generic;

namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// Requests that one UPDATE sends one after another (088 RestCommandFactory.Update: the changed fields, then the
  /// state). UpdateCommand2 sends Head first, writes its answer into the parameters of KeyNames, then each of
  /// Items.
  /// </summary>
  internal class CombinedRequestResult : DataObjectBase
  {
    private readonly DataObjectBase head;
    private readonly List<DataObjectBase> items = new List<DataObjectBase>();

    public CombinedRequestResult(DataObjectBase head, params DataObjectBase[] items)
    {
      this.head = head;
      this.items.AddRange(items);
    }

    public DataObjectBase Head { get { return head; } }

    public string[] KeyNames { get; set; }

    public IList<DataObjectBase> Items { get { return items; } }
  }
}

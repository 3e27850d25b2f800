/*
 * Two paged readers with no reading logic of their own; ComposeKey joins two ids with a dollar
 * sign, so 12 and 7 give "12$7".
 */
namespace Devart.Data.Marketo
{
  internal class SimpleResultReader : MarketoPagedReader
  {
    public SimpleResultReader(IMarketoClient client, PagedGetRequest request, IParameterCollection parameters, ColumnInfoCollection columns)
      : base(client, request, parameters, columns)
    {
    }
  }

  internal class CompositeKeyReader : MarketoPagedReader
  {
    public CompositeKeyReader(IMarketoClient client, PagedGetRequest request, IParameterCollection parameters, ColumnInfoCollection columns)
      : base(client, request, parameters, columns)
    {
    }

    internal static string ComposeKey(int linkedId, int id)
    {
      return linkedId.ToString() + "$" + id.ToString();
    }
  }
}

namespace Devart.Data.Marketo
{
  /// <summary>
  /// Base of the service's requests (reads, request bodies, deletes): the table that a request is
  /// for and the URI builder that renders its path and query string with a command's parameter
  /// values. A request starts with an empty builder and appends to it, or sets a builder of its
  /// own. The connection sends GetUriBuilder's rendering with GetHttpMethod. A request is a value
  /// formatter, as QueryRewriter holds a read request beside a ParameterRowSet.
  /// </summary>
  internal abstract class ColumnPairWrapper : ValueFormatterBase
  {
    /// <summary>The content type of a JSON request body.</summary>
    internal const string JsonContentType = "application/json";

    private readonly MarketoObject marketoObject;
    private MarketoUriBuilder uriBuilder = new MarketoUriBuilder();

    protected ColumnPairWrapper(MarketoObject marketoObject)
    {
      this.marketoObject = marketoObject;
    }

    public MarketoObject GetObject()
    {
      return marketoObject;
    }

    public MarketoUriBuilder GetUriBuilder()
    {
      return uriBuilder;
    }

    protected void SetUriBuilder(MarketoUriBuilder builder)
    {
      uriBuilder = builder;
    }

    public abstract string GetHttpMethod();
  }
}

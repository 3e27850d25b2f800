/*
 * Builds a GET request for one object of the given type. The request path is the object's source
 * name followed by the value the statement supplies for the object's key field, with a JSON suffix
 * at the end.
 */
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Marketo
{
#region SelectRequest
  internal class SelectRequest : ColumnPairWrapper
  {
    public SelectRequest(MarketoObject marketoObject, SqlSelect stmt, IParameterCollection parameters) : base(marketoObject)
    {
      ColumnValueCollector collector = new ColumnValueCollector(marketoObject, stmt);
      MarketoFieldMetadata keyField = marketoObject.FindKeyField();
      GetUriBuilder().AppendPathSeparator();
      GetUriBuilder().AppendText(marketoObject.SourceName);
      GetUriBuilder().AppendPathSeparator();
      // The key value is located in the statement by the key field's name, ignoring case, and may
      // be resolved through the supplied parameters.
      GetUriBuilder().AppendNode(collector.FindNodeIgnoreCase((ColumnMetadata)keyField), (ColumnDefinition)keyField, parameters);
      GetUriBuilder().AppendJsonSuffix();
    }

    public override string GetHttpMethod() => "GET";
  }
#endregion

}

/*
 * Builds a form-encoded request that updates one content field, either HTML or Text, of a Marketo
 * object. The constructor finds the update column matching the chosen type, writes the type and
 * content fields into a JsonValueConverter, and records the parameter bound to that column.
 * GetRequestStream then renders those fields with the current parameter values into a UTF-8 body,
 * one row per request.
 */
using System;
using System.IO;
using System.Data;
using System.Text;

namespace Devart.Data.Marketo
{
  internal class ContentUpdateCommand : MarketoCommandBase
  {
    private QueryStringBuilder eqs;
    /// <summary>
    /// The parameter bound to the HTML or Text column, which HasParameterValue looks up by name.
    /// </summary>
    private Devart.Data.Expressions.SqlParameter b;
    public override string GetMethodName()
    {
      return "application/x-www-form-urlencoded; charset=utf-8";
    }
    /// <summary>
    /// A content update is sent one row a request through GetRequestStream; it has no batch body.
    /// </summary>
    public override Stream GetBatchStream(Devart.Data.IReadOnlyParameterCollection parameters, out int length)
    {
      throw new NotSupportedException();
    }
    public override MarketoBatchMode ResultMode
    {
      get
      {
        return MarketoBatchMode.UpperMarketoId;
      }
    }
    public bool HasParameterValue(Devart.Data.IParameterCollection parameters)
    {
      object v = parameters[this.b.Name].Value;
      // Both null and DBNull.Value count as having no value.
      return (v != null) && (v != DBNull.Value);
    }
    public override Stream GetRequestStream(Devart.Data.IParameterCollection parameters)
    {
      string v = eqs.Render(parameters) as string;
      // Removes any leading '?' from the rendered string so the body holds only the field pairs.
      return new MemoryStream(RequestBody.Utf8.GetBytes(v.TrimStart(new char[] { '?' })));
    }
    public ContentUpdateCommand(MarketoObject marketoObject, Devart.Data.Expressions.SqlUpdate update, Devart.Data.IParameterCollection parameters, bool isHtml)
      : base(marketoObject, update, parameters, MarketoUpdateMode.PopObjUri)
    {
      string type = isHtml ? "HTML" : "Text";
      // The column name is taken from isHtml, for example "HTML" when isHtml is true.
      int ix = update.Columns.FindIndex(delegate(Devart.Data.Expressions.SqlColumn col) { return col.Name == type; });
      if (ix < 0)
        throw new Exception("Content field not set");

      JsonValueConverter h = new JsonValueConverter(marketoObject, Mode);
      eqs = h;

      h.AppendNamedValue("type", isHtml ? "HTML" : "Text");
      h.AppendNamedValue("content", string.Empty);
      // The value at the same index as the found column is cast to a parameter, so a literal value
      // there throws InvalidCastException.
      this.b = (Devart.Data.Expressions.SqlParameter)update.Values[ix];
      h.AddPlaceholder(parameters.IndexOf(this.b.Name), null, null);
    }
  }
}

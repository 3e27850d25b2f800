// The SOQL text of one select, built by ContentDocumentLinkQueries' SqlTextWriter and rendered with the command's parameters (written from its callers: the select command, PagedQueryReader and the select's readers).
namespace Devart.Data.Salesforce
{
  using System.Data;

  internal class QueryBuilder : ParameterCollection2
  {
    private string[] items;
    private bool isRelation;

    public QueryBuilder()
    {
      SetStringFormat("'{0}'");
    }

    // The owner alias of each selected column, in select-list order; the readers take them as the columns' table names.
    public void SetItems(string[] value) => items = value;
    public string[] GetItems() => items;

    // A relation query selects the Id column only.
    public void SetIsRelation(bool value) => isRelation = value;
    public bool GetIsRelation() => isRelation;

    public void AppendParameter(object value, DbType dataType, ColumnMetadata meta) => AppendText(FormatValue(value, dataType, meta));

    public object GetQueryText(IParameterCollection parameters) => GetValue(parameters);

    protected override string FormatValue(object value, DbType dataType, ColumnMetadata meta)
    {
      if (value is string text)
        value = text.Replace("\\", "\\\\").Replace("'", "\\'");
      return base.FormatValue(value, dataType, meta);
    }
  }
}

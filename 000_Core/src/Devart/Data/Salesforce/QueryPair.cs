// A master query and the dependant query that its rows fill in (ContentDocumentLink is queried by its document's Id); written from ContentDocumentLinkQueries' call. The pair renders as the dependant's text.
namespace Devart.Data.Salesforce
{
  internal sealed class QueryPair : QueryBuilder
  {
    private string[] masterCommandFields;
    private string[] dependantCommandFields;

    public QueryPair(QueryBuilder master, QueryBuilder dependant)
    {
      Master = master;
      Dependant = dependant;
      SetItems(dependant.GetItems());
    }

    public QueryBuilder Master { get; }
    public QueryBuilder Dependant { get; }

    public void SetMasterCommandFields(string[] value) => masterCommandFields = value;
    public string[] GetMasterCommandFields() => masterCommandFields;
    public void SetDependantCommandFields(string[] value) => dependantCommandFields = value;
    public string[] GetDependantCommandFields() => dependantCommandFields;

    public override object GetValue(IParameterCollection parameters) => Dependant.GetValue(parameters);
  }
}

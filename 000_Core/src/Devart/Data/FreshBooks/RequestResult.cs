namespace Devart.Data.FreshBooks
{
  /// <summary>
  /// One FreshBooks write request as 088's RestCommandFactory builds it: the resource path with its parameter
  /// placeholders, the JSON body, the name of the entity the service wraps the written record in, and whether
  /// the request writes a record back (a PUT whose answer carries the record's id) rather than creating
  /// (POST) or deleting (DELETE) one.
  /// </summary>
  internal class RequestResult : DataObjectBase
  {
    private readonly DateUtcAdapter url;
    private readonly ItemSchemaPair body;
    private readonly string entityName;
    private readonly bool returnsEntity;

    public RequestResult(DateUtcAdapter url, ItemSchemaPair body, string entityName = "", bool returnsEntity = false)
    {
      this.url = url;
      this.body = body;
      this.entityName = entityName;
      this.returnsEntity = returnsEntity;
    }

    public DateUtcAdapter Url { get { return url; } }

    public ItemSchemaPair Body { get { return body; } }

    public string EntityName { get { return entityName; } }

    public bool ReturnsEntity()
    {
      return returnsEntity;
    }
  }
}

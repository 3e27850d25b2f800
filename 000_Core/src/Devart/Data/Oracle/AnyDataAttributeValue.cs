namespace Devart.Data.Oracle
{
  /// <summary>
  /// An ANYDATA value as an object's attribute holds it (written from its callers, the object image
  /// serializer): the session's value and its connection.
  /// </summary>
  internal class AnyDataAttributeValue
  {
    private readonly AnyDataValueBase value;
    private OracleConnection connection;

    public AnyDataAttributeValue(AnyDataValueBase value, OracleConnection connection)
    {
      this.value = value;
      this.connection = connection;
    }

    internal void a(OracleConnection target)
    {
      connection = target;
    }

    internal AnyDataValueBase d()
    {
      return value;
    }
  }
}

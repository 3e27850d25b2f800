namespace Devart.Data.Oracle
{
  /// <summary>
  /// A user's own class that stands for an object type (written from its caller, the object image
  /// serializer): it gives its values as the type's record on a connection. The user's code implements it.
  /// </summary>
  internal interface ICustomObjectType
  {
    OracleRecordWrapper a(OracleConnection connection);
  }
}

namespace Devart.Data.PostgreSql
{
  /// <summary>The frontend/backend protocol a connection speaks; Undefined lets the connection choose.</summary>
  internal enum ProtocolVersion
  {
    Undefined,
    Ver20,
    Ver30
  }
}

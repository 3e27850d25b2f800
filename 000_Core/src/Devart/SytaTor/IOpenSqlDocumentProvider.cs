namespace Devart.SytaTor
{
  /// <summary>
  /// Opens an object's source in a SQL document on a connection, in the given database; the provider's container hands
  /// it out.
  /// </summary>
  public interface IOpenSqlDocumentProvider
  {
    void OpenSqlDocument(IDbObject dbObject, IDataConnectionSupport connection, string database);
  }
}

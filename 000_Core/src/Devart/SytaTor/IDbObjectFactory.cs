namespace Devart.SytaTor
{
  /// <summary>
  /// Makes the database objects of a provider; a provider module resolves it from its container.
  /// </summary>
  public interface IDbObjectFactory
  {
    /// <summary>A new database of the connection's server, to be edited before it is created.</summary>
    IDbObject CreateDatabase(IDataConnectionSupport connectionSupport);
  }
}

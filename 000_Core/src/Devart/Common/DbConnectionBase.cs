namespace Devart.Common
{
  /// <summary>
  /// Connection base that the metadata providers read schema-naming settings from.
  /// </summary>
  internal abstract class DbConnectionBase : ConnectionContext
  {
    /// <summary>
    /// Whether schema collections use the standard ADO.NET column names (the connection string's
    /// "Use Standard Schema Names" option when the options define it).
    /// </summary>
    public virtual bool UseStandardSchemaNames()
    {
      return true;
    }

    /// <summary>Raised when a transaction of the connection begins or ends (the server may end it itself).</summary>
    public event System.EventHandler<TransactionStateChangedEventArgs> TransactionStateChanged;
  }
}

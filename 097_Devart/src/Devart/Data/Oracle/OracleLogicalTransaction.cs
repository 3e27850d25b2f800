using System;
using System.Globalization;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Provides logical transaction handling.
  /// </summary>
  internal class OracleLogicalTransaction : IDisposable
  {
    /// <summary>
    /// Holds the id of a logical transaction and reads whether it committed and whether its outcome
    /// is in doubt.
    /// </summary>
    private OracleConnection _connection;
    private byte[] _id;
    private bool _neverConnected;
    /// <summary>
    /// Null means not yet known. These are set only when a status read succeeds.
    /// </summary>
    private bool? _committed;
    private bool? _inDoubt;
    private string _serverVersion;
    private string _dataSource;

    #region Constructor
    /// <summary>
    /// Creates an instance of the OracleLogicalTransaction class.
    /// </summary>
    internal OracleLogicalTransaction(OracleConnection connection, byte[] id)
    {
      _connection = connection;
      _id = id;
      _neverConnected = false;
      // Server version and data source are copied at construction, so they stay readable after the
      // connection is disposed.
      _serverVersion = connection.ServerVersion;
      _dataSource = connection.DataSource;
    }
    #endregion

    #region Properties
    /// <summary>
    /// Whether the transaction has been committed, if known.
    /// </summary>
    public bool? Committed
    {
	    get { return _committed;}
    }

    /// <summary>
    /// Whether the outcome of the transaction is in doubt, if known.
    /// </summary>
    public bool? InDoubt
    {
      get { return _inDoubt;}
    }

    /// <summary>
    /// The server version of the connection of this transaction
    /// </summary>
    public string ServerVersion
    {
      get { return _serverVersion;}
    }

    /// <summary>
    /// The data source of the connection of this transaction
    /// </summary>
    public string DataSource
    {
      get { return _dataSource;}
    }

    internal byte[] TransactionId
    {
      get { return _id; }
    }
    #endregion

    #region Methods

    /// <overloads>Gets the values for the logical transaction.</overloads>
    /// <summary>
    /// Gets the values for the logical transaction.
    /// </summary>
    public void Execute()
    {
      if (_neverConnected)
        return;
      // Open the connection
      _connection.Open();
      // Get the physical transaction info
      try
      {
        // The stored connection is opened for this call and always closed again, even when the
        // read fails.
        ReadTransactionStatus(_connection);
      }
      finally
      {
        _connection.Close();
      }
    }

    /// <summary>
    /// Gets the values for the logical transaction with the specified settings.
    /// </summary>
    /// <param name="userId">User Id.</param>
    /// <param name="password">Password.</param>
    /// <param name="server">Server.</param>
    public void ConnectAndVerify(string userId, string password, string server)
    {
      if (_neverConnected)
        return;

      // Create a new connection object
      OracleConnectionStringBuilder builder = new OracleConnectionStringBuilder();
      builder.UserId = userId;
      builder.Password = password;
      builder.Server = server;
      // With pooling off, verification runs on a fresh physical session rather than on a reused
      // pooled one.
      builder.Pooling = false;
      OracleConnection connection = new OracleConnection();
      try
      {
        connection.ConnectionString = builder.ToString();
        // Connect to the database
        connection.Open();
        // support available in Version 12
        if (connection.ServerVersionInfo.Major < 12)
        {
          throw new InvalidOperationException(String.Format(CultureInfo.CurrentCulture, "OracleLogicalTransaction is not available in Oracle version '{0}'.", connection.ServerVersionInfo.ToString()));
        }
        // Get the physical transaction info
        ReadTransactionStatus(connection);
      }
      finally
      {
        // Errors from Dispose are swallowed so they do not replace an exception from the try
        // block.
        try
        {
          connection.Dispose();
        }
        catch
        {
        }
      }
    }

    internal void ReadTransactionStatus(OracleConnection connection)
    {
      bool committed;
      bool inDoubt;
      // When the call returns false, Committed and InDoubt keep their earlier values, which are
      // null if never read.
      if( !connection.OCI_GetPhysTranInfo(_id, out committed, out inDoubt))
        return;
      _committed = committed;
      _inDoubt = inDoubt;
    }
    #endregion

    #region Destructor

    ~OracleLogicalTransaction()
    {
      Dispose();
    }
    #endregion

    #region IDisposable Members

    /// <summary>
    /// Releases the connection of this transaction.
    /// </summary>
    public void Dispose()
    {
      if (_connection != null)
      {
        try
        {
          System.GC.SuppressFinalize(this);
          _connection.Dispose();
        }
        catch
        {
        }
        finally
        {
          // The field is cleared even if Dispose throws, so later calls do nothing.
          _connection = null;
        }
      }
    }
    #endregion
  }
}

namespace Devart.SSIS.Common
{
  using System;
  using System.Data;
  using System.Data.Common;
  using System.Drawing;

  using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
  using Microsoft.SqlServer.Dts.Runtime;
  using Devart.Data;
  using Devart.SSIS.Common.Design;
  using Devart.SSIS.SqlShim;

  using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;

  /// <summary>
  /// Common provider functions.
  /// </summary>
  internal abstract class ConnectionManagerBase3
  {
    /// <summary>
    /// Format strings here expect exactly the placeholders they contain. {0} is usually the
    /// provider display name or a component or column name.
    /// </summary>
    public const string SourceEditorTitleFormat = "Devart {0} Source Editor";
    public const string SelectConnectionManagerFormat = "Please select а {0} connection manager.";
    public const string TestConnectionSuccessMessage = "Test connection succeeded.";

    /// <summary>
    /// These names look up custom properties in component metadata, so packages saved earlier find
    /// their values only by these exact strings.
    /// </summary>
    public const string DesignObject = "DesignObject";
    public const string Password = "Password";
    public const string ConnectionString = "ConnectionString";
    public const string TableName = "TableName";
    public const string TableNameDescription = "The name of the database object to copy data into.";

    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";

    public const string OperationName = "Operation";
    public const string DestinationOperationName = "Destination operation";
    public const string OutputName = "Output";

    /// <summary>
    /// Timeout property name. Its description says a value of 0 means no time-out.
    /// </summary>
    public const string CommandTimeout = "CommandTimeout";
    public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
    public const string SelectStatement = "SelectStatement";
    public const string SelectStatementDescriptionFormat = "Specifies the SQL statement used by the component to extract data from {0}.";
    public const string SourceOutputName = "Source Output";

    public const string ErrorDescription = "ErrorDescription";
    /// <summary>
    /// Marks properties the designer should not show in the property grid.
    /// </summary>
    public const string NotBrowsable = "NOTBROWSABLE";

    // error messages
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    public const string PersistedTypeMismatchFormat = "Persisted element is not of type {0}.";

    public const string NoUserNameMessage = "No user name specified.";
    public const string NoPasswordMessage = "No login password specified.";
    public const string NoSecurityTokenMessage = "No security token specified.";

    public const string NoServerMessage = "No Server specified.";

    public const string NoObjectNameMessage = "The name of the database object is not specified.";

    public const string ErrorOccurredFormat = "An error occurred with the following error message: \"{0}\"";

    public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string InvalidInputCountFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string InputColumnsZeroFormat = "The number of input columns for {0} cannot be zero.";
    public const string SchemaFetchFailedFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";

    public const string ExternalMetadataColumnMissingFormat = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalMetadataColumnsZeroFormat = "The number of external metadata columns for {0} cannot be zero.";

    /// <summary>
    /// The second line starts after a line break plus a space, so it shows indented under the first
    /// line.
    /// </summary>
    public const string NoConnectionMetadataMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n " +
                                                      "If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";

    public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";

    public const string DataProcessingExceptionFormat = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";
    public const string InitializationExceptionFormat = "An exception has occured during initialization: {0}";

    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
    public const string InvalidExternalColumnIdMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementNotSpecifiedMessage = "The SQL statement is not specified.";
    public const string InvalidLoaderResultsMessage = "Loader returned invalid number of results.";
    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string AcquireConnectionFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";

    /// <summary>
    /// Takes two arguments: {0} is the column description and {1} is the text describing the latest
    /// column.
    /// </summary>
    public const string OutOfSyncColumnFormat = "The {0} has been out of synchronization with the database column.\r\n" +
                                                "The latest column has {1}.\r\n" +
                                                "Use advanced editor to refresh available destination columns.";
    public const string DatabaseColumnMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\n" +
                                                      "Use Advanced Editor to refresh the available destination columns if needed.";
    public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database " +
                                               "table. Use advanced editor to refresh available destination columns if needed.";


    /// <summary>
    /// Gets the connection manager type.
    /// </summary>
    public abstract string ConnectionManagerType { get; }

    /// <summary>
    /// Gets the provider identifier.
    /// </summary>
    public abstract string ProviderId { get; }

    /// <summary>
    /// Gets the display name of the connection manager.
    /// </summary>
    public abstract string DisplayName { get; }

    /// <summary>
    /// Creates an editor.
    /// </summary>
    /// <param name="serviceProvider">
    /// The service provider.
    /// </param>
    /// <param name="metadata">
    /// The component metadata.
    /// </param>
    /// <param name="variables">
    /// The variables.
    /// </param>
    /// <param name="runtimeConnections">
    /// The run-time connections.
    /// </param>
    /// <param name="isSource">
    /// The is source.
    /// </param>
    /// <returns>
    /// Returns editor instance
    /// </returns>
    public abstract ConnectionEditor CreateEditor(System.IServiceProvider serviceProvider, IDTSComponentMetaData100 metadata, Variables variables, Connections runtimeConnections, bool isSource);

    /// <summary>
    /// Gets the parameters of the provider specific data types, such as SqlDbType or OracleDbType.
    /// Used during parameters mapping.
    /// </summary>
    /// <param name="typeName">
    /// The output type name.
    /// </param>
    /// <param name="type">
    /// The type enum value that represents the specified type provider specific data type enum value.
    /// </param>
    /// <param name="length">
    /// The all types the length is returned.
    /// </param>
    /// <param name="precision">
    /// The numeric types only the precision is returned.
    /// </param>
    /// <param name="scale">
    /// The numeric types only the scale is returned.
    /// </param>
    /// <param name="size">
    /// The out size value.
    /// </param>
    /// <param name="schemaRow">
    /// The schema row.
    /// </param>
    public abstract void GetColumnDefinition(out string typeName, out DataType type, out int length, out int precision, out int scale, out int size, DataRow schemaRow);

    /// <summary>
    /// Retrives a Database Provider Factory.
    /// </summary>
    public abstract DbProviderFactory ProviderFactory { get; }

    /// <summary>
    /// Creates a command instance.
    /// </summary>
    public abstract DbCommand CreateCommand();

    /// <summary>
    /// The login timeout.
    /// </summary>
    public abstract int LoginTimeout { get; }

    /// <summary>
    /// Masks or clears the secret values of the connection string.
    /// </summary>
    /// <param name="connectionString"> The connectionString. </param>
    /// <param name="isPasswordMasked"> The isPasswordMasked. </param>
    public abstract void MaskSecrets(DbConnectionStringBuilder connectionString, bool isPasswordMasked);

    /// <summary>
    /// Loads user name and password from runtime connection manager to the source connection manager used in design time
    /// </summary>
    /// <param name="runtimeConnection"> The run-time connection manager. </param>
    /// <param name="sourceConnection"> The source connection manager. </param>
    public abstract void LoadFromConnectionManager(ConnectionManager runtimeConnection, DbConnectionStringBuilder sourceConnection);

    /// <summary>
    /// Creates an instance of the designer.
    /// </summary>
    public abstract DesignerProvider CreateDesigner();

    /// <summary>
    ///  Gets the short name of the provider.
    /// </summary>
    public abstract string ShortName { get; }

    /// <summary>
    /// When overridden in a derived class, gets the object providing the icon of the
    /// component's connection manager.
    /// </summary>
    /// <returns>
    /// The <see cref="Icon"/> object that specifies the connection manager.
    /// </returns>
    public abstract Icon ConnectionManagerIcon();

    /// <summary>
    /// When overridden in a derived class, gets the object providing the icon of the
    /// custom source component.
    /// </summary>
    /// <returns>
    /// The <see cref="Icon"/> object that specifies the custom source component.
    /// </returns>
    public abstract Icon SourceIcon();

    /// <summary>
    /// When overridden in a derived class, gets the object providing the icon of the
    /// custom lookup component.
    /// </summary>
    /// <returns>
    /// The <see cref="Icon"/> object that specifies the custom lookup component.
    /// </returns>
    public abstract Icon LookupIcon();

    /// <summary>
    /// Gets the component name.
    /// </summary>
    public abstract string ComponentName { get; }

    /// <summary>
    /// Gets the class identifier of the component.
    /// </summary>
    public abstract string ClassId { get; }

    /// <summary>
    /// Wraps string.Format. It throws FormatException if the format uses a placeholder index beyond
    /// the arguments given.
    /// </summary>
    public static string FormatMessage(string format, string arg0)
    {
      return string.Format(format, arg0);
    }

    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }

    /// <summary>
    /// Defaults to false. The Salesforce info class overrides it to return true.
    /// </summary>
    public virtual bool IsCloudSource
    {
      get { return false; }
    }

    /// <summary>
    /// Adds double quotes only when DataUtils decides the name needs them. An already quoted name
    /// is returned unchanged.
    /// </summary>
    public virtual string QuoteName(string name)
    {
      return DataUtils.QuoteIdentifier(name);
    }

    /// <summary>
    /// Strips one pair of surrounding double quotes. Any other input comes back as is.
    /// </summary>
    public virtual string UnquoteName(string name)
    {
      return DataUtils.Unquote(name);
    }

    /// <summary>
    /// Reads the schema table of a statement or a table.
    /// </summary>
    public virtual DataTable ReadSchemaTable(string commandText, IDbConnection connection, bool isTable)
    {
      DataTable schemaTable = null;
      using (IDbCommand command = connection.CreateCommand())
      {
        // TableDirect makes commandText a table name rather than a statement, so callers must pass
        // a name when isTable is true.
        command.CommandType = isTable ? CommandType.TableDirect : CommandType.Text;
        command.CommandText = commandText;
        // SchemaOnly fetches no rows. KeyInfo asks the provider to report key and unique columns
        // in the schema table.
        using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          schemaTable = reader.GetSchemaTable();
        }
      }
      // Can be null if the reader returns no schema table.
      return schemaTable;
    }

    /// <summary>
    /// Parses the string with the provider's own builder, so MaskSecrets sees provider-specific
    /// keys. The returned string is the builder's normalized form, not the original text.
    /// </summary>
    public string BuildConnectionString(string connectionString, bool isPasswordMasked)
    {
      DbConnectionStringBuilder builder = ProviderFactory.CreateConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      MaskSecrets(builder, isPasswordMasked);
      return builder.ConnectionString;
    }

    /// <summary>
    /// A missing key is left absent. When masked, the value becomes asterisks of equal length, so
    /// "secret" gives "******". Otherwise the value becomes an empty string.
    /// </summary>
    protected void MaskValue(string key, DbConnectionStringBuilder builder, bool isPasswordMasked)
    {
      if (builder.ContainsKey(key))
      {
        if (isPasswordMasked)
        {
          builder[key] = new string('*', builder[key].ToString().Length);
          // Returning here keeps the asterisk mask from being overwritten by the empty-string
          // branch below.
          return;
        }
        builder[key] = string.Empty;
      }
    }

    /// <summary>
    /// A null property value leaves any existing builder value untouched. Any other value is stored
    /// as its string form.
    /// </summary>
    protected void CopyConnectionManagerProperty(ConnectionManager connectionManager, DbConnectionStringBuilder builder, string propertyName, string key)
    {
      object value = connectionManager.Properties[propertyName].GetValue(connectionManager);
      if (value != null)
        builder[key] = value.ToString();
    }

    /// <summary>
    /// Copies the value as a string. A null value leaves the target key unchanged.
    /// </summary>
    protected void CopyConnectionValue(DbConnectionStringBuilder source, DbConnectionStringBuilder target, string key)
    {
      object value = source[key];
      if (value != null)
        target[key] = value.ToString();
    }

    /// <summary>
    /// Null means the provider supplies no description. Override to return one.
    /// </summary>
    public virtual string GetConnectionDescription(DbConnectionStringBuilder builder)
    {
      return null;
    }

    /// <summary>
    /// The connection's InnerObject must be a CommonConnectionManager, or the cast throws
    /// InvalidCastException.
    /// </summary>
    public Devart.li.LicenseManager GetConnectionInfo(ConnectionManager connectionManager, bool flag = false)
    {
      return ((CommonConnectionManager)connectionManager.InnerObject).GetLicenseManager(flag);
    }

    /// <summary>
    /// Hook called with a freshly opened connection. The base class does nothing.
    /// </summary>
    public virtual void OnConnectionOpened(DbConnection connection)
    {
    }

    /// <summary>
    /// Both flags default to false, and providers opt in by overriding them.
    /// </summary>
    public virtual bool HasDesignTimeSupport
    {
      get { return false; }
    }

    public virtual bool IsReadOnly
    {
      get { return false; }
    }

    /// <summary>
    /// Protected so that only derived provider classes create instances.
    /// </summary>
    protected ConnectionManagerBase3()
    {
    }
  }
}

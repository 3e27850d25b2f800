using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.SqlShim;
using Devart.Common;
using Devart.Data;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;
using RuntimeConnectionManager = Microsoft.SqlServer.Dts.Runtime.ConnectionManager;
using Variables = Microsoft.SqlServer.Dts.Runtime.Variables;
using Connections = Microsoft.SqlServer.Dts.Runtime.Connections;

namespace Devart.SSIS.Common
{
  /// <summary>
  /// Abstract base class for component adapters
  /// </summary>
  internal abstract class SsisComponentBase
  {
    #region Resources

    #region Editors
    /// <summary>
    /// $SRCLOC$ Devart {0} Source Editor
    /// </summary>
    public const string SourceEditorTitleFormat = "Devart {0} Source Editor";

    /// <summary>
    /// $SRCLOC$ Please select a {0} connection manager.
    /// </summary>
    public const string SelectConnectionManagerPrompt = "Please select а {0} connection manager.";

    /// <summary>
    /// $SRCLOC$ Test connection succeeded.
    /// </summary>
    public const string TestConnectionSucceededMessage = "Test connection succeeded.";

    /// <summary>
    /// The name of property
    /// </summary>
    public const string DesignObjectName = "DesignObject";

    /// <summary>
    /// The name of property
    /// </summary>
    public const string PasswordKeyword = "Password";

    /// <summary>
    /// The name of property
    /// </summary>
    public const string ConnectionStringKeyword = "ConnectionString";

    /// <summary>
    /// The name of property
    /// </summary>
    public const string TableNameKeyword = "TableName";

    /// <summary>
    /// $SRCLOC$ The name of the database object to copy data into.
    /// </summary>
    public const string TableNameDescription = "The name of the database object to copy data into.";
    #endregion

    #region Lookup
    /// <summary>
    /// $SRCLOC$ input
    /// </summary>
    public const string InputName = "input";

    /// <summary>
    /// $SRCLOC$ Insert operation
    /// </summary>
    public const string InsertOperationName = "Insert operation";

    /// <summary>
    /// $SRCLOC$ Error Output
    /// </summary>
    public const string ErrorOutputName = "Error Output";

    /// <summary>
    /// $SRCLOC$ Operation
    /// </summary>
    public const string OperationName = "Operation";

    /// <summary>
    /// $SRCLOC$ Destination operation
    /// </summary>
    public const string DestinationOperationName = "Destination operation";
    #endregion

    #region Destination
    /// <summary>
    /// $SRCLOC$ Output
    /// </summary>
    public const string OutputName = "Output";
    #endregion

    #region Source
    /// <summary>
    /// Property CommandTimeout 
    /// </summary>
    public const string CommandTimeoutKeyword = "CommandTimeout";

    /// <summary>
    /// $SRCLOC$ The number of seconds before a command times out. A value of 0 indicates an infinite time-out.
    /// </summary>
    public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";

    /// <summary>
    /// Property name SelectStatement
    /// </summary>
    public const string SelectStatementKeyword = "SelectStatement";

    /// <summary>
    ///  $SRCLOC$ Specifies the SQL statement used by the component to extract data from {0}.
    /// </summary>
    public const string SelectStatementDescriptionFormat = "Specifies the SQL statement used by the component to extract data from {0}.";

    /// <summary>
    /// $SRCLOC$ Source Output
    /// </summary>
    public const string SourceOutputName = "Source Output";
    #endregion

    #region Common
    /// <summary>
    /// $SRCLOC$ ErrorDescription.
    /// </summary>
    public const string ErrorDescriptionKeyword = "ErrorDescription";

    /// <summary>
    /// NOTBROWSABLE marker.
    /// </summary>
    public const string NotBrowsableKeyword = "NOTBROWSABLE";

    /// <summary>
    /// $SRCLOC$ Test connection failed: {0}.
    /// </summary>
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    /// <summary>
    /// Persisted element is not of type {0}.
    /// </summary>
    public const string PersistedElementTypeErrorFormat = "Persisted element is not of type {0}.";
    /// <summary>
    /// No user name specified.
    /// </summary>
    public const string NoUserNameError = "No user name specified.";
    /// <summary>
    /// No login password specified.
    /// </summary>
    public const string NoPasswordError = "No login password specified.";
    /// <summary>
    /// No security token specified.
    /// </summary>
    public const string NoSecurityTokenError = "No security token specified.";
    /// <summary>
    /// No Server specified.
    /// </summary>
    public const string NoServerError = "No Server specified.";
    /// <summary>
    /// The name of the database object is not specified.
    /// </summary>
    public const string NoObjectNameError = "The name of the database object is not specified.";

    /// <summary>
    /// An error occurred with the following error message: "{0}"
    /// </summary>
    public const string ErrorMessageFormat = "An error occurred with the following error message: \"{0}\"";

    /// <summary>
    /// A connection manager has not been assigned to the {0}.
    /// </summary>
    public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";

    /// <summary>
    ///$SRCLOC$ Unsupported connection manager type '{0}'. Only "{1}" connection managers are supported.
    /// </summary>
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";

    /// <summary>
    /// The number of inputs is incorrect. There must be exactly {0} inputs.
    /// </summary>
    public const string IncorrectInputCountFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";

    /// <summary>
    /// $SRCLOC$ The number of input columns for {0} cannot be zero.
    /// </summary>
    public const string ZeroInputColumnsFormat = "The number of input columns for {0} cannot be zero.";

    /// <summary>
    /// $SRCLOC$ Failed to get the schema from data source. Detailed error messages are: {0}
    /// </summary>
    public const string SchemaFailureFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";

    /// <summary>
    /// $SRCLOC$ The {0} is mapped to an external metadata column that does not exist.
    /// </summary>
    public const string MissingExternalColumnFormat = "The {0} is mapped to an external metadata column that does not exist.";

    /// <summary>
    /// $SRCLOC$ The number of external metadata columns for {0} cannot be zero.
    /// </summary>
    public const string ZeroExternalColumnsFormat = "The number of external metadata columns for {0} cannot be zero.";

    /// <summary>
    /// $SRCLOC$ An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.
    /// </summary>
    public const string NoConnectionError = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";

    /// <summary>
    /// $SRCLOC$ The data type "{0}" of the column "{1}" is not supported for the current component.
    /// </summary>
    public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";

    /// <summary>
    /// $SRCLOC$ An exception has occured during data processing, the message returned from the provider is:\r\n{0}
    /// </summary>
    public const string DataProcessingErrorFormat = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";

    /// <summary>
    /// $SRCLOC$ An exception has occured during initialization: {0}
    /// </summary>
    public const string InitializationErrorFormat = "An exception has occured during initialization: {0}";

    /// <summary>
    /// $SRCLOC$ Cannot find the column with LineageID {0} in input buffer.
    /// </summary>
    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";

    /// <summary>
    /// $SRCLOC$ The external metadata column mapping is not valid. The external metadata column ID cannot be zero.
    /// </summary>
    public const string InvalidExternalColumnMappingError = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";

    /// <summary>
    /// The SQL statement is not specified.
    /// </summary>
    public const string NoSqlStatementError = "The SQL statement is not specified.";

    /// <summary>
    /// The loader returned invalid number of results.
    /// </summary>
    public const string InvalidLoaderResultsError = "Loader returned invalid number of results.";

    /// <summary>
    /// The connection "{0}" cannot be found. Verify that the connection manager has a connection with this name.
    /// </summary>
    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";

    /// <summary>
    /// The runtime connection manager with the ID "{0}" cannot be found. Verify that the connection manager collection has a connection manager with that ID.
    /// </summary>
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";

    /// <summary>
    /// Cannot acquire a {0} connection from the run-time connection manager.
    /// </summary>
    public const string AcquireConnectionFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";

    /// <summary>
    /// The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.
    /// </summary>
    public const string ColumnOutOfSyncFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";

    /// <summary>
    /// The {0} does not exist in the database. It may have been removed or renamed.
    /// </summary>
    public const string ColumnMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";

    /// <summary>
    /// A new column with name {0} has been added to the external database table.
    /// </summary>
    public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";
    #endregion

    #endregion

    #region Abstract members

    /// <summary>
    /// The connection manager type name registered with SSIS.
    /// </summary>
    public abstract string GetConnectionTypeName();

    public abstract string GetProviderName();

    public abstract string GetDisplayName();

    public abstract Design.ComponentDesignerBase CreateDesigner(IServiceProvider sp,
        IDTSComponentMetaData100 componentMetaData, Variables variables,
        Connections connections, bool deferMetadataLoad);

    public abstract void GetColumnInfo(out string dtsTypeString,
        out DataType dtsType, out int length, out int precision, out int scale,
        out int codePage, DataRow schemaRow);

    /// <summary>
    /// Every connection, command and connection string builder this adapter creates comes from this
    /// factory.
    /// </summary>
    public abstract DbProviderFactory GetProviderFactory();

    public abstract DbCommand CreateCommand2();

    public abstract int GetDefaultTimeout();

    /// <summary>
    /// Overrides must hide every secret keyword the provider's connection string can hold, or
    /// BuildConnectionString leaves it in clear text.
    /// </summary>
    public abstract void MaskSecrets(DbConnectionStringBuilder builder, bool maskPasswordInDesignTime);

    /// <summary>
    /// Brings secrets from the runtime connection manager into a builder whose own secrets were
    /// masked or cleared.
    /// </summary>
    public abstract void CopyFromConnectionManager(RuntimeConnectionManager cm, DbConnectionStringBuilder csb);

    public abstract Design.ConnectionEditorControl CreateEditor();

    public abstract string GetShortName();

    public abstract Icon GetConnectionManagerIcon();

    public abstract Icon GetSourceIcon();

    public abstract Icon GetLookupIcon();

    public abstract string GetComponentKey();

    public abstract string GetClassIdentifier();

    #endregion

    #region Methods

    /// <summary>
    /// Formats a resource string such as TestConnectionFailedFormat with one argument.
    /// </summary>
    public static string FormatMessage(string format, string arg)
    {
      return string.Format(format, arg);
    }

    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }

    public virtual bool SupportsTableSelection()
    {
      return false;
    }

    public virtual string QuoteIdentifier(string name)
    {
      return DbUtilities.QuoteIfNeeded(name);
    }

    public virtual string ParseIdentifier(string name)
    {
      return DbUtilities.Unquote(name);
    }

    /// <summary>
    /// Reads only column metadata and key info; with isTableName the text is sent as a table name
    /// through TableDirect instead of as SQL.
    /// </summary>
    public virtual DataTable GetSchemaTable(string commandText, IDbConnection connection, bool isTableName)
    {
      DataTable schemaTable = null;
      // The command and reader are disposed here, but the connection stays open and belongs to the
      // caller.
      using (IDbCommand command = connection.CreateCommand())
      {
        command.CommandType = isTableName ? CommandType.TableDirect : CommandType.Text;
        command.CommandText = commandText;
        using (IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          schemaTable = reader.GetSchemaTable();
        }
      }
      return schemaTable;
    }

    /// <summary>
    /// Returns the connection string with its secret values masked or cleared.
    /// </summary>
    public string BuildConnectionString(string connectionString, bool maskPasswordInDesignTime)
    {
      // Parsing through the provider's own builder resolves keyword aliases, so masking by one
      // name catches every spelling.
      DbConnectionStringBuilder builder = GetProviderFactory().CreateConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      // Returns a string that is safe to show or persist; the original connectionString argument
      // is not changed.
      MaskSecrets(builder, maskPasswordInDesignTime);
      return builder.ConnectionString;
    }

    /// <summary>
    /// Replaces the value of the keyword with asterisks or clears it.
    /// </summary>
    protected void MaskSetting(string keyword, DbConnectionStringBuilder builder, bool maskPasswordInDesignTime)
    {
      // Keywords absent from the string are left alone, so no empty entries are added.
      if (builder.ContainsKey(keyword))
      {
        // Masking keeps the length, e.g. "secret" becomes "******", so a design-time editor still
        // shows that a value is set; otherwise the value is cleared.
        if (maskPasswordInDesignTime)
          builder[keyword] = new string('*', builder[keyword].ToString().Length);
        else
          builder[keyword] = string.Empty;
      }
    }

    protected void CopyPropertyToBuilder(RuntimeConnectionManager cm, DbConnectionStringBuilder csb, string propertyName, string keyword)
    {
      // Throws if the connection manager has no property with this name; a null value leaves the
      // target keyword unchanged.
      object value = cm.Properties[propertyName].GetValue(cm);
      if (value != null)
        csb[keyword] = value.ToString();
    }

    protected void CopySetting(DbConnectionStringBuilder source, DbConnectionStringBuilder target, string keyword)
    {
      // Null values are skipped so the target keeps what it had.
      object value = source[keyword];
      if (value != null)
        target[keyword] = value.ToString();
    }

    public virtual string GetDefaultComponentName(DbConnectionStringBuilder builder)
    {
      return null;
    }

    /// <summary>
    /// Expects the runtime connection manager's inner object to be a CommonConnectionManager; any
    /// other type makes the cast throw.
    /// </summary>
    public Devart.li.ProductLicense GetCommonConnection(RuntimeConnectionManager cm, bool reload = false)
    {
      CommonConnectionManager connectionManager = (CommonConnectionManager)cm.InnerObject;
      return connectionManager.LoadLicense(reload);
    }

    /// <summary>
    /// Default does nothing; derived adapters throw to report a connection that cannot be used.
    /// </summary>
    public virtual void VerifyConnection(DbConnection connection)
    {
    }

    public virtual bool SupportsDataPreview()
    {
      return false;
    }

    public virtual bool SupportsConnectionTest()
    {
      return false;
    }

    #endregion
  }
}

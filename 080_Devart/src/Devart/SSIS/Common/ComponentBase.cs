/*
 * Serves as the base that each data-source-specific SSIS component derives from. It holds shared
 * message and property-name constants, abstract members each subclass must supply (editor, icons,
 * provider factory, column metadata, connection settings), and virtual defaults a subclass may
 * override. A connection string is built by parsing it into the provider's own builder and then
 * letting the subclass's ApplyConnectionOptions adjust it, optionally hiding secrets through
 * MaskOrClearKey. Schema reading runs a schema-only command on a connection the caller supplies.
 * The protected helpers copy values from a connection manager or from another builder into a
 * builder for use by subclass overrides.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;
using IServiceProvider = System.IServiceProvider;

namespace Devart.SSIS.Common {
  internal abstract class ComponentBase {
    /// <summary>
    /// The Format constants are filled through string.Format, so each {0} or {1} placeholder must
    /// be matched by the arguments of the FormatMessage overload used.
    /// </summary>
    public const string EditorTitleFormat = "Devart {0} Source Editor";
    public const string ConnectionManagerPrompt = "Please select а {0} connection manager.";
    public const string TestConnectionSucceeded = "Test connection succeeded.";
    public const string DesignObjectProperty = "DesignObject";
    public const string PasswordProperty = "Password";
    public const string ConnectionStringProperty = "ConnectionString";
    public const string TableNameProperty = "TableName";
    public const string TableNameDescription = "The name of the database object to copy data into.";
    public const string InputName = "input";
    public const string InsertOperationLabel = "Insert operation";
    public const string ErrorOutputName = "Error Output";
    public const string OperationName = "Operation";
    public const string DestinationOperationLabel = "Destination operation";
    public const string OutputName = "Output";
    public const string CommandTimeoutProperty = "CommandTimeout";
    public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
    public const string SelectStatementProperty = "SelectStatement";
    public const string SelectStatementDescriptionFormat = "Specifies the SQL statement used by the component to extract data from {0}.";
    public const string SourceOutputName = "Source Output";
    public const string ErrorDescriptionProperty = "ErrorDescription";
    public const string NotBrowsableTag = "NOTBROWSABLE";
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    public const string PersistedTypeMismatchFormat = "Persisted element is not of type {0}.";
    public const string NoUserNameMessage = "No user name specified.";
    public const string NoPasswordMessage = "No login password specified.";
    public const string NoSecurityTokenMessage = "No security token specified.";
    public const string NoServerMessage = "No Server specified.";
    public const string NoObjectNameMessage = "The name of the database object is not specified.";
    public const string ErrorMessageFormat = "An error occurred with the following error message: \"{0}\"";
    public const string NoConnectionManagerFormat = "A connection manager has not been assigned to the {0}.";
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string InputCountFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string NoInputColumnsFormat = "The number of input columns for {0} cannot be zero.";
    public const string SchemaFailureFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string UnmappedMetadataColumnFormat = "The {0} is mapped to an external metadata column that does not exist.";
    public const string NoExternalColumnsFormat = "The number of external metadata columns for {0} cannot be zero.";
    public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    public const string DataProcessingErrorFormat = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";
    public const string InitializationErrorFormat = "An exception has occured during initialization: {0}";
    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
    public const string InvalidExternalColumnMappingMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string NoSqlStatementMessage = "The SQL statement is not specified.";
    public const string InvalidLoaderResultsMessage = "Loader returned invalid number of results.";
    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string AcquireConnectionFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";
    public const string OutOfSyncColumnFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";
    public const string MissingDatabaseObjectFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";
    public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

    public abstract string GetEditorCaption();
    public abstract string GetComponentDescription();
    public abstract string GetContactInfo();
    public abstract Devart.SSIS.Common.Design.SelectStatementDialog CreateEditor(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool readOnly);
    /// <summary>
    /// Splits one row of a schema table, such as GetSchemaTable returns, into the SSIS column name,
    /// data type and size settings through out parameters.
    /// </summary>
    public abstract void GetColumnMetadata(out string columnName, out DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow schemaRow);
    public abstract DbProviderFactory GetProviderFactory();
    public abstract DbCommand CreateCommand3();
    public abstract int GetCommandTimeout();
    /// <summary>
    /// BuildConnectionString calls this after parsing the string and passes maskSecrets through
    /// unchanged, so an implementation can hide secret values with MaskOrClearKey.
    /// </summary>
    public abstract void ApplyConnectionOptions(DbConnectionStringBuilder builder, bool maskSecrets);
    public abstract void ApplyConnectionManagerSettings(ConnectionManager connectionManager, DbConnectionStringBuilder builder);
    public abstract Devart.SSIS.Common.Design.ConnectionControlBase CreateConfigurationForm();
    public abstract string GetConnectionLabel();
    public abstract Icon GetLargeIcon();
    public abstract Icon GetSmallIcon();
    public abstract Icon GetDisabledIcon();
    public abstract string GetComponentClassName();
    public abstract string GetComponentCategory();

    /// <exclude />
    public static string FormatMessage(string format, string arg0) {
      // These are thin wrappers over string.Format. A format containing {1} used with the
      // one-argument overload throws FormatException.
      return string.Format(format, arg0);
    }

    /// <exclude />
    public static string FormatMessage(string format, string arg0, string arg1) {
      return string.Format(format, arg0, arg1);
    }

    /// <summary>
    /// Returns false by default, so a component works with a single connection unless a subclass
    /// overrides this.
    /// </summary>
    public virtual bool SupportsMultipleConnections() {
      return false;
    }

    public virtual string NormalizeIdentifier(string identifier) {
      // Adds quoting through QuoteIdentifier, while EscapeIdentifier below removes it through
      // RemoveIdentifierQuotes, so the two form a pair.
      return Devart.Data.DataUtilities.QuoteIdentifier(identifier);
    }

    public virtual string EscapeIdentifier(string identifier) {
      return Devart.Data.DataUtilities.RemoveIdentifierQuotes(identifier);
    }

    /// <summary>
    /// SchemaOnly with KeyInfo makes the provider return column and key metadata without reading
    /// rows. With isTableDirect the text is taken as a table name rather than SQL. The command and
    /// the reader are both disposed before the table is returned.
    /// </summary>
    public virtual DataTable GetSchemaTable(string commandText, IDbConnection connection, bool isTableDirect) {
      DataTable schemaTable = null;
      using ( IDbCommand command = connection.CreateCommand() ) {
        command.CommandType = isTableDirect ? CommandType.TableDirect : CommandType.Text;
        command.CommandText = commandText;
        using ( IDataReader reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo) ) {
          schemaTable = reader.GetSchemaTable();
        }
      }
      return schemaTable;
    }

    public string BuildConnectionString(string connectionString, bool maskSecrets) {
      // Uses the provider's own builder so its key names and parsing rules apply. For example,
      // with maskSecrets true a subclass can turn Password=abc into Password=*** before the string
      // is shown.
      DbConnectionStringBuilder builder = this.GetProviderFactory().CreateConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      this.ApplyConnectionOptions(builder, maskSecrets);
      return builder.ConnectionString;
    }

    protected void MaskOrClearKey(string key, DbConnectionStringBuilder builder, bool mask) {
      // Does nothing when the key is absent. Masking keeps the value's length, so a 6-character
      // password becomes six asterisks, while clearing sets the value to an empty string.
      if ( builder.ContainsKey(key) ) {
        if ( mask ) {
          builder[key] = new string('*', builder[key].ToString().Length);
        }
        else {
          builder[key] = string.Empty;
        }
      }
    }

    protected void CopyPropertyToBuilder(ConnectionManager connectionManager, DbConnectionStringBuilder builder, string propertyName, string key) {
      // Reads the named property through the connection manager's property collection. A null
      // value leaves any existing builder entry as it is, and any other value is stored in its
      // string form.
      object value = connectionManager.Properties[propertyName].GetValue(connectionManager);
      if ( value != null )
        builder[key] = value.ToString();
    }

    protected void CopyKeyToBuilder(DbConnectionStringBuilder source, DbConnectionStringBuilder target, string key) {
      // Follows the same null rule as CopyPropertyToBuilder, but the value comes from another
      // builder under the same key.
      object value = source[key];
      if ( value != null )
        target[key] = value.ToString();
    }

    /// <summary>
    /// Returns null by default, so no database is derived from the builder unless an override reads
    /// one from its keys.
    /// </summary>
    public virtual string GetDefaultDatabase(DbConnectionStringBuilder builder) {
      return null;
    }

    public Devart.Licensing.LicenseChecker GetNativeConnection(ConnectionManager connectionManager, bool flag = false) {
      // Casts the connection manager's InnerObject to CommonConnectionManager, so any other inner
      // type makes the cast throw InvalidCastException. The flag is passed straight to
      // GetProductLicense.
      return ((Devart.SSIS.SqlShim.CommonConnectionManager) connectionManager.InnerObject).GetProductLicense(flag);
    }

    /// <summary>
    /// Empty by default, which gives subclasses a hook for provider-specific work on a connection.
    /// </summary>
    public virtual void OnConnectionOpened(DbConnection connection) {
    }

    /// <summary>
    /// Preview is off unless a subclass overrides this to return true.
    /// </summary>
    public virtual bool SupportsPreview() {
      return false;
    }

    /// <summary>
    /// Transactions are off unless a subclass overrides this to return true.
    /// </summary>
    public virtual bool UsesTransactions() {
      return false;
    }
  }
}

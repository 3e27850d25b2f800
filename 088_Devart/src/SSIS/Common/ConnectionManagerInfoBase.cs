/*
 * Defines what a provider-specific SSIS connection manager description must supply, along with
 * shared helpers and fixed user-facing messages. Subclasses give the type names, the provider
 * factory, icons, editors, the mapping of schema rows to column types, and the connection string
 * keys that are sensitive. The base class builds on these to mask connection strings, read schema
 * tables and copy properties. BuildConnectionString passes a string through the subclass's factory
 * builder and its MaskSensitiveValues, which can use MaskValue for each key. The OAuth members
 * throw NotSupportedException and IsOAuthEnabled reports false unless a subclass overrides them.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data;
using System.Data.Common;
using DataType = Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType;
using Devart.SSIS.Common.Design;

namespace Devart.SSIS.Common
{
  internal abstract class ConnectionManagerInfoBase
  {
    /// <summary>
    /// Strings with {0} and {1} placeholders are filled through FormatMessage; the others are used
    /// as they are.
    /// </summary>
    public const string SourceEditorTitleFormat = "Devart {0} Source Editor";
    public const string SelectConnectionManagerFormat = "Please select а {0} connection manager.";
    public const string TestConnectionSucceeded = "Test connection succeeded.";
    public const string DesignObjectKey = "DesignObject";
    public const string PasswordPropertyName = "Password";
    public const string ConnectionStringPropertyName = "ConnectionString";
    public const string TableNamePropertyName = "TableName";
    public const string TableNameDescription = "The name of the database object to copy data into.";
    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";
    public const string OperationName = "Operation";
    public const string DestinationOperationName = "Destination operation";
    public const string OutputName = "Output";
    public const string CommandTimeoutPropertyName = "CommandTimeout";
    public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
    public const string SelectStatementPropertyName = "SelectStatement";
    public const string SelectStatementDescriptionFormat = "Specifies the SQL statement used by the component to extract data from {0}.";
    public const string SourceOutputName = "Source Output";
    public const string ErrorDescriptionColumnName = "ErrorDescription";
    public const string NotBrowsableTag = "NOTBROWSABLE";
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    public const string PersistedElementTypeMismatchFormat = "Persisted element is not of type {0}.";
    public const string NoUserNameMessage = "No user name specified.";
    public const string NoLoginPasswordMessage = "No login password specified.";
    public const string NoSecurityTokenMessage = "No security token specified.";
    public const string NoServerMessage = "No Server specified.";
    public const string TableNameNotSpecifiedMessage = "The name of the database object is not specified.";
    public const string ErrorOccurredFormat = "An error occurred with the following error message: \"{0}\"";
    public const string NoConnectionManagerAssignedFormat = "A connection manager has not been assigned to the {0}.";
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string InputCountIncorrectFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string InputColumnsZeroFormat = "The number of input columns for {0} cannot be zero.";
    public const string SchemaRetrievalFailedFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string ExternalColumnMissingFormat = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalMetadataColumnsZeroFormat = "The number of external metadata columns for {0} cannot be zero.";
    public const string NoConnectionMetadataMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    public const string DataProcessingExceptionFormat = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";
    public const string InitializationExceptionFormat = "An exception has occured during initialization: {0}";
    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
    public const string ExternalMetadataMappingInvalidMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementNotSpecifiedMessage = "The SQL statement is not specified.";
    public const string LoaderInvalidResultsMessage = "Loader returned invalid number of results.";
    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string AcquireConnectionFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";
    public const string ColumnOutOfSyncFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";
    public const string DestinationColumnMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";
    public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

    /// <summary>
    /// One-argument form; a format that also uses {1} makes string.Format throw FormatException.
    /// </summary>
    public static string FormatMessage(string format, string arg0)
    {
      return string.Format(format, (object) arg0);
    }

    /// <summary>
    /// Example: UnsupportedConnectionManagerFormat with "X" and "FreshBooks" gives: Unsupported
    /// connection manager type 'X'. Only "FreshBooks" connection managers are supported.
    /// </summary>
    public static string FormatMessage(string format, string arg0, string arg1)
    {
      return string.Format(format, (object) arg0, (object) arg1);
    }

    /// <summary>
    /// The abstract members describe one provider: its names and identifiers, factory and metadata
    /// command, input count, icons and editors.
    /// </summary>
    public abstract string ConnectionManagerType { get; }

    public abstract string ConnectionManagerPrefix { get; }

    public abstract string ConnectionManagerDisplayName { get; }

    /// <summary>
    /// False by default; a subclass whose provider can run schema queries overrides it.
    /// </summary>
    public virtual bool IsSchemaQueryEnabled
    {
      get { return false; }
    }

    public abstract ConnectionDesignObject CreateDesignObject(IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool option);

    /// <summary>
    /// Maps one row of a schema table, such as a row returned by ReadSchemaTable, to the SSIS
    /// column name, data type, length, precision, scale and code page.
    /// </summary>
    public abstract void GetColumnMetadata(out string name, out DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow schemaRow);

    /// <summary>
    /// Passes the value unchanged to ValueConverter2.h; FromProviderValue does the same with
    /// ValueConverter2.e. A subclass can replace either direction.
    /// </summary>
    public virtual string ToProviderValue(string value)
    {
      return Devart.Data.ValueConverter2.h(value);
    }

    public virtual string FromProviderValue(string value)
    {
      return Devart.Data.ValueConverter2.e(value);
    }

    public abstract DbProviderFactory ProviderFactory { get; }

    public abstract DbCommand CreateMetadataCommand();

    public abstract int InputCount { get; }

    /// <summary>
    /// SchemaOnly with KeyInfo makes the reader return column schema, including key information,
    /// without fetching rows, and TableDirect makes commandText a table name instead of SQL. The
    /// command and reader are disposed before the method returns, but this method neither opens nor
    /// closes the connection.
    /// </summary>
    public virtual DataTable ReadSchemaTable(string commandText, IDbConnection connection, bool isTableDirect)
    {
      DataTable dataTable = null;
      using (IDbCommand dbCommand = connection.CreateCommand())
      {
        dbCommand.CommandType = isTableDirect ? CommandType.TableDirect : CommandType.Text;
        dbCommand.CommandText = commandText;
        using (IDataReader dataReader = dbCommand.ExecuteReader(CommandBehavior.KeyInfo | CommandBehavior.SchemaOnly))
          dataTable = dataReader.GetSchemaTable();
      }
      return dataTable;
    }

    /// <summary>
    /// Round-trips the string through the provider's builder, which re-serializes it, and then
    /// masks or clears the keys the subclass picks. The caller's string itself is not changed.
    /// </summary>
    public string BuildConnectionString(string connectionString, bool mask)
    {
      DbConnectionStringBuilder connectionStringBuilder = this.ProviderFactory.CreateConnectionStringBuilder();
      connectionStringBuilder.ConnectionString = connectionString;
      this.MaskSensitiveValues(connectionStringBuilder, mask);
      return connectionStringBuilder.ConnectionString;
    }

    public abstract void MaskSensitiveValues(DbConnectionStringBuilder builder, bool mask);

    /// <summary>
    /// A key that is missing is left absent, not added. With mask true, a value "secret" becomes
    /// "******" of the same length; with mask false, the value becomes an empty string and the key
    /// stays present.
    /// </summary>
    protected void MaskValue(string key, DbConnectionStringBuilder builder, bool mask)
    {
      if (!builder.ContainsKey(key))
        return;
      if (mask)
      {
        builder[key] = (object) new string('*', builder[key].ToString().Length);
      }
      else
      {
        builder[key] = (object) string.Empty;
      }
    }

    public abstract void CopyFromConnectionManager(ConnectionManager connectionManager, DbConnectionStringBuilder builder);

    /// <summary>
    /// Reads the named property of the SSIS connection manager and stores its string form under
    /// key; a null property value leaves the builder as it was.
    /// </summary>
    protected void CopyPropertyValue(ConnectionManager connectionManager, DbConnectionStringBuilder builder, string propertyName, string key)
    {
      object connectionPropertyValue = connectionManager.Properties[propertyName].GetValue((object) connectionManager);
      if (connectionPropertyValue == null)
        return;
      builder[key] = (object) connectionPropertyValue.ToString();
    }

    /// <summary>
    /// Copies one value as a string; a null value in source skips the copy.
    /// </summary>
    protected void CopyKeyValue(DbConnectionStringBuilder source, DbConnectionStringBuilder destination, string key)
    {
      object obj = source[key];
      if (obj == null)
        return;
      destination[key] = (object) obj.ToString();
    }

    public abstract ConnectionControlBase CreateConnectionEditor();

    /// <summary>
    /// Null means valid; a subclass returns the message for the first problem it finds.
    /// </summary>
    public virtual string ValidateConnectionString(DbConnectionStringBuilder builder)
    {
      return (string) null;
    }

    /// <summary>
    /// The manager's InnerObject must be a CommonConnectionManager, or the cast throws
    /// InvalidCastException. The useTransaction flag is passed straight to GetLicense, and
    /// GetLicense's result is returned.
    /// </summary>
    public Devart.li.CommonConnection GetCommonConnection(ConnectionManager connectionManager, bool useTransaction = false)
    {
      Devart.SSIS.SqlShim.CommonConnectionManager commonConnectionManager = (Devart.SSIS.SqlShim.CommonConnectionManager) connectionManager.InnerObject;
      return commonConnectionManager.GetLicense(useTransaction);
    }

    /// <summary>
    /// Empty hook that a subclass can override to act on a connection that has just been opened.
    /// </summary>
    public virtual void OnConnectionOpened(DbConnection connection)
    {
    }

    public abstract string ProviderShortName { get; }

    public abstract Icon ConnectionManagerIcon();

    public abstract Icon SourceIcon();

    public abstract Icon LookupIcon();

    /// <summary>
    /// Throws unless overridden. It belongs with HostName and CompleteAuthorization, all tied to
    /// IsOAuthEnabled, which is false here.
    /// </summary>
    public virtual string GetAuthorizationUrl(DbConnectionStringBuilder builder, out Dictionary<string, string> parameters)
    {
      throw new NotSupportedException();
    }

    public virtual string HostName
    {
      get { throw new NotSupportedException(); }
    }

    public virtual string CompleteAuthorization(DbConnectionStringBuilder builder, string redirectedUrl, Dictionary<string, string> parameters)
    {
      throw new NotSupportedException();
    }

    public virtual bool IsOAuthEnabled
    {
      get { return false; }
    }

    public abstract string ComponentNamePrefix { get; }

    public abstract string ComponentClassId { get; }

    /// <summary>
    /// False by default.
    /// </summary>
    public virtual bool RequiresWebAuthentication
    {
      get { return false; }
    }
  }
}

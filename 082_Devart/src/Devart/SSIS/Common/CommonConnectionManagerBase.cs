/*
 * Abstract helper that each provider-specific SSIS integration derives from to supply names,
 * icons, a provider factory, command settings and the way credentials are hidden. It also holds
 * the shared user-facing message texts, many of them format strings. BuildConnectionString parses
 * a connection string with the provider's own builder, lets ApplySecurityMask hide or blank the
 * secret keywords, and returns the rewritten string. PasswordReplacement, CopyProperty and
 * CopyBuilderValue are the building blocks for those masking and copying steps. The OAuth members
 * default to NotSupportedException, and the feature flags default to off.
 */
using System;
using System.Collections.Generic;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.SSIS.Common.Design;
using Devart.Licensing;
using Devart.SSIS.SqlShim;
using Devart.Data;

namespace Devart.SSIS.Common
{
  internal abstract class CommonConnectionManagerBase
  {
    /// <summary>
    /// Texts with {0} and {1} placeholders need that many arguments when formatted. For example,
    /// CONNECTION_MANAGER_TYPE_ERROR_FORMAT needs the two-argument FormatString, because the
    /// one-argument overload makes string.Format throw FormatException on {1}.
    /// </summary>
    public const string SourceEditorTitleFormat = "Devart {0} Source Editor";
    public const string ConnectionManagerPrompt = "Please select а {0} connection manager.";
    public const string TEST_SUCCESSFUL_MESSAGE = "Test connection succeeded.";
    public const string PROPERTY_NAME_DESIGNTIME_OBJECT = "DesignObject";
    public const string PROPERTY_NAME_PASSWORD = "Password";
    public const string CONNECTION_STRING_PROPERTY_NAME = "ConnectionString";
    public const string PROPERTY_NAME_TABLE_NAME = "TableName";
    public const string PROPERTY_DESCRIPTION_TABLE_NAME = "The name of the database object to copy data into.";
    public const string INPUT_NAME = "input";
    public const string DESTINATION_TASK_CATEGORY = "Insert operation";
    public const string DESTINATION_TASK_ERROR_OUTPUT_NAME = "Error Output";
    public const string PROPERTY_NAME_OPERATION = "Operation";
    public const string PROPERTY_DESCRIPTION_DESTINATION_OPERATION = "Destination operation";
    public const string SOURCE_TASK_OUTPUT_NAME = "Output";
    public const string PROPERTY_NAME_COMMAND_TIMEOUT = "CommandTimeout";
    public const string PROPERTY_DESCRIPTION_COMMAND_TIMEOUT = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
    public const string PROPERTY_NAME_SQL_STATEMENT = "SelectStatement";
    public const string PROPERTY_DESCRIPTION_SQL_STATEMENT_FORMAT = "Specifies the SQL statement used by the component to extract data from {0}.";
    public const string SOURCE_TASK_SOURCE_OUTPUT_NAME = "Source Output";
    public const string FIELD_NAME_ERROR_DESCRIPTION = "ErrorDescription";
    public const string BROWSABLE_ATTRIBUTE_ERROR_MESSAGE = "NOTBROWSABLE";
    public const string CONNECTION_TEST_ERROR = "Test connection failed: {0}.";
    public const string InvalidXmlElement = "Persisted element is not of type {0}.";
    public const string NoUserNameSpecified = "No user name specified.";
    public const string NoPasswordSpecified = "No login password specified.";
    public const string NoSecurityTokenSpecified = "No security token specified.";
    public const string NoServerSpecified = "No Server specified.";
    public const string NoTableNameSpecified = "The name of the database object is not specified.";
    public const string VALIDATE_ERROR_MESSAGE = "An error occurred with the following error message: \"{0}\"";
    public const string CONNECTION_MANAGER_UNASSIGNED_MESSAGE_FORMAT = "A connection manager has not been assigned to the {0}.";
    public const string CONNECTION_MANAGER_TYPE_ERROR_FORMAT = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string INPUT_NUMBER_ERROR_FORMAT = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string INPUT_COLUMN_NUMBER_ERROR_FORMAT = "The number of input columns for {0} cannot be zero.";
    public const string GET_EXTERNAL_METADATA_COLUMN_ERROR_FORMAT = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string EXTERNAL_METADATA_COLUMNS_COUNT_ERROR_FORMAT = "The {0} is mapped to an external metadata column that does not exist.";
    public const string EXTERNAL_METADATA_COLUMN_NUMBER_ERROR_FORMAT = "The number of external metadata columns for {0} cannot be zero.";
    public const string DATASOURCE_NO_WORK_OFFLINE_ERROR = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string UNSUPPORTED_DATATYPE_ERROR = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    public const string LOADER_EXCEPTION_MESSAGE = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";
    public const string INITIALIZE_EXCEPTION_MESSAGE = "An exception has occured during initialization: {0}";
    public const string MISSING_COLUMN = "Cannot find the column with LineageID {0} in input buffer.";
    public const string NULL_COLUMN_EXTERNAL_METADATA_MAPPING = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string NO_SQLSTATEMENT_ERROR_MESSAGE = "The SQL statement is not specified.";
    public const string INVALID_RESULTS_ERROR_MESSAGE = "Loader returned invalid number of results.";
    public const string CONNECTION_NOT_FOUND = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RUNTIMECONNECTION_NOT_FOUND = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string ACQUIRE_CONNECTION_ERROR = "Cannot acquire a {0} connection from the run-time connection manager.";
    public const string METADATA_NOT_IN_SYNC = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";
    public const string MISSING_DB_COLUMN = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";
    public const string MISSING_INPUT_COLUMN = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

    /// <summary>
    /// Members every concrete helper must supply: identifying names here, then the editor and
    /// component UI factories.
    /// </summary>
    public abstract string GetManagerName();
    public abstract string GetProviderName();
    public abstract string GetManagerDisplayName();

    public abstract ComponentEditor CreateEditor();

    public abstract ComponentUi CreateComponentUi(System.IServiceProvider serviceProvider, IDTSComponentMetaData100 metaData, Variables variables, Connections connections, bool flag);

    /// <summary>
    /// Thin wrappers over string.Format, which formats with the current culture.
    /// </summary>
    public static string FormatString(string format, string arg0)
    {
      return string.Format(format, arg0);
    }

    public static string FormatString(string format, string arg0, string arg1)
    {
      return string.Format(format, arg0, arg1);
    }

    /// <summary>
    /// Defaults for subclasses to override: editable, no metadata or transaction support, no
    /// connection string summary, and no action after a connection opens.
    /// </summary>
    public virtual bool IsReadOnly()
    {
      return false;
    }
    /// <summary>
    /// Masking and unmasking delegate to SqlShimHelper's identifier quoting and unquoting.
    /// </summary>
    public virtual string MaskValue(string value)
    {
      return SqlShimHelper.QuoteIdentifier(value);
    }
    public virtual string UnmaskValue(string value)
    {
      return SqlShimHelper.UnquoteIdentifier(value);
    }
    /// <summary>
    /// Reads only column metadata: SchemaOnly requests no rows and KeyInfo requests key column
    /// details. With tableDirect the text is treated as a table name under CommandType.TableDirect,
    /// otherwise as a query. The command and the reader are both disposed before the schema table
    /// is returned.
    /// </summary>
    public virtual DataTable GetSchemaTable(string commandText, IDbConnection connection, bool tableDirect)
    {
      DataTable result = null;
      using (var command = connection.CreateCommand())
      {
        command.CommandType = tableDirect ? CommandType.TableDirect : CommandType.Text;
        command.CommandText = commandText;
        using (var reader = command.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          result = reader.GetSchemaTable();
        }
      }
      return result;
    }
    public abstract void GetColumnInfo(out string name, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dataType, out int length, out int precision, out int scale, out int codePage, DataRow schemaRow);

    /// <summary>
    /// Round trip through the provider's own builder. The result is the builder's serialization
    /// rather than the input text. If ApplySecurityMask uses PasswordReplacement, a secret "abc"
    /// becomes "***" with mask true and an empty value with mask false.
    /// </summary>
    public string BuildConnectionString(string connectionString, bool mask)
    {
      var builder = GetProviderFactory().CreateConnectionStringBuilder();
      builder.ConnectionString = connectionString;
      ApplySecurityMask(builder, mask);
      return builder.ConnectionString;
    }

    public abstract DbProviderFactory GetProviderFactory();

    public abstract DbCommand CreateCommand();

    public abstract int GetCommandTimeout();

    public abstract void ApplySecurityMask(DbConnectionStringBuilder builder, bool mask);

    public abstract void CopySettingsFromManager(ConnectionManager connectionManager, DbConnectionStringBuilder builder);

    /// <summary>
    /// Does nothing when the keyword is absent. With mask, the value becomes asterisks of equal
    /// length ("secret" gives "******"), so its length stays visible. Without mask, it becomes an
    /// empty string.
    /// </summary>
    protected void PasswordReplacement(string keyword, DbConnectionStringBuilder builder, bool mask)
    {
      if (builder.ContainsKey(keyword))
        if (mask)
          builder[keyword] = new string('*', builder[keyword].ToString().Length);
        else
          builder[keyword] = string.Empty;
    }

    /// <summary>
    /// Reads the named property through the connection manager's IDTSPropertiesProvider and writes
    /// its text under keyword. A null value leaves whatever the builder already holds.
    /// </summary>
    protected void CopyProperty(ConnectionManager connectionManager, DbConnectionStringBuilder builder, string propertyName, string keyword)
    {
      object value = ((IDTSPropertiesProvider)connectionManager).Properties[propertyName].GetValue(connectionManager);
      if (value != null)
        builder[keyword] = value.ToString();
    }

    /// <summary>
    /// Copies one keyword between builders as text; a null source value leaves the target
    /// unchanged.
    /// </summary>
    protected void CopyBuilderValue(DbConnectionStringBuilder source, DbConnectionStringBuilder target, string keyword)
    {
      object value = source[keyword];
      if (value != null) target[keyword] = value.ToString();
    }

    public virtual string GetConnectionStringSummary(DbConnectionStringBuilder builder)
    {
      return null;
    }

    /// <summary>
    /// InnerObject must be a CommonConnectionManager, otherwise the cast throws
    /// InvalidCastException. The license result is cached there, and refresh true forces a new
    /// evaluation.
    /// </summary>
    public LicenseInfo GetLicenseInfo(ConnectionManager connectionManager, bool refresh = false)
    {
      return ((CommonConnectionManager)connectionManager.InnerObject).GetLicenseChecker(refresh);
    }

    public virtual void OnConnectionOpened(DbConnection connection)
    {
    }

    /// <summary>
    /// The three OAuth sign-in members throw NotSupportedException unless a subclass overrides
    /// them, so starting the flow for a provider without OAuth support raises an exception.
    /// </summary>
    public virtual string BuildAuthorizationUrl(DbConnectionStringBuilder builder, out Dictionary<string, string> parameters)
    {
      throw new NotSupportedException();
    }
    public virtual string GetRedirectHost()
    {
      throw new NotSupportedException();
    }
    public virtual string ExchangeAuthorizationCode(DbConnectionStringBuilder builder, string query, Dictionary<string, string> parameters)
    {
      throw new NotSupportedException();
    }
    public abstract string GetProviderDisplayName();

    public abstract Icon GetConnectionManagerIcon();
    public abstract Icon GetSourceIcon();
    public abstract Icon GetLookupIcon();

    public abstract string GetComponentPrefix();

    public abstract string GetComponentClassId();

    public virtual bool SupportsMetadata()
    {
      return false;
    }

    public virtual bool SupportsTransactions()
    {
      return false;
    }
  }
}

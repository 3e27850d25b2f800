/*
 * Declares the per-provider description that the connection-manager and data-flow code consult. It
 * holds the user-facing message texts and property keys, plus abstract members for names, icons,
 * commands, editors and column metadata. Shared helpers mask secrets in a connection string, copy
 * values between a connection manager and a builder, and read a query's schema.
 * BuildConnectionString combines the abstract factory and masking hooks: a subclass supplies
 * GetProviderFactory and ApplySecurityMasking, and this class parses, masks and re-serialises.
 */
using System;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.Data;
using Devart.li;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.Common
{

  internal abstract class ComponentDescriptor
	{
	#region Messages and property names

		/// <summary>
		/// Strings ending in Format carry placeholders and are meant for FormatMessage or
		/// string.Format. The others are used as they stand.
		/// </summary>
		public const string SourceEditorTitleFormat = "Devart {0} Source Editor";
		public const string SelectConnectionManagerMessage = "Please select а {0} connection manager.";
		public const string TestConnectionSucceededMessage = "Test connection succeeded.";
		public const string DesignObjectKey = "DesignObject";
		public const string PasswordKey = "Password";
		public const string ConnectionStringKey = "ConnectionString";
		public const string TableNameKey = "TableName";
		public const string TableNameDescription = "The name of the database object to copy data into.";
		public const string InputName = "input";
		public const string InsertOperationName = "Insert operation";
		public const string ErrorOutputName = "Error Output";
		public const string OperationKey = "Operation";
		public const string DestinationOperationName = "Destination operation";
		public const string OutputName = "Output";
		public const string CommandTimeoutKey = "CommandTimeout";
		public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
		public const string SelectStatementKey = "SelectStatement";
		public const string SelectStatementDescriptionFormat = "Specifies the SQL statement used by the component to extract data from {0}.";
		public const string SourceOutputName = "Source Output";
		public const string ErrorDescriptionKey = "ErrorDescription";
		public const string NotBrowsableKey = "NOTBROWSABLE";
		public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
		public const string PersistedElementTypeFormat = "Persisted element is not of type {0}.";
		public const string NoUserNameMessage = "No user name specified.";
		public const string NoPasswordMessage = "No login password specified.";
		public const string NoSecurityTokenMessage = "No security token specified.";
		public const string NoServerMessage = "No Server specified.";
		public const string NoTableNameMessage = "The name of the database object is not specified.";
		public const string ErrorMessageFormat = "An error occurred with the following error message: \"{0}\"";
		public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";
		public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
		public const string InvalidInputCountFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
		public const string ZeroInputColumnsFormat = "The number of input columns for {0} cannot be zero.";
		public const string SchemaRetrievalFailedFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";
		public const string UnmappedExternalColumnFormat = "The {0} is mapped to an external metadata column that does not exist.";
		public const string ZeroExternalColumnsFormat = "The number of external metadata columns for {0} cannot be zero.";
		public const string NoConnectionMetadataMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
		public const string UnsupportedDataTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
		public const string DataProcessingErrorFormat = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";
		public const string InitializationErrorFormat = "An exception has occured during initialization: {0}";
		public const string LineageColumnNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
		public const string InvalidExternalColumnMappingMessage = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
		public const string NoSqlStatementMessage = "The SQL statement is not specified.";
		public const string InvalidLoaderResultCountMessage = "Loader returned invalid number of results.";
		public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
		public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
		public const string AcquireConnectionFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";
		public const string ColumnOutOfSyncFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";
		public const string MissingDestinationColumnFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";
		public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

	#endregion

		protected ComponentDescriptor()
		{
		}

	#region Public methods 

		public abstract ComponentEditor CreateComponentEditor(
			System.IServiceProvider serviceProvider,
			IDTSComponentMetaData100 metadata,
			Variables variables,
			Connections connections,
			bool designTime);

		public abstract void GetColumnMetadata(
			out string columnName,
			out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType dtsType,
			out int length,
			out int precision,
			out int scale,
			out int codePage,
			DataRow dbRow);

		/// <summary>
		/// Both overloads are plain string.Format calls. A format with more placeholders than
		/// arguments throws FormatException.
		/// </summary>
		public static string FormatMessage(string format, string arg)
		{
			return string.Format(format, arg);
		}

		public static string FormatMessage(string format, string arg1, string arg2)
		{
			return string.Format(format, arg1, arg2);
		}

		/// <summary>
		/// A missing key is left alone. With hidePassword the value is replaced by asterisks of the
		/// same length, so "secret" becomes "******". Without it the value becomes an empty string.
		/// </summary>
		protected void MaskProperty(string propertyName, DbConnectionStringBuilder builder, bool hidePassword)
		{
			if (builder.ContainsKey(propertyName))
			{
				if (hidePassword)
				{
					builder[propertyName] = new string('*', builder[propertyName].ToString().Length);
				}
				else
				{
					builder[propertyName] = string.Empty;
				}
			}
		}

		protected void CopyProperty(ConnectionManager manager, DbConnectionStringBuilder targetBuilder, string propertyName, string paramName)
		{
			// The property is read through the manager's Properties collection by name. A null
			// value leaves the target key unchanged rather than clearing it.
			object value = manager.Properties[propertyName].GetValue(manager);
			if (value != null)
				targetBuilder[paramName] = value.ToString();
		}

		protected void CopyKeyword(DbConnectionStringBuilder sourceBuilder, DbConnectionStringBuilder targetBuilder, string paramName)
		{
			// Only non-null source values are copied, and they are always stored as text.
			object sourceValue = sourceBuilder[paramName];
			if (sourceValue != null)
				targetBuilder[paramName] = sourceValue.ToString();
		}

		#endregion

		#region Provider functions

		public abstract string GetConnectionManagerName();

		public abstract string GetConnectionType();

		public abstract string GetConnectionDisplayName();

		public abstract DbProviderFactory GetProviderFactory();

		//Creates an instance of the provider command object for the data source.
		public abstract DbCommand CreateDbCommand();

		public abstract int GetComponentVersion();

		public abstract void ApplySecurityMasking(DbConnectionStringBuilder builder, bool hidePassword);

		public abstract void CopyConnectionProperties(ConnectionManager manager, DbConnectionStringBuilder builder);

		public abstract ConnectionControl CreateDesigner();

		public abstract string GetShortName();

		public abstract Icon GetConnectionIcon();

		public abstract Icon GetSourceIcon();

		public abstract Icon GetLookupIcon();

		public abstract string GetComponentPrefix();

		public abstract string GetClassId();

		public virtual bool IsSecureConnection()
		{
			return false;
		}

		/// <summary>
		/// Parses the old string into a fresh builder from this provider's factory, so the caller's
		/// string is never modified. The subclass then masks secrets and the result is
		/// re-serialised. Keyword order and spelling in the output follow the builder, not the
		/// input.
		/// </summary>
		public string BuildConnectionString(string oldConnectionString, bool hidePassword)
		{
			DbConnectionStringBuilder builder = GetProviderFactory().CreateConnectionStringBuilder();
			builder.ConnectionString = oldConnectionString;
			ApplySecurityMasking(builder, hidePassword);
			return builder.ConnectionString;
		}

		public virtual string QuoteName(string column)
		{
			return Quoter.EscapeColumnIdentifier(column);
		}

		public virtual string QuoteValue(string tableName)
		{
			return Quoter.EscapeTableIdentifier(tableName);
		}

		/// <summary>
		/// TableDirect is used when a table name is given and Text for a query. SchemaOnly together
		/// with KeyInfo asks for column and key metadata without fetching rows. Command and reader
		/// are both disposed, but the connection is left open for the caller.
		/// </summary>
		public virtual DataTable GetQuerySchema(string commandOrTableName, System.Data.IDbConnection connection, bool isTableName)
		{
			DataTable schemaTable = null;

			using (System.Data.IDbCommand cmd = connection.CreateCommand())
			{
				cmd.CommandType = isTableName ? System.Data.CommandType.TableDirect : System.Data.CommandType.Text;
				cmd.CommandText = commandOrTableName;

				using (System.Data.IDataReader reader = cmd.ExecuteReader(System.Data.CommandBehavior.SchemaOnly | System.Data.CommandBehavior.KeyInfo))
				{
					schemaTable = reader.GetSchemaTable();
				}
			}

			return schemaTable;
		}

		public virtual string GetDisplayName(DbConnectionStringBuilder builder)
		{
			return null;
		}

		public virtual void OnConnectionOpened(DbConnection connection)
		{
		}

	  /// <summary>
	  /// Assumes the manager's InnerObject is a CommonConnectionManager, otherwise the cast throws.
	  /// The license is cached there, and refresh forces a new lookup.
	  /// </summary>
	  public LicenseInfo GetLicense(ConnectionManager connectionManager, bool refresh = false)
		{
			CommonConnectionManager connMgr = (CommonConnectionManager)connectionManager.InnerObject;
			return connMgr.GetLicense(refresh);
		}

		/// <summary>
		/// These two default to false. Providers that support custom queries or batch loading
		/// override them.
		/// </summary>
		public virtual bool SupportsCustomQuery()
		{
			return false;
		}

		public virtual bool SupportsBatchLoad()
		{
			return false;
		}

		#endregion
	}
}

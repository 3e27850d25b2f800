/*
 * Provides the shared base for the product's SSIS components and a localized description
 * attribute. Subclasses supply the provider factory, icons, captions, editor and connection rules,
 * while the base holds the message texts, reads schema metadata with a schema-only reader, and
 * rebuilds or masks connection strings through the provider's builder. BuildConnectionString
 * depends on the subclass's ProviderFactory and ApplyConnectionOptions. The attribute locates
 * embedded string resources once per process in its first constructor call. Its Description getter
 * swaps the key text for the resource text on first read.
 */
using System;
using System.ComponentModel;
using System.Data;
using System.Data.Common;
using System.Drawing;
using System.Runtime.CompilerServices;
using Devart.Data;
using Devart.SSIS.Common.Design;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Runtime;


namespace Devart.SSIS.Common
{
  /// <summary>
  /// Abstract base that every concrete component description derives from; the non-abstract members
  /// give defaults that subclasses may override.
  /// </summary>
  internal abstract class SsisComponentBase
  {
    /// <summary>
    /// Message and property-name texts. Every name ending in Format carries {0} or {0}/{1}
    /// placeholders meant to be filled through FormatMessage.
    /// </summary>
    public const string EditorTitleFormat = "Devart {0} Source Editor";
    public const string ConnectionManagerPrompt = "Please select а {0} connection manager.";
    public const string TestConnectionSucceeded = "Test connection succeeded.";
    public const string DesignObjectKey = "DesignObject";
    public const string PasswordProperty = "Password";
    public const string ConnectionStringProperty = "ConnectionString";
    public const string TableNameProperty = "TableName";
    public const string TableNameDescription = "The name of the database object to copy data into.";
    public const string InputName = "input";
    public const string InsertOperationName = "Insert operation";
    public const string ErrorOutputName = "Error Output";
    public const string OperationName = "Operation";
    public const string DestinationOperationName = "Destination operation";
    public const string OutputName = "Output";
    public const string CommandTimeoutProperty = "CommandTimeout";
    public const string CommandTimeoutDescription = "The number of seconds before a command times out. A value of 0 indicates an infinite time-out.";
    public const string SelectStatementProperty = "SelectStatement";
    public const string SelectStatementDescription = "Specifies the SQL statement used by the component to extract data from {0}.";
    public const string SourceOutputName = "Source Output";
    public const string ErrorDescriptionProperty = "ErrorDescription";
    public const string NotBrowsableFlag = "NOTBROWSABLE";
    public const string TestConnectionFailedFormat = "Test connection failed: {0}.";
    public const string PersistedTypeMismatchFormat = "Persisted element is not of type {0}.";
    public const string NoUserNameMessage = "No user name specified.";
    public const string NoPasswordMessage = "No login password specified.";
    public const string NoSecurityTokenMessage = "No security token specified.";
    public const string NoServerMessage = "No Server specified.";
    public const string ObjectNameNotSpecifiedMessage = "The name of the database object is not specified.";
    public const string ErrorOccurredFormat = "An error occurred with the following error message: \"{0}\"";
    public const string ConnectionManagerNotAssignedFormat = "A connection manager has not been assigned to the {0}.";
    public const string UnsupportedConnectionManagerFormat = "Unsupported connection manager type '{0}'. Only \"{1}\" connection managers are supported.";
    public const string InputCountIncorrectFormat = "The number of inputs is incorrect. There must be exactly {0} inputs.";
    public const string InputColumnsZeroFormat = "The number of input columns for {0} cannot be zero.";
    public const string SchemaFailureFormat = "Failed to get the schema from data source. Detailed error messages are: {0}";
    public const string ExternalColumnMissingFormat = "The {0} is mapped to an external metadata column that does not exist.";
    public const string ExternalMetadataZeroFormat = "The number of external metadata columns for {0} cannot be zero.";
    public const string NoConnectionMessage = "An error occurred due to no connection. A connection is required when requesting metadata.\r\n If you are working offline, uncheck Work Offline on the SSIS menu to enable the connection.";
    public const string UnsupportedColumnTypeFormat = "The data type \"{0}\" of the column \"{1}\" is not supported for the current component.";
    public const string ProcessingExceptionFormat = "An exception has occured during data processing, the message returned from the provider is:\r\n{0}";
    public const string InitializationExceptionFormat = "An exception has occured during initialization: {0}";
    public const string LineageIdNotFoundFormat = "Cannot find the column with LineageID {0} in input buffer.";
    public const string ExternalMetadataMappingInvalid = "The external metadata column mapping is not valid. The external metadata column ID cannot be zero.";
    public const string SqlStatementNotSpecified = "The SQL statement is not specified.";
    public const string LoaderInvalidResultCount = "Loader returned invalid number of results.";
    public const string ConnectionNotFoundFormat = "The connection \"{0}\" cannot be found. Verify that the connection manager has a connection with this name.";
    public const string RuntimeConnectionNotFoundFormat = "The runtime connection manager with the ID \"{0}\" cannot be found. Verify that the connection manager collection has a connection manager with that ID.";
    public const string AcquireConnectionFailedFormat = "Cannot acquire a {0} connection from the run-time connection manager.";
    public const string OutOfSyncFormat = "The {0} has been out of synchronization with the database column.\r\nThe latest column has {1}.\r\nUse advanced editor to refresh available destination columns.";
    public const string DestinationMissingFormat = "The {0} does not exist in the database. It may have been removed or renamed.\r\nUse Advanced Editor to refresh the available destination columns if needed.";
    public const string NewColumnAddedFormat = "A new column with name {0} has been added to the external database table. Use advanced editor to refresh available destination columns if needed.";

    /// <summary>
    /// Fills a one-placeholder text, e.g. FormatMessage(TestConnectionFailedFormat, "timeout")
    /// gives "Test connection failed: timeout.".
    /// </summary>
    public static string FormatMessage(string A_0, string A_1)
    {
      return string.Format(A_0, (object)A_1);
    }

    /// <summary>
    /// Two-placeholder variant, used for texts such as UnsupportedConnectionManagerFormat,
    /// UnsupportedColumnTypeFormat and OutOfSyncFormat.
    /// </summary>
    public static string FormatMessage(string A_0, string A_1, string A_2)
    {
      return string.Format(A_0, (object)A_1, (object)A_2);
    }

    [SpecialName]
    public abstract string ComponentClassName();

    [SpecialName]
    public abstract string EditorCaption();

    [SpecialName]
    public abstract string DesignerTitle();

    /// <summary>
    /// Defaults to false, so a subclass must override it to report support.
    /// </summary>
    [SpecialName]
    public virtual bool IsSupported()
    {
      return false;
    }

    /// <summary>
    /// Quoting and unquoting delegate to StringQuoter; override both together so they stay inverse
    /// for a given provider.
    /// </summary>
    public virtual string FormatIdentifier(string A_0)
    {
      return StringQuoter.AddDelimiters(A_0);
    }

    public virtual string NormalizeName(string A_0)
    {
      return StringQuoter.RemoveDelimiters(A_0);
    }

    /// <summary>
    /// Get schema (meta-data) information on the database object.</summary>
    public virtual DataTable GetSchemaTable(string A_0, IDbConnection A_1, bool A_2)
    {
      // Stays null only if the reader returns no schema table; command and reader are disposed
      // before returning.
      DataTable result = null;
      using (IDbCommand cmd = A_1.CreateCommand())
      {
        // With the flag set, A_0 is treated as a table name and read directly; otherwise it is run
        // as SQL text.
        cmd.CommandType = A_2 ? CommandType.TableDirect : CommandType.Text;
        cmd.CommandText = A_0;
        // SchemaOnly returns column metadata without fetching rows, and KeyInfo adds key and
        // base-table columns to the schema table.
        using (IDataReader reader = cmd.ExecuteReader(CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo))
        {
          result = reader.GetSchemaTable();
        }
      }
      return result;
    }

    public string BuildConnectionString(string A_0, bool A_1)
    {
      // Parsing into the provider's own builder lets ApplyConnectionOptions set provider keywords
      // before the string is serialized again.
      DbConnectionStringBuilder connectionStringBuilder = this.ProviderFactory().CreateConnectionStringBuilder();
      connectionStringBuilder.ConnectionString = A_0;
      this.ApplyConnectionOptions(connectionStringBuilder, A_1);
      // The returned text is the builder's re-serialization, so key order and quoting may differ
      // from A_0.
      return connectionStringBuilder.ConnectionString;
    }

    /// <summary>
    /// Does nothing when the key is absent. With A_2 true the value is replaced by asterisks of the
    /// same length, so "secret" becomes "******"; otherwise it becomes an empty string.
    /// </summary>
    protected void MaskSecretValue(string A_0, DbConnectionStringBuilder A_1, bool A_2)
    {
      if (!A_1.ContainsKey(A_0))
        return;
      if (A_2)
        A_1[A_0] = (object)new string('*', A_1[A_0].ToString().Length);
      else
        A_1[A_0] = (object)string.Empty;
    }

    /// <summary>
    /// Reads connection-manager property A_2 and stores its string form under builder key A_3; a
    /// null value leaves the builder untouched.
    /// </summary>
    protected void CopyConnectionManagerProperty(ConnectionManager A_0, DbConnectionStringBuilder A_1, string A_2, string A_3)
    {
      object obj = A_0.Properties[(object)A_2].GetValue((object)A_0);
      if (obj == null)
        return;
      A_1[A_3] = (object)obj.ToString();
    }

    /// <summary>
    /// Copies key A_2 as a string from builder A_0 to builder A_1, skipping null values.
    /// </summary>
    protected void CopyBuilderValue(DbConnectionStringBuilder A_0, DbConnectionStringBuilder A_1, string A_2)
    {
      object obj = (object)A_0[A_2];
      if (obj == null)
        return;
      A_1[A_2] = (object)obj.ToString();
    }

    /// <summary>
    /// Base default returns null; subclasses override it to pull a server name from the builder.
    /// </summary>
    public virtual string GetServerName(DbConnectionStringBuilder A_0)
    {
      return (string)null;
    }

    public Devart.li.ProductLicense GetCommonConnection(ConnectionManager A_0, bool A_1 = false)
    {
      // The connection manager's inner object must be a CommonConnectionManager, or the cast
      // throws InvalidCastException.
      CommonConnectionManager innerObject = (CommonConnectionManager)A_0.InnerObject;
      return innerObject.GetProductLicense(A_1);
    }

    /// <summary>
    /// Hook called with an opened connection; the base version does nothing.
    /// </summary>
    public virtual void OnConnectionOpened(DbConnection A_0)
    {
    }

    /// <summary>
    /// Both capabilities default to false.
    /// </summary>
    [SpecialName]
    public virtual bool AllowsCustomQuery()
    {
      return false;
    }

    [SpecialName]
    public virtual bool RequiresDatabaseName()
    {
      return false;
    }

    /// <summary>
    /// Builds the design-time editor for the component metadata, with the package variables and
    /// connections.
    /// </summary>
    public abstract IEditorManager CreateEditor(IServiceProvider A_0, Microsoft.SqlServer.Dts.Pipeline.Wrapper.IDTSComponentMetaData100 A_1, Microsoft.SqlServer.Dts.Runtime.Variables A_2, Microsoft.SqlServer.Dts.Runtime.Connections A_3, bool A_4);

    /// <summary>
    /// Fills a column name, an SSIS data type and four integers from one schema row, such as a row
    /// of the table GetSchemaTable returns.
    /// </summary>
    public abstract void ReadColumnMetadata(out string A_0, out Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType A_1, out int A_2, out int A_3, out int A_4, out int A_5, DataRow A_6);

    /// <summary>
    /// Supplies the builder used by BuildConnectionString.
    /// </summary>
    [SpecialName]
    public abstract DbProviderFactory ProviderFactory();

    public abstract DbCommand CreateCommand();

    [SpecialName]
    public abstract int DefaultTimeoutSeconds();

    /// <summary>
    /// Applies provider options to the parsed builder; BuildConnectionString passes its flag
    /// through unchanged.
    /// </summary>
    public abstract void ApplyConnectionOptions(DbConnectionStringBuilder A_0, bool A_1);

    /// <summary>
    /// Transfers connection-manager settings into a builder, for example via
    /// CopyConnectionManagerProperty.
    /// </summary>
    public abstract void ApplyConnectionManagerProperties(ConnectionManager A_0, DbConnectionStringBuilder A_1);

    public abstract Devart.SSIS.Common.Design.IComponentDesigner CreateDesignSettings();

    [SpecialName]
    public abstract string ComponentCaption();

    public abstract Icon LargeIcon();

    public abstract Icon SmallIcon();

    public abstract Icon ToolboxIcon();

    [SpecialName]
    public abstract string DefaultComponentName();

    [SpecialName]
    public abstract string ComponentTypeName();

    protected SsisComponentBase()
    {
    }
  }
}
namespace Devart.SSIS.Attributes
{
  /// <summary>
  /// Resource description attribute for SSIS components properties.
  /// </summary>
  [AttributeUsage(AttributeTargets.Class | AttributeTargets.Property | AttributeTargets.Event)]
  sealed internal class ResDescriptionAttribute : DescriptionAttribute
  {
    /// <summary>
    /// Static state shared by every instance in the process: the resource managers are looked up
    /// only in the first constructor call. Either manager stays null when its resource is not
    /// embedded.
    /// </summary>
    private static bool managersCreated = false;
    private static System.Resources.ResourceManager strings;
    private static System.Resources.ResourceManager sfStrings;
    /// <summary>
    /// Per instance; true once the description lookup has run, so it runs at most once.
    /// </summary>
    private bool replaced;

    /// <summary>
    /// Constructs resource description attribute.
    /// </summary>
    /// <param name="description">Attribute description.</param>
    public ResDescriptionAttribute(string description) : base(description)
    {
      if (!managersCreated)
      {
        System.Reflection.Assembly dll = System.Reflection.Assembly.GetExecutingAssembly();
        string dllName = dll.FullName;
        // Keeps only the simple assembly name, the part of FullName before the first comma.
        dllName = dllName.Substring(0, dllName.IndexOf(","));
        string[] parts = new string[] { ".110", ".120", ".130", ".140" };
        for (int i = 0; i < parts.Length; i++)
        {
          // Matching uses the upper-cased name, but removal works on the original, so the indexes
          // line up only while upper-casing keeps the length.
          int index = dllName.ToUpper().IndexOf(parts[i], 0);
          if (index != -1)
            dllName = dllName.Remove(index, parts[i].Length - 1);
        }
        // Always drops the final character of the name before building the resource names.
        dllName = dllName.Substring(0, dllName.Length - 1);
        // A manager is created only when its .resources entry exists, so GetString is never called
        // on a missing resource.
        if (dll.GetManifestResourceInfo(dllName + ".Properties.Strings.resources") != null)
          strings = new System.Resources.ResourceManager(dllName + ".Properties.Strings", dll);
        if (dll.GetManifestResourceInfo(dllName + ".Strings.resources") != null)
          sfStrings = new System.Resources.ResourceManager(dllName + ".Strings", dll);
        managersCreated = true;
      }
    }

    /// <summary>
    /// Retrieves attribute text description from resources.
    /// </summary>
    public override string Description
    {
      // The description text from the constructor is used as the resource key.
      get
      {
        if (!replaced)
        {
          // The flag is set before the lookup, so a failed lookup is not retried on later reads.
          replaced = true;
          string resDescription = null;
          if (strings != null)
            resDescription = strings.GetString(base.Description);
          if (resDescription == null && sfStrings != null)
            resDescription = sfStrings.GetString(base.Description);
          // Setting DescriptionValue makes base.Description return the resource text; with no
          // match, the key text is kept.
          if (resDescription != null)
            DescriptionValue = resDescription;
        }
        return base.Description;
      }
    }
  }
}

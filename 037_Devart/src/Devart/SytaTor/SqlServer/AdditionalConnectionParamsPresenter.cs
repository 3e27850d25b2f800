/*
 * Edits the extra connection-string keywords that sit outside the standard connection fields, and
 * registers a document categories options page bound to the SQL provider's container.
 * LoadParameters copies a connection string into the editor minus a fixed set of standard keys.
 * SetParameters later writes the editor text back: it first removes every key named in the
 * previous text, then adds each key from the current text through AddParameter. AddParameter turns
 * provider errors into readable ArgumentExceptions, with a hint of valid values from the
 * dictionary built at construction. SetParameters then rewraps those as MessageException.
 */
namespace Devart.SytaTor.SqlServer
{
    using Devart.Data.SqlServer;
    using Devart.SytaTor;
    using Devart.Shell;
    using Devart.Shell.Common;
    using System;
    using System.Collections.Generic;
    using System.Data.Common;
    using System.Text;
    
    /// <summary>
    /// The attributes carry the page's id, order, category, resource type and feature; the
    /// constructor's only job is to bind the inherited page to the SQL provider's container id.
    /// </summary>
    [OptionPageAttribute(Id = "EnvDocumentCategories", Order = 20, Category = "Documents", Name = "OptionsForm_ProviderCategories", Resource = typeof(ShellSR), Feature = "DocumentCategoriesOptions"), EnvironmentOptionPageCategoryAttribute(), DocumentsOptionPageCategoryAttribute()]
    class DocumentCategoriesOptionController : Devart.Shell.OptionPages.DocumentCategoriesOptionsPage
    {
        public DocumentCategoriesOptionController()
        {
            ContainerId = Constants.SqlProviderId;
        }
    }
    public class AdditionalConnectionParamsPresenter : IAdditionalConnectionParamsPresenter
    {
        /// <summary>
        /// Source of both the previous and the current parameter text; assigned once in the
        /// constructor after the null check.
        /// </summary>
        private AdditionalConnectionParamsEditor _editor;
        /// <summary>
        /// Maps a parameter name to hint text; read only when AddParameter builds an error message.
        /// </summary>
        private Dictionary<string, string> _additionalParameters;
        
        /// <summary>
        /// A null editor is rejected at once because every other method reads from it; the hint
        /// table is built here so it exists before the first AddParameter call.
        /// </summary>
        public AdditionalConnectionParamsPresenter(AdditionalConnectionParamsEditor editor)
        {
            Guard.ArgumentNotNull(editor, "editor");
            _editor = editor;
            InitHashTable();
        }
        
        public Dictionary<string, string> AdditionalParameters
        {
            get
            {
                return _additionalParameters;
            }
            private set
            {
                _additionalParameters = value;
            }
        }
        
        /// <summary>
        /// Expects text of the form name=value;name=value and returns at once when both old and new
        /// texts are null or empty. Example: old "Packet Size=8000;" and new "Workstation ID=PC1;"
        /// removes Packet Size, then adds Workstation ID with value PC1.
        /// </summary>
        public void SetParameters(DbConnectionStringBuilder connectionString)
        {
            string oldValue = _editor.OldParameters;
            string newValue = _editor.Parameters;
            if ((string.IsNullOrEmpty(newValue) && string.IsNullOrEmpty(oldValue)))
            {
                return;
            }
            try
            {
                // Remove old values
                if (!string.IsNullOrEmpty(oldValue))
                {
                    // Stripping the outer semicolons avoids an empty first or last segment.
                    // Removal runs before adding so that a key deleted from the text does not
                    // linger in the builder.
                    oldValue = oldValue.TrimStart(';').TrimEnd(';');
                    string[] oldPairs = oldValue.Split(';');
                    foreach (string pair in oldPairs)
                    {
                        string[] nameValue = pair.Split('=');
                        // Segments without exactly one '=' are skipped silently here, whereas
                        // AddParameter rejects them.
                        if ((nameValue.Length == 2))
                        {
                            connectionString.Remove(nameValue[0]);
                        }
                    }
                }
                // Only the outer semicolons are stripped; an empty inner segment, as in
                // "a=1;;b=2", still reaches AddParameter and is rejected as invalid format.
                newValue = newValue.TrimStart(';').TrimEnd(';');
                if (!string.IsNullOrEmpty(newValue))
                {
                    string[] newPairs = newValue.Split(';');
                    int index;
                    for (index = 0; (index < newPairs.Length); index++)
                    {
                        AddParameter(connectionString, newPairs[index]);
                    }
                }
            }
            catch (ArgumentException ex)
            {
                // Any ArgumentException, including those AddParameter builds, becomes a
                // MessageException with the same message; other exception types pass through
                // unchanged.
                throw new MessageException(ex.Message, ex);
            }
        }
        
        /// <summary>
        /// Parses the full connection string, drops the keys listed below and shows what remains in
        /// the editor with a trailing semicolon. If nothing remains, the editor text is left as it
        /// was.
        /// </summary>
        public void LoadParameters(DbConnectionStringBuilder connectionString)
        {
            // The last three names match those AddParameter ignores, so they neither appear in the
            // editor nor get written back from it.
            string[] paramsToRemove = new string[] {
                    "Application Name",
                    "Data Source",
                    "Integrated Security",
                    "User ID",
                    "Password",
                    "Initial Catalog",
                    "Connection Timeout",
                    "Encrypt",
					"Authentication",
                    "EnList",
                    "Pooling",
                    "Transaction Scope Local"};
            SqlConnectionStringBuilder cnnStrBuilder = new SqlConnectionStringBuilder(connectionString.ConnectionString);
            // Remove params
            foreach (string param in paramsToRemove)
            {
                cnnStrBuilder.Remove(param);
            }
            string extendedParams = cnnStrBuilder.ToString();
            if (!string.IsNullOrEmpty(extendedParams))
            {
                _editor.Parameters = (extendedParams + ";");
            }
        }

        /// <summary>
        /// Splits on '=', so a value that itself contains '=' yields three parts and is rejected as
        /// invalid format. On success the value is stored under the given key; on a failure the
        /// error is rebuilt as an ArgumentException.
        /// </summary>
        private void AddParameter(DbConnectionStringBuilder connectionString, string parameter)
        {
            string[] nameValue = parameter.Split('=');
            if ((nameValue.Length != 2))
            {
                throw new ArgumentException(MsSqlSR.AdditionalConnectionParametersAreInvalidFormat);
            }
            // Ignore DbConnectionStringBuilder params
            if (nameValue[0] == "EnList" || nameValue[0] == "Pooling" || nameValue[0] == "Transaction Scope Local")
            {
                // The comparison is exact and case-sensitive, so "Enlist" or "pooling" is not
                // skipped and goes on to Add.
                return;
            }
            try
            {
                connectionString.Add(nameValue[0], nameValue[1]);
            }
            catch (Exception exception)
            {

                // Only format and argument failures, or failures wrapping a FormatException, are
                // translated; anything else is rethrown with its stack intact.
                if (exception is
                    FormatException || exception is
                    ArgumentException || exception.InnerException is
                    FormatException)
                {
                    // Unsupported connection string parameter
                    if (exception.Message.Contains("Keyword not supported"))
                    {
                        // The product name is resolved only on this path, from the SQL provider's
                        // service container, so that the message can name the product.
                        IProductInfo productInfo = ServiceManager.GetContainer(Constants.SqlProviderId).Resolve<IProductInfo>();

                        string productName = productInfo.GetString(ProductInfoString.ProductName);
                        throw new ArgumentException(string.Format(MsSqlSR.AdditionalConnectionParameterIsNotSupported, nameValue[0], productName), exception);
                    }
                    StringBuilder errorMessage = new StringBuilder();
                    errorMessage.AppendLine(string.Format(MsSqlSR.AdditionalConnectionParameterIsInvalid, nameValue[0]));
                    // The hint is added only when the key matches an entry exactly, since the
                    // dictionary uses the default case-sensitive comparer.
                    if (AdditionalParameters.ContainsKey(nameValue[0]))
                    {
                        errorMessage.AppendLine(string.Format(MsSqlSR.AdditionalConnectionParameterValidValues, AdditionalParameters[nameValue[0]]));
                    }
                    throw new ArgumentException(errorMessage.ToString(), exception);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Dictionary.Add throws on a repeated key, so each name may appear only once. Values are
        /// either literal option lists separated by '|' or localized resource strings.
        /// </summary>
        private void InitHashTable()
        {
            AdditionalParameters = new Dictionary<string, string>();
            AdditionalParameters.Add("Asynchronous Processing", "true|false|yes|no");
            AdditionalParameters.Add("AttachDBFilename", "|DataDirectory|\\data\\YourDB.mdf");
            AdditionalParameters.Add("Column Encryption Setting", "enabled|disabled");
            AdditionalParameters.Add("Connection Timeout", MsSqlSR.AdditionalConnectionParameterConnectionTimeoutValues);
            AdditionalParameters.Add("Context Connection", "true|false");
            AdditionalParameters.Add("Current Language", MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            AdditionalParameters.Add("Data Source", "parameter value is not valid");
            AdditionalParameters.Add("Encrypt", "true|false|yes|no");
            AdditionalParameters.Add("Failover Partner", MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            AdditionalParameters.Add("Initial Catalog", MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            AdditionalParameters.Add("Integrated Security", "true|false|yes|no|sspi");
            AdditionalParameters.Add("MultipleActiveResultSets", "true|false");
            AdditionalParameters.Add("MultiSubnetFailover", "yes|no|true|false|1|0");
            AdditionalParameters.Add("Network Library", "dbnmpntw|dbmsrpcn|dbmsadsn|dbmsgnet|dbmslpcn|dbmsspxn|dbmssocn|Dbmsvinn");
            AdditionalParameters.Add("Packet Size", MsSqlSR.AdditionalConnectionParameterPacketSizeValues);
            AdditionalParameters.Add("Password", MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            AdditionalParameters.Add("Persist Security Info", "true|false|yes|no");
            AdditionalParameters.Add("Replication", "true|false");
            AdditionalParameters.Add("TrustServerCertificate", "true|false|yes|no");
			AdditionalParameters.Add("Type System Version", "SQL Server 2000|SQL Server 2005|Latest");
            AdditionalParameters.Add("User ID", MsSqlSR.AdditionalConnectionParameterExceededCharacters);
            AdditionalParameters.Add("User Instance", "true|false");
            AdditionalParameters.Add("Workstation ID", MsSqlSR.AdditionalConnectionParameterExceededCharacters);
        }
    }
}

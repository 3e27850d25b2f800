/*
 * Builds the text of a command line for the product's console launcher from a list of enabled
 * attribute names. GetCommandLineText walks the list in order and can wrap the command in echo-off
 * lines, put the quoted launcher path first and add a pause line at the end. It hands each name to
 * the abstract AppendAttributeText, where subclasses turn the names they know into switches
 * through AppendFormatedAttributeText or AppendFileAttributeText. The launcher path is fixed at
 * construction from product info, and the separator between switches follows the Parameters object
 * passed in.
 */
namespace Devart.SytaTor
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;
    using Devart.Shell;

    public abstract class BaseCommandLineGenerator : ICommandLineGenerator
    {
        /// <summary>
        /// Holds the list from the latest GetCommandLineText call so subclasses can check other
        /// enabled names while appending; it is the caller's list reference, not a copy.
        /// </summary>
        protected List<string> enabledAttributes;
        private string mApplicationName;
        private BaseCommandLineParameters mParameters;
        protected const string Space = " ";
        protected const string OptionDelimiter = "/";
        protected const string AttributeDelimiter = ":";

        public const string EnableEchoOffOption = "EnableEchoOff";
        public const string ErrorCodeOption = "errorcode";
        public const string PauseOption = "pause";
        public const string PowerShellOption = "PowerShell";

        protected abstract void AppendAttributeText(StringBuilder sb, string attributeName);

        public BaseCommandLineGenerator(BaseCommandLineParameters parameters)
        {
            // Reading the launcher here means no generator can be constructed when the product has
            // no launcher configured, because the getter throws NotSupportedException.
            this.ApplicationName = BaseCommandLineGenerator.DefaultCommandLineLauncher;
            this.Parameters = parameters;
        }
        
        public static string DefaultCommandLineLauncher
        {
            get
            {
                // Looked up on every access rather than cached; a null or empty value falls
                // through to the exception.
                string cmdLauncher = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CommandLineLauncher);
                if (!string.IsNullOrEmpty(cmdLauncher))
                {
                    return cmdLauncher;
                }
                throw new NotSupportedException("ProductInfoString.CommandLineLauncher is not specified.");
            }
        }
        
        protected string ApplicationName
        {
            get
            {
                return this.mApplicationName;
            }
            set
            {
                this.mApplicationName = value;
            }
        }
        protected string AttributeSeparator
        {
            get
            {
                // A null Parameters object falls back to a single space, as does the default false
                // flag.
                if ((this.Parameters == null) || (!this.Parameters.UseLineFeedBetweenAttributes))
                {
                    return Space;
                }
                return Environment.NewLine;
            }
        }
        protected BaseCommandLineParameters Parameters
        {
            get { return this.mParameters; }
            private set { this.mParameters = value; }
        }

        #region ICommandLineGenerator Members

        public virtual string GetCommandLineText(System.Collections.Generic.List<string> enabledAttributes)
        {
            this.enabledAttributes = enabledAttributes;
            // A null list yields null rather than an empty string, so callers must check the
            // result.
            if (enabledAttributes != null)
            {
                StringBuilder stringBuilder = new StringBuilder(100);
                // With EnableEchoOff enabled the output becomes a batch-style block: '@Echo OFF',
                // a line break, the command, then a line break and '@Echo ON'.
                if (enabledAttributes.Contains(EnableEchoOffOption))
                {
                    stringBuilder.AppendLine("@Echo OFF");
                }
                if (this.Parameters.NeedAssemblyName)
                {                    
                    // In PowerShell a quoted path is only a string, so the '&' call operator is
                    // put in front to run it, giving &"launcher".
                    if (enabledAttributes.Contains(PowerShellOption))
                    {
                        stringBuilder.Append("&");
                    }
                    stringBuilder.Append("\"").Append(this.ApplicationName).Append("\"");
                }
                // Every name reaches AppendAttributeText, including EnableEchoOff, pause and
                // PowerShell, so subclasses must ignore names they do not emit; switches appear in
                // list order.
                foreach (string text in enabledAttributes)
                {
                    this.AppendAttributeText(stringBuilder, text);
                }
                if (enabledAttributes.Contains(EnableEchoOffOption))
                {
                    stringBuilder.AppendLine().Append("@Echo ON");
                }
                // Pause goes on its own final line, after '@Echo ON' when both are enabled.
                if (enabledAttributes.Contains(BaseCommandLineGenerator.PauseOption))
                {
                    stringBuilder.AppendLine().Append(BaseCommandLineGenerator.PauseOption);
                }
                return stringBuilder.ToString();
            }
            return null;
        }

        #endregion

        /// <summary>
        /// Output is the separator, then '/' (or a space for sub-attributes), then the name and, if
        /// a value is given, ':' (or a space when isPrameter) followed by the value. Example: name
        /// 'database' and value 'db1' give ' /database:db1'; with isQuoted and value 'a b.sql' they
        /// give ' /database:"a b.sql"'. With UseLineFeedBetweenAttributes the leading space becomes
        /// a line break.
        /// </summary>
        protected void AppendFormatedAttributeText(StringBuilder builder, string optionName, string optionValue = null,
            bool isQuoted = false, bool isPrameter = false, bool isSubAttribute = false)
        {
            builder.Append(AttributeSeparator).Append(isSubAttribute ? Space : OptionDelimiter);
            // A null or empty value emits a bare switch such as ' /database'.
            if (string.IsNullOrEmpty(optionValue))
            {
                builder.Append(optionName);
            }
            else
            {
                builder.Append(optionName).Append(isPrameter ? Space : AttributeDelimiter).Append(isQuoted ? string.Format("\"{0}\"", optionValue) : optionValue);
            }
        }

        protected void AppendFileAttributeText(StringBuilder builder, string optionName)
        {
            // The switch is skipped entirely when the value is null or empty; file values are
            // always quoted, so a path with spaces stays one argument.
            string attributeValue = GetFileAttributeValue(optionName);
            if (!string.IsNullOrEmpty(attributeValue))
            {
                AppendFormatedAttributeText(builder, optionName, attributeValue, true);
            }
        }

        /// <summary>
        /// This base version throws NotSupportedException, so any subclass that calls
        /// AppendFileAttributeText must override it for each file option name it passes.
        /// </summary>
        protected virtual string GetFileAttributeValue(string optionName)
        {
            throw new NotSupportedException();
        }
    }
}

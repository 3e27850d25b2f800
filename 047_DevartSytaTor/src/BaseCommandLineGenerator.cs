using System;
using System.Collections.Generic;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor
{

    /// <summary>
    /// Settings that shape the launcher command line text.
    /// </summary>
    public class BaseCommandLineParameters
    {
        private bool _useLineFeedBetweenAttributes;
        private bool _includeTypePassword;
        private bool _needAssemblyName = true;

        /// <summary>
        /// Gets a value indicating whether the Command Line Launcher's file name is needed in the command line.
        /// </summary>
        public bool NeedAssemblyName
        {
            get { return _needAssemblyName; }
            set { _needAssemblyName = value; }
        }

        /// <summary>
        /// Gets a value indicating whether attributes are divided with a line feed or a space.
        /// </summary>
        public bool UseLineFeedBetweenAttributes
        {
            get { return _useLineFeedBetweenAttributes; }
            set { _useLineFeedBetweenAttributes = value; }
        }

        /// <summary>
        /// Gets a value indicating whether an SQL connection has a password.
        /// </summary>
        public bool IncludeTypePassword
        {
            get { return _includeTypePassword; }
            set { _includeTypePassword = value; }
        }
    }

    /// <summary>
    /// Builds a launcher command line from enabled attribute names; subclasses render each
    /// attribute.
    /// </summary>
    public abstract class BaseCommandLineGenerator : ICommandLineGenerator
    {
        protected List<string> enabledAttributes;

        protected const string Space = " ";
        protected const string OptionDelimiter = "/";
        protected const string AttributeDelimiter = ":";

        public const string EnableEchoOffOption = "EnableEchoOff";
        public const string ErrorCodeOption = "errorcode";
        public const string PauseOption = "pause";
        public const string PowerShellOption = "PowerShell";

        string _applicationName;
        private BaseCommandLineParameters _parameters;

        public BaseCommandLineGenerator(BaseCommandLineParameters parameters)
        {
            // Throws NotSupportedException when the product defines no launcher.
            ApplicationName = DefaultCommandLineLauncher;
            Parameters = parameters;
        }

        /// <summary>
        /// Gets the default value for Command Line Launcher.
        /// </summary>
        public static string DefaultCommandLineLauncher
        {
            get
            {
                // The launcher path comes from product info and is read on every access.
                string value = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.CommandLineLauncher);
                if (!string.IsNullOrEmpty(value))
                {
                    return value;
                }

                throw new NotSupportedException("ProductInfoString.CommandLineLauncher is not specified.");
            }
        }

        /// <summary>
        /// Gets or sets a path to a process executable file.
        /// </summary>
        protected string ApplicationName
        {
            get { return _applicationName; }
            set { _applicationName = value; }
        }

        /// <summary>
        /// Gets the string between attributes.
        /// </summary>
        protected string AttributeSeparator
        {
            get { return Parameters != null && Parameters.UseLineFeedBetweenAttributes ? Environment.NewLine : Space; }
        }

        /// <summary>
        /// Gets the command line parameters.
        /// </summary>
        protected BaseCommandLineParameters Parameters
        {
            get { return _parameters; }
            private set { _parameters = value; }
        }

        #region ICommandLineGenerator implementation

        /// <summary>
        /// Gets the command line text using the specified attributes.
        /// </summary>
        /// <param name="enabledAttributes">A list of command line attributes.</param>
        /// <returns>A command line text.</returns>
        public virtual string GetCommandLineText(List<string> enabledAttributes)
        {
            // Kept in a field so AppendAttributeText overrides can check which other attributes
            // are enabled.
            this.enabledAttributes = enabledAttributes;
            if (enabledAttributes != null)
            {
                StringBuilder commandLineText = new StringBuilder(100);
                if (enabledAttributes.Contains(EnableEchoOffOption))
                {
                    commandLineText.AppendLine("@Echo OFF");
                }

                // Parameters must not be null here, unlike in AttributeSeparator.
                if (Parameters.NeedAssemblyName)
                {
                    if (enabledAttributes.Contains(PowerShellOption))
                    {
                        // The ampersand is the PowerShell call operator, needed to run a quoted
                        // path.
                        commandLineText.Append("&");
                    }
                    commandLineText.Append("\"").Append(ApplicationName).Append("\"");
                }

                // Every enabled name, including echo, pause and PowerShell markers, is passed on,
                // so overrides must skip ones they do not render.
                foreach (var attribute in enabledAttributes)
                {
                    AppendAttributeText(commandLineText, attribute);
                }

                
                if (enabledAttributes.Contains(EnableEchoOffOption))
                {
                    // Echo is restored after the command only when it was switched off before it.
                    commandLineText.AppendLine().Append("@Echo ON");
                }

                if (enabledAttributes.Contains(PauseOption))
                {
                    commandLineText.AppendLine().Append(PauseOption);
                }
                return commandLineText.ToString();

            }
            // Null attributes give null rather than an empty command.
            return null;
        }

        #endregion

        #region  Statics methods

        /// <summary>
        /// Append a command line text for a specific attribute with an appropriate value.
        /// </summary>
        /// <param name="builder">A command line text.</param>
        /// <param name="optionName">A command line option name.</param>
        /// <param name="optionValue">A command line option value.</param>
        /// <param name="isQuoted">Specifies whether the option value should be in quotes.</param>
        /// <param name="isPrameter">Specifies whether the option value is after a space character.</param>
        /// <param name="isSubAttribute">Specifies whether the option is a sub attribute.</param>
        protected void AppendFormatedAttributeText(StringBuilder builder, string optionName, string optionValue = null,
                                                        bool isQuoted = false, bool isPrameter = false, bool isSubAttribute = false)
        {
            // Sub-attributes follow a space without a slash; e.g. name "file", value "a b",
            // quoted, gives " /file:\"a b\"".
            builder.Append(AttributeSeparator).Append(isSubAttribute ? Space : OptionDelimiter);

            if (String.IsNullOrEmpty(optionValue))
            {
                builder.Append(optionName);
            }
            else
            {
                // Parameters put a space between name and value instead of a colon.
                builder.Append(optionName).Append(isPrameter ? Space : AttributeDelimiter).Append(isQuoted ? String.Format("\"{0}\"", optionValue) : optionValue);
            }
        }

        /// <summary>
        /// Append a command line text for a specific attribute with an appropriate value which specifies a file path.
        /// </summary>
        /// <param name="builder">A command line text.</param>
        /// <param name="optionName">A command line option name.</param>
        protected void AppendFileAttributeText(StringBuilder builder, string optionName)
        {
            string value = GetFileAttributeValue(optionName);
            // An empty file value omits the attribute entirely.
            if (!String.IsNullOrEmpty(value))
            {
                AppendFormatedAttributeText(builder, optionName, value, true, false, false);
            }
        }

        /// <summary>
        /// Gets an option value by its name.
        /// </summary>
        /// <param name="optionName"></param>
        /// <returns></returns>
        protected virtual string GetFileAttributeValue(string optionName)
        {
            // Subclasses that call AppendFileAttributeText must override this.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Append a command line text for a specific attribute with an appropriate value.
        /// </summary>
        /// <param name="sb"></param>
        /// <param name="attributeName"></param>
        protected abstract void AppendAttributeText(StringBuilder sb, string attributeName);
        #endregion
    }
}

/*
 * Builds a command-line string from a list of enabled attribute names and a parameters object,
 * optionally wrapped in batch echo lines. GetCommandLineText writes the prefix and the launcher,
 * then passes each name to the subclass's AppendAttributeText. That method writes text through
 * AppendFormatedAttributeText or AppendFileAttributeText. File values come from
 * GetFileAttributeValue, which a subclass must override for every option it sends to
 * AppendFileAttributeText. The constructor reads the launcher path once, from the shell's product
 * info.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.Resources;
using Devart.SytaTor.Interfaces;
using Devart.Shell;

namespace Devart.SytaTor
{
    public abstract class BaseCommandLineGenerator : ICommandLineGenerator
    {
        protected const string Space = " ";
        protected const string OptionDelimiter = "/";
        protected const string AttributeDelimiter = ":";

        public const string EnableEchoOffOption = "EnableEchoOff";
        public const string ErrorCodeOption = "errorcode";
        public const string PauseOption = "pause";
        public const string PowerShellOption = "PowerShell";

        /// <summary>
        /// Throws NotSupportedException instead of returning an empty launcher, so building any
        /// generator fails when the product defines none.
        /// </summary>
        public static string DefaultCommandLineLauncher
        {
            get
            {
                string launcher = ServiceManager.Shell.ProductInfo
                    .GetString(ProductInfoString.CommandLineLauncher);
                if (string.IsNullOrEmpty(launcher))
                {
                    throw new NotSupportedException(
                        @"ProductInfoString.CommandLineLauncher is not specified.");
                }

                return launcher;
            }
        }

        private string appName;
        protected string ApplicationName
        {
            get
            {
                return appName;
            }
            set
            {
                appName = value;
            }
        }

        /// <summary>
        /// Puts each attribute on its own line when the parameters ask for it; with null parameters
        /// or the flag off, it uses a single space.
        /// </summary>
        protected string AttributeSeparator
        {
            get
            {
                return Parameters != null && Parameters.UseLineFeedBetweenAttributes ?
                    Environment.NewLine : Space;
            }
        }

        private BaseCommandLineParameters parameters;
        protected BaseCommandLineParameters Parameters
        {
            get
            {
                return this.parameters;
            }
            private set
            {
                this.parameters = value;
            }
        }

        public BaseCommandLineGenerator(BaseCommandLineParameters parameters)
        {
            this.ApplicationName = DefaultCommandLineLauncher;
            this.Parameters = parameters;
        }

        /// <summary>
        /// Returns null for a null list. Output order is the echo-off line, the quoted launcher
        /// (prefixed with &amp; under PowerShell), each name in list order, then the echo-on and
        /// pause lines. Control names such as pause also reach AppendAttributeText, so subclasses
        /// must ignore names they don't handle.
        /// </summary>
        public virtual string GetCommandLineText(List<string> EnabledAttributes)
        {
            if (EnabledAttributes == null)
                return null;

            StringBuilder commandLine = new StringBuilder(100);

            if (EnabledAttributes.Contains(EnableEchoOffOption))
                commandLine.AppendLine("@Echo OFF");

            if (Parameters.NeedAssemblyName)
            {
                if (EnabledAttributes.Contains(PowerShellOption))
                    commandLine.Append("&");
                commandLine.Append("\"").Append(ApplicationName).Append("\"");
            }

            foreach (string option in EnabledAttributes)
                AppendAttributeText(commandLine, option);

            if (EnabledAttributes.Contains(EnableEchoOffOption))
                commandLine.AppendLine().Append("@Echo ON");

            if (EnabledAttributes.Contains(PauseOption))
                commandLine.AppendLine().Append(PauseOption);

            return commandLine.ToString();
        }

        /// <summary>
        /// Writes the separator, then / (or a space for a sub-attribute), then the name. A
        /// non-empty value follows after : (or a space when isPrameter). Example: database with
        /// value Sales gives " /database:Sales", or " /database:\"Sales\"" when quoted. A null or
        /// empty value leaves the bare name as a flag.
        /// </summary>
        protected void AppendFormatedAttributeText(StringBuilder builder, string optionName, string optionValue = null,
            bool isQuoted = false, bool isPrameter = false, bool isSubAttribute = false)
        {
            builder.Append(AttributeSeparator).Append(isSubAttribute ? " " : OptionDelimiter);

            if (string.IsNullOrEmpty(optionValue))
            {
                builder.Append(optionName);
                return;
            }

            builder.Append(optionName).Append(isPrameter ? " " : AttributeDelimiter)
                .Append(isQuoted ? string.Format("\"{0}\"", optionValue) : optionValue);
        }

        /// <summary>
        /// Non-empty file values are always written quoted, so paths with spaces stay one token.
        /// Empty values end up as the bare option name whatever canBeEmpty is.
        /// </summary>
        protected void AppendFileAttributeText(StringBuilder builder, string optionName, bool canBeEmpty)
        {
            string fileAttributeValue = GetFileAttributeValue(optionName);
            if (string.IsNullOrEmpty(fileAttributeValue) && canBeEmpty)
            {
                AppendFormatedAttributeText(builder, optionName);
                return;
            }

            AppendFormatedAttributeText(builder, optionName, fileAttributeValue, true);
        }

        /// <summary>
        /// The base version throws. Overrides return values for their own file options and defer
        /// here for any other name.
        /// </summary>
        protected virtual string GetFileAttributeValue(string optionName)
        {
            throw new NotSupportedException();
        }

        protected abstract void AppendAttributeText(StringBuilder sb, string attributeName);
    }
}

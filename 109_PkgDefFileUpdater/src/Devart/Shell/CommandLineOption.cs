using System;
using System.Collections.Generic;
using System.Text;
using System.Diagnostics;

using Microsoft.Win32;

namespace Devart.Shell
{
    //------------------------------------------------------------------------

	/// <summary>
	///    The exception that is thrown for every error of syntax entering the command line.
	/// </summary>
	/// <remarks>
	///    The exception is thrown for example from the <see cref="T:Devart.Shell.CommandLine"/> class.
	/// </remarks>
	/// <version>1.0.1, 10.03.2006</version>
    [global::System.Serializable]
    public partial class CommandLineUsageException : Exception
    {
		/// <summary>
		///    Public constructor.
		/// </summary>
        public CommandLineUsageException()
        {

        }

		/// <summary>
		///    Public constructor that uses an additional parameter,
		///    the error message.
		/// </summary>
		/// <param name="message">The error message.</param>
        public CommandLineUsageException(string message) : 
            base(message)
        {

        }

		/// <summary>
		///    Public constructor that uses additional parameters,
		///    the error message and the inner error exception.
		/// </summary>
		/// <param name="message">The error message.</param>
		/// <param name="innerException">The inner exception.</param>
        public CommandLineUsageException(string message, Exception innerException) : 
            base(message, innerException)
        {

        }

        private CommandLineUsageException(
		  System.Runtime.Serialization.SerializationInfo info,
		  System.Runtime.Serialization.StreamingContext context) : 
            base(info, context)
        {

        }
    }

    /// <summary>
    ///    A class that stores a command line option.
    /// </summary>
    /// <remarks>
    ///    The <see cref="T:Devart.Shell.CommandLine"/> class creates and
    ///    stores the command line options using this class.
    /// </remarks>
    /// <version>1.1.2, 13.02.2006</version>
    [DebuggerDisplay("{name} : {mValue}")]
    public sealed class CommandLineOption : ICommandLineOption
    {
        public string name;
        private char optionSign;
		private char attributeSign;
        /// <summary>
        ///    The stored option value that corresponds to 
        ///    the second parameter in the name:value option
        ///    structure.
        /// </summary>
        private string mValue;
        /// <summary>
        ///    A list of attributes of the option.
        /// </summary>
        private List<ICommandLineOption> attributes = new List<ICommandLineOption>();

        /// <summary>
        ///    The public constructor.
        /// </summary>
        /// <param name="parameter">
        ///    Argument in the command string.
        /// </param>
        /// <param name="optionSign">
        ///    The sign that separates individual options.
        /// </param>
        /// <param name="attributeSign">
        ///    The sign that separates option attributes.
        /// </param>
        public CommandLineOption(string parameter, char optionSign, char attributeSign)
        {
			this.optionSign = optionSign;
			this.attributeSign = attributeSign;
			// An empty or quoted parameter is kept whole as the name and has no value.
			if (parameter.Length == 0 || parameter[0] == '\"')
				name = parameter;
			else
			{
				// Colons inside quotes do not split the option, e.g. "a:\"b:c\"" gives name "a"
				// and value "b:c".
				int colon = GetColonPosition(parameter, attributeSign);
				if (colon > -1)
				{
					// Names that have a value are lowercased; names without one keep their case.
					name = parameter.Substring(0, colon).ToLower();
					mValue = CommandLine.ClearQuotes(parameter.Substring(colon + 1)).Trim();
				}
				else
					name = parameter;
			}
        }

        private CommandLineOption(string name, string value)
        {
            this.name = name;
			mValue = value;
        }

        /// <summary>
        ///    The name of the option.
        /// </summary>
        public string Name
        {
            get { return name; }
        }

        /// <summary>
        ///    The option attribute value.
        /// </summary>
        public string Value
        {
            get
            {
                if (mValue != null)
                    return mValue;
                else
                {
                    // With no direct value, a single unnamed attribute supplies the value.
                    if (attributes.Count == 1 && string.IsNullOrEmpty(attributes[0].Name))
                        return attributes[0].Value;
                    else
                        return null;
                }
            }
        }

        /// <summary>
        ///    A list of command line option attributes.
        /// </summary>
        public IList<ICommandLineOption> Attributes
        {
            get { return attributes; }
        }

        /// <summary>
        ///    Add an attribute.
        /// </summary>
        /// <param name="attribute">
        ///    An attribute. Can be passed in the following format:
        ///    Name:Value.
        /// </param>
        public void AddAttribute(string attribute)
        {
            string attrName = "";
            string attrValue = CommandLine.ClearQuotes(attribute);
            // A quoted attribute is always unnamed. An unquoted one is split on the first
            // attribute sign only when this option has a name or value.
            if (attribute[0] != '\"')
            {
                if (!string.IsNullOrEmpty(Name) || !string.IsNullOrEmpty(Value))
                {
                    int colon = attribute.IndexOf(attributeSign);
                    if (colon > -1)
                    {
                        attrName = attribute.Substring(0, colon).Trim();
                        attrValue = CommandLine.ClearQuotes(attribute.Substring(colon + 1)).Trim();
					}
                }
            }
            attributes.Add(new CommandLineOption(attrName, attrValue));
        }

        public string GetArgumentsLine()
        {
            StringBuilder sb = new StringBuilder();
            // Braces in the name are appended as they are.
            sb.Append(optionSign).Append(Name);
            if (Attributes.Count > 0)
            {
                foreach (ICommandLineOption option in this.Attributes)
                {
                    sb.Append(" ");
                    if (!string.IsNullOrEmpty(option.Name))
                        sb.Append(option.Name).Append(attributeSign);
                    sb.Append(CommandLine.AddQuotes(option.Value));
                }
            }
            else
                if (!string.IsNullOrEmpty(Value))
                {
                    sb.Append(attributeSign);
                    sb.Append(CommandLine.AddQuotes(Value));
                }

            return sb.ToString();
        }

        /// <summary>
        ///    Get the first position of the colon in the command string
        ///    when the data can be specified in different forms.
        /// </summary>
        /// <param name="parameter">
        ///    The command string to be analyzed.
        /// </param>
        /// <returns>
        ///    The position of the first colon or -1 if there is no colon.
        /// </returns>
        private static int GetColonPosition(string parameter, char attributeSign)
        {
            bool quotationMode = false;
            
            // Each quote toggles quotation mode, and the first attribute sign outside quotes is
            // returned.
            for (int index = 0; index < parameter.Length; index++)
            {
                char ch = parameter[index];
                if (ch == '\"')
                    quotationMode = !quotationMode;
                else
                    if (!quotationMode)
                        if (ch == attributeSign)
                            return index;   
            }
            return -1;
        }
    }
}

namespace ksqU
{
    using System;
    using Devart.Shell;
    using Devart.Shell.Core.CommandLine;
    using System.Diagnostics;
    using System.IO;
    using System.Globalization;

    /// <summary>
    /// Compare engine that only launches an external diff program; in-process comparison, controls
    /// and precision throw NotSupportedException.
    /// </summary>
    internal sealed class CommandLineCompareEngine : ITextCompareEngine
    {
        /// <summary>
        /// Gets the textCompareEngine id
        /// </summary>
        public string Id
        {
            get { return "CommandLine"; }
        }

        /// <summary>
        /// Gets the textCompareEngine name
        /// </summary>
        public string Name
        {
            get { return Devart.Shell.GlossaryRes.Custom; }
        }

        /// <summary>
        /// Gets the capabilities of the textCompareEngine
        /// </summary>
        public TextEngineCaps Capabilities
        {
            get { return TextEngineCaps.External | TextEngineCaps.Configurable; }
        }

        /// <summary>
        /// Gets or sets a value that indicates whether to use character-to-character
        /// </summary>
        public bool SymbolPrecision
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Performs text textCompareEngine operation.
        /// </summary>
        /// <param name="firstFilePath">The first string to be compared.</param>
        /// <param name="secondFilePath">The second string to be compared.</param>
        /// <returns>There are no such textCompareEngine result in this implementation.</returns>
        public ITextCompareResults CompareTexts(string firstFilePath, string secondFilePath)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Creates a compare control.
        /// </summary>
        /// <returns>There is no compare control in this implementation.</returns>
        public ITextCompareControl CreateControl()
        {
            throw new NotSupportedException();
        }

        public void RunCommandLine(string exeFileCommand, string leftFilePath, string rightFilePath, string leftTitle, string rightTitle) 
        {
            // Each of the four placeholders gets quotes around the token that contains it, so
            // paths and titles with spaces stay one argument after formatting.
            exeFileCommand = FormattingTextLine(exeFileCommand, "{0}");
            exeFileCommand = FormattingTextLine(exeFileCommand, "{1}");
            exeFileCommand = FormattingTextLine(exeFileCommand, "{2}");
            exeFileCommand = FormattingTextLine(exeFileCommand, "{3}");

            // Placeholders are {0} left path, {1} right path, {2} left title, {3} right title.
            // Braces that are not placeholders make string.Format throw FormatException.
            string command = string.Format(CultureInfo.InvariantCulture, exeFileCommand, new object[] { leftFilePath, rightFilePath, leftTitle, rightTitle });
            CommandLine commandLine = new CommandLine();
            commandLine.Parse(command);
            // A missing executable raises FileNotFoundException with the parsed path as its
            // message, and no process is started.
            if (File.Exists(commandLine.ExecutablePath))
            {
                using (Process.Start(commandLine.ExecutablePath, commandLine.ArgumentLine))
                {
                }
            }
            else
            {
                throw new FileNotFoundException(commandLine.ExecutablePath);
            }
        }

        /// <summary>
        /// Quotes the space-delimited token around the first occurrence of the placeholder; for
        /// example 'tool -l{0} x' becomes 'tool "-l{0}" x'. Only the first occurrence is quoted.
        /// </summary>
        private static string FormattingTextLine(string exeFileCommand, string placeholder) 
        {
            int placeholderLocation;
            int startPlaceholderLocation;
            int charLength;

            placeholderLocation = exeFileCommand.IndexOf(placeholder, StringComparison.OrdinalIgnoreCase);
            if (placeholderLocation < 0)
            {
                return exeFileCommand;
            }

            startPlaceholderLocation = placeholderLocation;
            charLength = exeFileCommand.Length;
            // Scans forward to the first space after the placeholder, or to the end of the string.
            while (startPlaceholderLocation < charLength)
            {
                if (exeFileCommand[startPlaceholderLocation] == ' ')
                {
                    break;
                }
                startPlaceholderLocation++;
            }
            // A token that already holds a quote is left as it is.
            int tokenStart = exeFileCommand.LastIndexOf(' ', placeholderLocation) + 1;
            if (exeFileCommand.IndexOf('"', tokenStart, startPlaceholderLocation - tokenStart) >= 0)
            {
                return exeFileCommand;
            }
            // The closing quote is inserted first so the index of the placeholder, which lies
            // before it, stays valid for the backward scan.
            exeFileCommand = exeFileCommand.Insert(startPlaceholderLocation, "\"");
            while (placeholderLocation >= 0)
            {
                if (exeFileCommand[placeholderLocation] == ' ')
                {
                    break;
                }
                placeholderLocation--;
            }
            // The backward scan stops on the space before the token or at -1, so +1 is the token's
            // first character or index 0.
            exeFileCommand = exeFileCommand.Insert(placeholderLocation + 1, "\"");
            return exeFileCommand;
        }
    }
}

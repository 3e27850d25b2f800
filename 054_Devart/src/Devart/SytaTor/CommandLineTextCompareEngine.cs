using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using Devart.Shell;

namespace Devart.SytaTor
{
	/// <summary>
	/// Defines base text compare engine that invokes text
	/// compare tools using command line interface.
	/// </summary>
	public sealed class CommandLineTextCompareEngine : ITextCompareEngine
	{
		/// <summary>
		/// Returns unique help item ID for the text compare engine.
		/// </summary>
		public string Id
		{
			get { return "CommandLine"; }
		}

		/// <summary>
		/// Returns localized text compare engine name.
		/// </summary>
		public string Name
		{
			get { return GlossaryRes.Custom; }
		}

		/// <summary>
		/// Gets text compare engine capabilities for
		/// the client code information.
		/// </summary>
		public TextEngineCaps Capabilities
		{
			get
			{
				return
					TextEngineCaps.TextFileCompare |
					TextEngineCaps.RunCommandLine;
			}
		}

		/// <summary>
		/// Is not implemented and throws a <see cref="NotSupportedException"/>.
		/// </summary>
		public ITextCompareResults CompareTexts(string sourceText, string targetText)
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Is not implemented and throws a <see cref="NotSupportedException"/>.
		/// </summary>
		public ITextCompareControl CreateCompareControl()
		{
			throw new NotSupportedException();
		}

		/// <summary>
		/// Runs external difference detection tool using command line.
		/// </summary>
		/// <param name="commandLineFormat">Command line format string. Can contain optional parameters defined by <see cref="RunCommandLine"/> method parameters.</param>
		/// <param name="filePath1">Source file path.</param>
		/// <param name="filePath2">Target file path.</param>
		/// <param name="title1">Source file title.</param>
		/// <param name="title2">Target file title.</param>
		/// <exception cref="FileNotFoundException">External application path is invalid.</exception>
		public void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2)
		{
			// Quoting runs on the format string rather than the formatted text, so the inserted
			// quotes surround the substituted value; braces outside the four placeholders still
			// reach string.Format and must be escaped.
			commandLineFormat = QuoteParameter(commandLineFormat, "{0}");
			commandLineFormat = QuoteParameter(commandLineFormat, "{1}");
			commandLineFormat = QuoteParameter(commandLineFormat, "{2}");
			commandLineFormat = QuoteParameter(commandLineFormat, "{3}");

			// Each placeholder is quoted before formatting, so a path or title containing spaces
			// stays one argument. Only the first occurrence of each placeholder is quoted, and the
			// search ignores case.
			string commandLine = string.Format(CultureInfo.InvariantCulture, commandLineFormat, filePath1, filePath2, title1, title2);
			CommandLineBuilder builder = new CommandLineBuilder('\0');
			builder.Parse(commandLine);

			// The application part must name an existing file, so a bare program name that would
			// only be found on the search path is rejected.
			if (!File.Exists(builder.GetApplication()))
				throw new FileNotFoundException(builder.GetApplication());

			using (Process.Start(builder.GetApplication(), builder.GetArguments()))
			{
			}
		}

		/// <summary>
		/// Wraps the space-delimited token holding the placeholder in double quotes. For "tool.exe
		/// -t={2} x" with "{2}", the result is "tool.exe \"-t={2}\" x". A token that already
		/// holds a quote is left as it is.
		/// </summary>
		private static string QuoteParameter(string commandLine, string parameter)
		{
			int start = commandLine.IndexOf(parameter, StringComparison.OrdinalIgnoreCase);
			if (start < 0)
			{
				return commandLine;
			}
			int position = start;
			while (position < commandLine.Length && commandLine[position] != ' ')
			{
				position++;
			}
			int tokenStart = commandLine.LastIndexOf(' ', start) + 1;
			if (commandLine.IndexOf('"', tokenStart, position - tokenStart) >= 0)
			{
				return commandLine;
			}
			commandLine = commandLine.Insert(position, "\"");
			// The loop starts on the quote just inserted and walks back to the preceding space or
			// to -1, so position + 1 is the token's first character.
			while (position >= 0 && commandLine[position] != ' ')
			{
				position--;
			}
			commandLine = commandLine.Insert(position + 1, "\"");
			return commandLine;
		}
	}
}

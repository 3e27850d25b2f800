/*
 * Launches an external comparison tool from a command-line template rather than comparing texts in
 * process. Template placeholders are quoted, filled with two file paths and two titles, split into
 * executable and arguments, then started.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;

using Devart.Shell;

namespace Devart.SytaTor
{
	public sealed class CommandLineTextCompareEngine : ITextCompareEngine
	{
		public const string ID = "CommandLine";

		#region ITextCompareEngine implementation

		public string Id
		{
			get
			{
				return CommandLineTextCompareEngine.ID;
			}
		}

		public string Name
		{
			get
			{
				return GlossaryRes.Custom;
			}
		}

		/// <summary>
		/// External and windowed, so the in-process members below throw NotSupportedException.
		/// </summary>
		public TextEngineCaps Capabilities
		{
			get
			{
				return TextEngineCaps.External | TextEngineCaps.Windowed;
			}
		}

		public bool SymbolPrecision
		{
			get
			{
				throw new NotSupportedException();
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public ITextCompareResults CompareTexts(string sourceText, string targetText)
		{
			throw new NotSupportedException();
		}

		public ITextCompareControl CreateCompareControl()
		{
			throw new NotSupportedException();
		}

		#endregion

		public void RunCommandLine(string commandLineFormat, string filePath1, string filePath2, string title1, string title2)
		{
			// Quoting comes before formatting so that paths with spaces stay single arguments; {0}
			// and {1} receive the file paths, {2} and {3} the titles.
			commandLineFormat = ExpandShortFileName(commandLineFormat, "{0}");
			commandLineFormat = ExpandShortFileName(commandLineFormat, "{1}");
			commandLineFormat = ExpandShortFileName(commandLineFormat, "{2}");
			commandLineFormat = ExpandShortFileName(commandLineFormat, "{3}");
			string commandLine = string.Format(CultureInfo.InvariantCulture, commandLineFormat, filePath1, filePath2, title1, title2);
			CommandLine cmdLine = new CommandLine();
			cmdLine.Parse(commandLine);
			if (!File.Exists(cmdLine.ExecutablePath))
				throw new FileNotFoundException(cmdLine.ExecutablePath);
			// The handle is disposed at once; the tool keeps running and is not awaited.
			using (Process.Start(cmdLine.ExecutablePath, cmdLine.ArgumentLine))
			{
			}
		}

		/// <summary>
		/// Quotes the whole space-delimited token around the first sName, e.g. 'tool /l:{0} {1}'
		/// becomes 'tool "/l:{0}" {1}'; returns sLine unchanged when sName is absent.
		/// </summary>
		private static string ExpandShortFileName(string sLine, string sName)
		{
			int nIndex = sLine.IndexOf(sName, StringComparison.OrdinalIgnoreCase);
			if (nIndex < 0)
				return sLine;
			int nLen = nIndex;
			for (; nLen < sLine.Length && sLine[nLen] != ' '; nLen++)
			{
			}
			sLine = sLine.Insert(nLen, "\"");
			// Scanning back starts on the quote just inserted, so nLen + 1 is the token's start.
			for (; nLen >= 0 && sLine[nLen] != ' '; nLen--)
			{
			}
			sLine = sLine.Insert(nLen + 1, "\"");
			return sLine;
		}
	}
}

/*
 * Launches an external comparison tool in place of comparing texts itself. CompareTexts,
 * CreateCompareControl and SymbolPrecision all throw NotSupportedException, so RunCommandLine is
 * the only working operation. RunCommandLine wraps each placeholder in quotes and fills the
 * pattern with the left path, right path, left title and right title. It then splits the result
 * into an executable and arguments, checks that the executable exists, and starts it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace CommandLineEngine
{
    internal sealed class CommandLineTextCompareEngine : ITextCompareEngine
    {
        public string Id
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return "CommandLine"; }
        }

        public string Name
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return GlossaryRes.Custom; }
        }

        public TextEngineCaps Capabilities
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return TextEngineCaps.CommandLine; }
        }

        public bool SymbolPrecision
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { throw new NotSupportedException(); }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { throw new NotSupportedException(); }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITextCompareResults CompareTexts(string leftText, string rightText)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ITextCompareControl CreateCompareControl()
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RunCommandLine(string commandPattern, string leftTextPath, string rightTextPath, string leftTextTitle, 
            string rightTextTitle)
        {
            // Each placeholder gets quotes around the space-free word holding it, unless that word
            // already has a quote, so paths and
            // titles with spaces arrive as single arguments. Example: diff.exe {0} {1} becomes
            // diff.exe "{0}" "{1}".
            commandPattern = UpgradeCommandArgument(commandPattern, "{0}");
            commandPattern = UpgradeCommandArgument(commandPattern, "{1}");
            commandPattern = UpgradeCommandArgument(commandPattern, "{2}");
            commandPattern = UpgradeCommandArgument(commandPattern, "{3}");

            // Placeholders map as {0} left path, {1} right path, {2} left title and {3} right
            // title. Any other braces in the pattern must be doubled, or string.Format throws
            // FormatException.
            string commandLine = string.Format(CultureInfo.InvariantCulture, commandPattern, leftTextPath, rightTextPath, 
                leftTextTitle, rightTextTitle);

            CommandLine parsedCommandLine = new CommandLine();
            parsedCommandLine.Parse(commandLine);

            // The check runs before Process.Start, so a missing tool gives FileNotFoundException
            // carrying its path rather than a process start error.
            if (!File.Exists(parsedCommandLine.ExecutablePath))
                throw new FileNotFoundException(parsedCommandLine.ExecutablePath);

            // The using block only releases the Process object; the tool keeps running and its
            // exit is not awaited.
            using (Process.Start(parsedCommandLine.ExecutablePath, parsedCommandLine.ArgumentLine)) { }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string UpgradeCommandArgument(string commandLine, string parameterPattern)
        {
            // Only the first occurrence is upgraded, and the match ignores case.
            int paramPos = commandLine.IndexOf(parameterPattern, StringComparison.OrdinalIgnoreCase);
            if (paramPos < 0) return commandLine;

            int rightPos;
            // rightPos ends on the first space after the placeholder, or at the string length if
            // the word runs to the end.
            for (rightPos = paramPos; rightPos < commandLine.Length; rightPos++)
            {
                if (commandLine[rightPos] == ' ')
                    break;
            }

            // LastIndexOf returns -1 when no space precedes the placeholder, so wordStart becomes
            // 0.
            int wordStart = commandLine.LastIndexOf(' ', paramPos) + 1;
            // A quote anywhere in the word, such as "{0}" or "-o:"{0}, leaves the pattern
            // unchanged.
            if (commandLine.IndexOf('"', wordStart, rightPos - wordStart) >= 0) return commandLine;

            // The closing quote goes in first because it lies to the right, so the left insertion
            // index stays valid.
            commandLine = commandLine.Insert(rightPos, "\"");

            int leftPos;
            for (leftPos = rightPos; leftPos >= 0; leftPos--)
            {
                if (commandLine[leftPos] == ' ')
                    break;
            }

            // The quote wraps the whole word and not just the placeholder. For example, diff.exe
            // -o:{0} becomes diff.exe "-o:{0}". When no space is found, leftPos is -1 and the
            // quote goes at index 0.
            commandLine = commandLine.Insert(leftPos + 1, "\"");

            return commandLine;
        }
    }
}

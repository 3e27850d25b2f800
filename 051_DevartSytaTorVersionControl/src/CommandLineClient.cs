/*
 * Runs a repository's version control operations by starting external programs whose command lines
 * come from the repository configuration. Each operation gets its template from GetCommand and
 * fills in tokens such as ($ScriptsFolder), ($Files), ($Folders), ($Message) and ($MessageFile)
 * through PrepareToken and Replace. It then hands the text to Execute, which starts one process
 * per line and checks the result with an optional verifier expression compiled once in the
 * constructor. Check-in runs the delete, add and edit commands before commit. History, file text
 * and download are not supported.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.RegularExpressions;
using DynamicExpresso;

namespace Devart.SytaTor.VersionControl
{
    internal class CommandLineClient : VersionControlClientBase
    {
        private CommandLinePath path;
        private CommandLineRepositoryInfo repositoryInfo;
        /// <summary>
        /// Holds a compiled check only for commands whose configuration has a non-blank Verify
        /// expression. Commands missing from this dictionary run with no exit-code or output check.
        /// </summary>
        private readonly Dictionary<CommandLineCommands, Verify> verify = new Dictionary<CommandLineCommands, Verify>();

        [MethodImpl(MethodImplOptions.NoInlining)]
        public CommandLineClient(IRepositoryInfo repositoryInfo) : base(repositoryInfo)
        {
            path = new CommandLinePath(repositoryInfo, LocalFolder);
            // The cast throws InvalidCastException for any other IRepositoryInfo type. It must
            // come before InitializeVerifier, which reads Config through this property.
            RepositoryInfo = (CommandLineRepositoryInfo)repositoryInfo;
            InitializeVerifier();
        }

        private new CommandLineRepositoryInfo RepositoryInfo
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return repositoryInfo; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { repositoryInfo = value; }
        }

        private string CurrentPath
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return LocalFolder.EndsWith("\\") ? LocalFolder : LocalFolder + "\\"; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void InitializeInternal()
        {
            base.InitializeInternal();
            try
            {
                // Initialization runs the configured GetLatest command for the whole working
                // folder. CheckOutInternal never reads the null file and revision.
                CheckOutInternal(null, null);
            }
            catch (IOException ex)
            {
                throw new VersionControlException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void ConnectInternal()
        {
            base.ConnectInternal();
            // Connecting only checks that the local working folder exists. No external command is
            // run.
            if (!Directory.Exists(RepositoryInfo.LocalFolder))
                throw new VersionControlException(new DirectoryNotFoundException().Message);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string[] GetSubfoldersInternal(string path)
        {
            try
            {
                // A null or empty path returns an empty array instead of reaching
                // Directory.GetDirectories.
                if (string.IsNullOrEmpty(path))
                    return new string[0];
                return Directory.GetDirectories(path);
            }
            catch (UnauthorizedAccessException ex)
            {
                throw new VersionControlException(ex);
            }
            catch (PathTooLongException ex)
            {
                throw new VersionControlException(ex);
            }
            catch (IOException ex)
            {
                throw new VersionControlException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CreateFolderInternal(string path, string name, string comment)
        {
            try
            {
                Directory.CreateDirectory(System.IO.Path.Combine(path, name));
            }
            catch (ArgumentNullException)
            {
                // Null arguments reach the caller unwrapped, while every other failure, including
                // I/O and access errors, becomes a VersionControlException. The comment parameter
                // is not used.
                throw;
            }
            catch (Exception ex)
            {
                throw new VersionControlException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override IRevision[] GetHistoryInternal(string fileName)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string[] CheckOutInternal(string fileName, IRevision revision)
        {
            try
            {
                var sampleCommand = GetCommand(CommandLineCommands.GetLatest);
                // A missing or blank GetLatest template makes checkout do nothing. The method
                // returns null on every path.
                if (sampleCommand == null)
                    return null;
                sampleCommand = PrepareToken(sampleCommand, "($ScriptsFolder)", CurrentPath);
                Execute(sampleCommand, verify.ContainsKey(CommandLineCommands.GetLatest) ? verify[CommandLineCommands.GetLatest] : null);

            }
            catch (Exception ex)
            {
                throw new VersionControlException(ex);
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void RevertInternal(IEnumerable<string> filesToRevert = null)
        {
            try
            {
                var sampleCommand = GetCommand(CommandLineCommands.Revert);
                if (sampleCommand == null)
                    return;
                sampleCommand = PrepareToken(sampleCommand, "($ScriptsFolder)", CurrentPath);
                Execute(sampleCommand, verify.ContainsKey(CommandLineCommands.Revert) ? verify[CommandLineCommands.Revert] : null);
            }
            catch (Exception ex)
            {
                throw new VersionControlException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void CheckInInternal(IList<IRevisionItem> changeset, string comment)
        {
            try
            {
                // Pending items are sent by change type in a fixed order: deletes, then adds, then
                // edits, each as its own command run. Only after these does the commit command
                // run, and a failure in any step stops the rest.
                ApplyCommand(CommandLineCommands.Delete, changeset.Where(item => item.ChangeType == ChangeType.Deleted), comment);
                ApplyCommand(CommandLineCommands.Add, changeset.Where(item => item.ChangeType == ChangeType.Added), comment);
                ApplyCommand(CommandLineCommands.Edit, changeset.Where(item => item.ChangeType == ChangeType.Modified), comment);
                var sampleCommand = GetCommand(CommandLineCommands.Commit);
                if (sampleCommand == null)
                    return;
                sampleCommand = PrepareToken(sampleCommand, "($ScriptsFolder)", CurrentPath);
                // ($Message) receives the comment flattened to one line with its quotes escaped.
                // ($MessageFile) below receives the path of a temp file that holds the raw
                // comment, so multi-line text survives.
                sampleCommand = PrepareToken(sampleCommand, "($Message)", EscapeArgument(comment));
                // Lowercasing both sides matches the case-insensitive search that Replace uses, so
                // ($messagefile) also triggers the temp file.
                if (sampleCommand.ToLowerInvariant().Contains("($MessageFile)".ToLowerInvariant()))
                {
                    // The temp file exists only while the command runs and is deleted when the
                    // using block ends.
                    using (var messageFile = new CommandLineMessageFile(comment))
                    {
                        string token = messageFile.FilePath;
                        Execute(PrepareToken(sampleCommand, "($MessageFile)", token), verify.ContainsKey(CommandLineCommands.Commit) ? verify[CommandLineCommands.Commit] : null);

                    }
                }
                else
                {
                    Execute(sampleCommand, verify.ContainsKey(CommandLineCommands.Commit) ? verify[CommandLineCommands.Commit] : null);
                }
            }
            catch (Exception ex)
            {
                throw new VersionControlException(ex);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override string GetFileTextInternal(string path, string revisionId = null)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void DownloadFilesInternal(string destinationPath, string revisionId)
        {
            throw new NotSupportedException();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override bool PingInternal()
        {
            // Reachability is not tested, and the client always reports success.
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void Execute(string commands, Verify verify)
        {
            // Each non-empty line of the template is a separate program run, in order. Carriage
            // returns are dropped so CRLF and LF templates split the same way, and a failed check
            // on one line stops the lines after it.
            foreach (var command in commands.Replace("\r", "").Split(new[] { "\n" }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(command))
                {
                    var trimmedCommand = command.Trim();

                    Process process = new Process();
                    // The executable is either the leading quoted part, quotes included, or the
                    // text up to the first space. For "\"C:\Program Files\x\tool.exe\" commit -m
                    // hi" it is the quoted path. FileName then drops the quotes, and Arguments
                    // becomes " commit -m hi" with its leading space.
                    string executableFile = trimmedCommand.StartsWith("\"") && trimmedCommand.IndexOf('"', 1) > 0 ? trimmedCommand.Substring(0, trimmedCommand.IndexOf('"', 1) + 1) : trimmedCommand.Split(new[] { ' ' })[0];
                    process.StartInfo.FileName = executableFile.Trim('"');
                    // Programs start in the repository's local folder, so relative paths in the
                    // template resolve there.
                    process.StartInfo.WorkingDirectory = RepositoryInfo.LocalFolder;
                    process.StartInfo.Arguments = trimmedCommand.Substring(executableFile.Length);
                    process.StartInfo.CreateNoWindow = true;
                    process.StartInfo.RedirectStandardOutput = true;
                    process.StartInfo.RedirectStandardInput = true;
                    process.StartInfo.RedirectStandardError = true;
                    process.StartInfo.UseShellExecute = false;
                    StringBuilder outputData = new StringBuilder();
                    // Standard output lines are gathered asynchronously and appended with no
                    // separator between them.
                    process.OutputDataReceived += (s, e) => outputData.Append(e.Data);
                    try
                    {
                        process.Start();
                        // Stdout is read through events while stderr is read synchronously, so
                        // both pipes keep draining and a process that fills either one does not
                        // block.
                        process.BeginOutputReadLine();
                        string errorString = process.StandardError.ReadToEnd();
                        process.WaitForExit();
                        // The text passed to the verifier and shown in errors is all of stdout
                        // followed by all of stderr.
                        string output = outputData + errorString;
                        int exitCode = process.ExitCode;
                        // With no verifier the exit code is ignored. Otherwise a false result
                        // throws with the command, the combined output and the exit code.
                        if ((verify != null && !verify(exitCode, output)))
                        {
                            throw new VersionControlException(string.Format(VersionControlSR.CommandLineError, trimmedCommand, output, exitCode));
                        }
                    }
                    finally
                    {
                        process.Close();
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void InitializeVerifier()
        {
            var interpreter = new Interpreter();
            foreach (var command in RepositoryInfo.Config.Commands.Where(command => !string.IsNullOrWhiteSpace(command.Value.Verify)))
            {
                // DynamicExpresso compiles each Verify text into a delegate whose parameters are
                // named exitCode and output, so an expression such as "exitCode == 0" can use them
                // directly.
                verify[command.Key] = interpreter.ParseAsDelegate<Verify>(command.Value.Verify);
            }
        }

        private delegate bool Verify(int exitCode, string output);

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string GetCommand(CommandLineCommands command)
        {
            CommandLineCommand commandLine;
            // Returns null when the command is not configured or its template is blank. Every
            // caller treats null as a reason to skip the operation.
            if (!RepositoryInfo.Config.Commands.TryGetValue(command, out commandLine))
                return null;
            if (string.IsNullOrWhiteSpace(commandLine.CommandLine))
                return null;
            return commandLine.CommandLine;
        }

        private class CommandLineMessageFile : IDisposable
        {
            private string filepath;

            [MethodImpl(MethodImplOptions.NoInlining)]
            public CommandLineMessageFile(string comment)
            {
                // GetTempFileName creates an empty file with a unique name, which is then
                // overwritten with the comment as given.
                filepath = Path.GetTempFileName();
                File.WriteAllText(filepath, comment);
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            ~CommandLineMessageFile()
            {
                // The finalizer runs only when Dispose was skipped or failed, because Dispose suppresses
                // finalization; it then removes the temp file without throwing.
                try
                {
                    if (filepath != null)
                        File.Delete(filepath);
                }
                catch (Exception)
                {
                }
            }

            public string FilePath
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return filepath; }
            }

            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                File.Delete(filepath);
                System.GC.SuppressFinalize(this);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ApplyCommand(CommandLineCommands command, IEnumerable<IRevisionItem> items, string comment)
        {
            var commandLine = GetCommand(command);
            // Nothing runs when the command is not configured or the change type has no items, so
            // an empty group issues no add, delete or edit call.
            if (commandLine == null || !items.Any())
                return;

            // The list is built only if the template contains the token, because Replace calls the
            // factory once per occurrence. Files and folders go to separate tokens as
            // space-separated paths; for example, "a.sql" and "My Dir\b.sql" give a.sql "My
            // Dir\b.sql".
            commandLine = Replace(commandLine, "($Files)", () => items.Where(item => item.ItemType == RevisionItemType.File)
                                .Aggregate("", (list, rev) => list + (list.Length == 0 ? QuoteIfNeeded(rev.Path) : " " + QuoteIfNeeded(rev.Path))));
            commandLine = Replace(commandLine, "($Folders)", () => items.Where(item => item.ItemType == RevisionItemType.Folder)
                                .Aggregate("", (list, rev) => list + (list.Length == 0 ? QuoteIfNeeded(rev.Path) : " " + QuoteIfNeeded(rev.Path))));
            commandLine = PrepareToken(commandLine, "($Message)", EscapeArgument(comment));
            if (commandLine.ToLowerInvariant().Contains("($MessageFile)".ToLowerInvariant()))
            {
                using (var messageFile = new CommandLineMessageFile(comment))
                {
                    string tokenString = messageFile.FilePath;
                    Execute(PrepareToken(commandLine, "($MessageFile)", tokenString), verify.ContainsKey(command) ? verify[command] : null);

                }
            }
            else
            {
                Execute(commandLine, verify.ContainsKey(command) ? verify[command] : null);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string QuoteIfNeeded(string token)
        {
            // Only spaces trigger quoting. A path containing tabs or quotes is returned unchanged.
            if (token.Contains(' '))
                return "\"" + token + "\"";
            return token;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static string EscapeArgument(string value)
        {
            // Null or empty input is returned as it is, and appending null adds nothing, so
            // ($Message) is then replaced by nothing.
            if (string.IsNullOrEmpty(value))
                return value;
            // Line breaks become spaces so the message stays on the single command line that
            // Execute runs.
            value = value.Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
            // Each quote becomes backslash-quote, and any backslashes right before it are doubled:
            // say "hi" becomes say \"hi\", and x\" becomes x\\\".
            return Regex.Replace(value, @"(\\*)""", @"$1$1\""");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string PrepareToken(string token, string template, string value)
        {
            return Replace(token, template, () => value);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private string Replace(string text, string token, Func<string> value)
        {
            int pos = 0;
            int lastPos = 0;
            StringBuilder sb = new StringBuilder();
            // The search is ordinal and case-insensitive and resumes after each replacement, so
            // inserted text is never searched again. The factory is called once per match and
            // never when the token is absent; for "a ($X) b ($x)" with ($X) set to "1", the result
            // is "a 1 b 1".
            while ((pos = text.IndexOf(token, lastPos, StringComparison.OrdinalIgnoreCase)) >= 0)
            {
                sb.Append(text.Substring(lastPos, pos - lastPos));
                sb.Append(value());
                lastPos = pos + token.Length;
            }
            sb.Append(text.Substring(lastPos));
            return sb.ToString();
        }
    }
}

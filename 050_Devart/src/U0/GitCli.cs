/*
 * Drives the git command line for one working folder inside a repository. The constructor walks up
 * from that folder to the nearest one holding a ".git" entry, records the working folder's path
 * relative to it, and resolves the git directory. Each public method builds an argument string,
 * escaping values with QuoteArgument or QuotePath, and runs it in either the repository root or
 * the working folder. EnsureSuccess then turns a positive exit code into an exception. Log and
 * show output is requested in a fixed format that ReadRevisionAsync and ParseChangedItems parse
 * line by line; commit, update-index and log feed data through standard input before the result is
 * awaited.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devart.Shell.Common.Utils;
using Devart.SytaTor;
using Devart.SytaTor.VersionControl;
using Devart.SytaTor.VersionControl.Clients.Git;
#nullable enable
namespace U0
{
    internal class GitCli
    {
        private readonly string _repositoryPath;

        /// <summary>
        /// Stays null when ".git" is a file with no "gitdir:" line.
        /// </summary>
        private readonly string? _gitDirectory;

        private readonly string _workingFolderPath;

        /// <summary>
        /// Path from the repository root down to the working folder: repository C:\r with working
        /// folder C:\r\a\b gives "a\b". It is empty when the working folder is the root itself.
        /// </summary>
        private readonly string _relativeWorkingFolderPath;

        /// <summary>
        /// The parsed value has unspecified kind, and ToLocalTime treats that as UTC, so adding
        /// Unix seconds and converting gives the local commit time.
        /// </summary>
        private readonly DateTime _unixEpoch = DateTime.ParseExact("1970-01-01", "yyyy-MM-dd", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Archives fileName as it stands at the revision into a temporary revision.zip inside
        /// pathToExportTo, extracts every file entry beside it, and deletes the zip in the finally
        /// block even when extraction throws.
        /// </summary>
        public async Task ExportRevisionAsync(CancellationToken cancellation, string? revision, string pathToExportTo, string fileName)
        {
            string zipPath = Path.Combine(pathToExportTo, "revision.zip");
            if (string.IsNullOrEmpty(revision))
                revision = "head";
            // The -5 option picks a middle zip compression level; the archive is written straight
            // to zipPath.
            var result = await new QHk(WorkingFolderPath, $"archive --format=zip -5 {QuoteArgument(revision)} {QuoteArgument(fileName)} --output \"{zipPath}\"")
                .WHE(cancellation);
            EnsureSuccess(result);
            try
            {
                await Task.Run(delegate
                {
                    using ZipArchive zipArchive = new ZipArchive(File.OpenRead(zipPath));
                    foreach (ZipArchiveEntry entry in zipArchive.Entries)
                    {
                        // Folder entries end with "/" or have an empty Name and are skipped; their
                        // folders are made by CreateDirectory when a file inside them is written.
                        if (!entry.FullName.EndsWith("/") && !string.IsNullOrEmpty(entry.Name))
                        {
                            // Rooted entry paths lose their root so they still land under
                            // pathToExportTo: on Windows "\a\b.txt" has root "\" and becomes
                            // "a\b.txt".
                            string entryPath = entry.FullName.Replace('/', Path.DirectorySeparatorChar);
                            if (Path.IsPathRooted(entryPath))
                            {
                                entryPath = entryPath.Substring(Path.GetPathRoot(entryPath).Length);
                            }
                            string targetPath = Path.Combine(pathToExportTo, entryPath);
                            Directory.CreateDirectory(Path.GetDirectoryName(targetPath));
                            // FileMode.Create overwrites a file already at the target path.
                            using (FileStream destination = new FileStream(targetPath, FileMode.Create))
                            {
                                using (Stream source = entry.Open())
                                {
                                    source.CopyTo(destination);
                                }
                            }
                            // Gives the extracted file the timestamp stored in the archive rather
                            // than the extraction time.
                            File.SetLastWriteTime(targetPath, entry.LastWriteTime.UtcDateTime);
                        }
                    }
                });
            }
            finally
            {
                // remove temporary zip
                if(File.Exists(zipPath)) File.Delete(zipPath);
            }
        }

        public GitCli(string workingFolderPath)
        {
            if (!Directory.Exists(workingFolderPath))
            {
                throw new wHq("Working folder " + workingFolderPath + " does not exist", AHv.None);
            }
            _workingFolderPath = workingFolderPath;
            DirectoryInfo directoryInfo = new DirectoryInfo(workingFolderPath);
            Stack<string> stack = new Stack<string>();
            // Each folder without ".git" has its name pushed before moving to the parent. For
            // C:\r\a\b with .git in C:\r, "b" then "a" are pushed; a Stack enumerates in pop
            // order, so the Join below gives "a\b".
            while(directoryInfo != null && !directoryInfo.EnumerateFileSystemInfos(".git", SearchOption.TopDirectoryOnly).Any())
            {
                stack.Push(directoryInfo.Name);
                directoryInfo = directoryInfo.Parent;
            }
            // The walk ran past the file-system root without finding ".git".
            if(directoryInfo == null)
            {
                throw new wHq(Devart.SytaTor.VersionControlSR.GitRepositoryNotFound, AHv.None);
            }
            char directorySeparatorChar = Path.DirectorySeparatorChar;
            _relativeWorkingFolderPath = string.Join(directorySeparatorChar.ToString(), stack);
            _repositoryPath = directoryInfo.FullName;
            _gitDirectory = Path.Combine(RepositoryPath, ".git");
            // When ".git" is a file rather than a folder, its "gitdir:" line names the real git
            // directory. The text after the prefix is used, or null if no line has it.
            if(File.Exists(GitDirectory))
            {
                _gitDirectory = File.ReadAllLines(GitDirectory!).Where(line => line.StartsWith("gitdir:")).Select(line => line.Substring("gitdir:".Length).TrimStart()).FirstOrDefault();
            }
        }

        public string RepositoryPath => _repositoryPath;

        public string? GitDirectory => _gitDirectory;

        public string WorkingFolderPath => _workingFolderPath;

        public string RelativeWorkingFolderPath => _relativeWorkingFolderPath;

        /// <summary>
        /// Relative inputs are taken as relative to the working folder: "x.sql" with
        /// RelativeWorkingFolderPath "a\b" gives "a\b\x.sql". Rooted inputs are made relative to
        /// the repository root by FileUtils.EvaluateRelativePath.
        /// </summary>
        public string GetRepositoryRelativePath(string relativePath)
        {
            if(!Path.IsPathRooted(relativePath))
            {
                 return Path.Combine(RelativeWorkingFolderPath, relativePath);
            }
            return FileUtils.EvaluateRelativePath(RepositoryPath, relativePath);
        }

        /// <summary>
        /// Reads HEAD directly first: "ref: refs/heads/main" followed by a newline gives "main". A
        /// detached HEAD holds a hash instead, so name stays null and rev-parse --abbrev-ref is
        /// run.
        /// </summary>
        public async Task<string> GetCurrentBranchAsync(CancellationToken cancellation)
        {
            var headFile = Path.Combine(GitDirectory!, "HEAD");
            string? name = null;
            if(File.Exists(headFile))
            {
                var head = File.ReadAllText(headFile);
                if(head.StartsWith("ref: refs/heads/"))
                {
                    name = head.Substring("ref: refs/heads/".Length);
                }
            }
            if(string.IsNullOrEmpty(name))
            {
                var result = await new QHk(RepositoryPath, "rev-parse --abbrev-ref head").WHE(cancellation);
                name = EnsureSuccess(result).Output;
            }
            // Drops the line ending kept from the HEAD file or the command output.
            return name!.TrimEnd('\r', '\n');
        }

        public async Task<string[]> GetBranchesAsync(CancellationToken cancellation)
        {
            var result = await new QHk(RepositoryPath, "branch")
                .WHE(cancellation);
            // Every line of branch output starts with a two-character marker ("* " for the current
            // branch, two spaces otherwise), which Substring(2) removes.
            return EnsureSuccess(result).Output.Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(x => x.Substring(2)).ToArray();
        }

        public async Task<string> CheckoutAsync(CancellationToken cancellationToken, string refName)
        {
            var result = await new QHk(RepositoryPath, $"checkout {QuoteArgument(refName)}").WHE(cancellationToken);
            return EnsureSuccess(result).Output;
        }

        public async  Task<string> GetHeadRevisionAsync(CancellationToken cancellationToken)
        {
            var result = await new QHk(RepositoryPath, "rev-parse head").WHE(cancellationToken);
            return EnsureSuccess(result).Output;
        }

        /// <summary>
        /// With both commits null, QuoteArgument yields empty strings and TrimEnd removes the
        /// leftover spaces. Empty output gives an empty array; otherwise the final newline is
        /// trimmed so the split has no empty last element.
        /// </summary>
        public async Task<string[]> GetChangedFilesAsync(CancellationToken cancellationToken, string? commit1 = null, string? commit2 = null)
        {
            var args = $"diff --name-only {QuoteArgument(commit1)} {QuoteArgument(commit2)}".TrimEnd();
            var result = await new QHk(RepositoryPath, args).WHE(cancellationToken);
            var commandResult = EnsureSuccess(result);
            return string.IsNullOrEmpty(commandResult.Output) ? Array.Empty<string>() : commandResult.Output.TrimEnd('\n')
                .Split('\n');
        }

        /// <summary>
        /// An empty revisionId lists the index with ls-files; otherwise ls-tree lists the
        /// revision's tree recursively. Empty output still yields one empty string, since splitting
        /// "" returns [""].
        /// </summary>
        public async Task<string[]> GetFilesAsync(CancellationToken cancellationToken, string? path, string revisionId)
        {
            var refName = string.IsNullOrEmpty(revisionId) ? "ls-files" : $"ls-tree --name-only -r {QuoteArgument(revisionId)}";
            var result = await new QHk(path ?? WorkingFolderPath,
                $"{refName}").WHE(cancellationToken);
            return EnsureSuccess(result).Output.TrimEnd('\n').Split('\n');
        }

        public async Task<string> GetFileContentAsync(CancellationToken cancellationToken, string path, string? revisionId = null)
        {
            // Builds "show rev:path"; revision and path are quoted separately around the colon.
            string arguments = "show " + QuoteArgument(revisionId ?? "HEAD") + ":" + QuotePath(path);
            QHk process = new QHk(RepositoryPath, arguments);
            StreamReader? outputStream = null;
            try
            {
                Task<PartialResult> task = process.UHC(out outputStream, cancellationToken);
                // All output is read before the exit task is awaited. A process writing a large
                // file would otherwise block on a full pipe.
                string result = await ReadOutputAsync(outputStream);
                PartialResult partialResult = await task;
                if (partialResult.ExitCode > 0)
                {
                    // The error is reported as FileNotFound only when git's message names both
                    // this path and this revision; when revisionId is null the second check looks
                    // for "in 'HEAD'".
                    throw new wHq(partialResult.ErrorDetails, (partialResult.ErrorDetails.Contains("fatal: Path '" + path + "'", StringComparison.InvariantCultureIgnoreCase) && partialResult.ErrorDetails.Contains("in '" + (revisionId ?? "HEAD") + "'", StringComparison.InvariantCultureIgnoreCase)) ? AHv.FileNotFound : AHv.None);
                }
                return result;
            }
            finally
            {
                // Closes the reader on both the success and the throw path.
                outputStream?.Close();
            }
        }

        /// <summary>
        /// Switches backslashes to the forward slashes git uses in paths and adds outer quotes:
        /// a\b.sql becomes "a/b.sql".
        /// </summary>
        private string QuotePath(string path)
        {
            return "\"" + path.Replace('\\', '/') + "\"";
        }

        /// <summary>
        /// Quotes by Windows command-line rules, where backslashes are literal unless they precede
        /// a quote. Null or empty returns an empty string, so an optional argument simply vanishes.
        /// </summary>
        private static string QuoteArgument(string? value)
        {
            if (string.IsNullOrEmpty(value))
                return string.Empty;
            StringBuilder builder = new StringBuilder("\"");
            int backslashes = 0;
            foreach (char ch in value!)
            {
                if (ch == '\\')
                {
                    backslashes++;
                    continue;
                }
                // Backslashes before a quote are doubled and one more escapes the quote: a\"b
                // becomes "a\\\"b". Before any other character they are written as they were.
                builder.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
                builder.Append(ch);
                backslashes = 0;
            }
            // Trailing backslashes are doubled because the closing quote follows: c:\dir\ becomes
            // "c:\dir\\".
            builder.Append('\\', backslashes * 2);
            builder.Append('"');
            return builder.ToString();
        }

        public async Task PushAsync(CancellationToken cancellationToken)
        {
            var result = await new QHk(WorkingFolderPath, "push")
                .WHE(cancellationToken);
            EnsureSuccess(result);
        }

        public async Task CommitAsync(CancellationToken cancellationToken, string commitMessage)
        {
            // --file=- makes git read the message from standard input, so the message needs no
            // quoting.
            var task = new QHk(RepositoryPath, "commit --file=-").uHO(out var stdIn, cancellationToken);
            try
            {
                // Disposing the writer closes standard input, letting git see end of input before
                // its result is awaited.
                using (stdIn)
                {
                    await stdIn.WriteAsync(commitMessage);
                }
            } catch (System.Text.EncoderFallbackException ex)
            {
                throw new wHq(ex.Message, ex);
            }
            EnsureSuccess(await task);
        }

        public async Task<string> PullAsync(CancellationToken cancellationToken)
        {
            var result = await new QHk(RepositoryPath, "pull")
                .WHE(cancellationToken);
            return EnsureSuccess(result).Output;
        }

        public async Task<IRevision> GetRevisionAsync(CancellationToken cancellationToken, string revision)
        {
            // The format writes a leading newline, then hash, author name, Unix-seconds date and
            // message body, then a NUL line. With -z, the name-status list that follows is
            // NUL-separated.
            var args = $"show {QuoteArgument(revision)} --name-status --pretty=format:%x0A%H%n%aN%n%ad%n%B%n%x00 --date=unix -z";

            var process = new QHk(WorkingFolderPath, args)
                .UHC(out var outputStream, cancellationToken);
            IRevision result;
            using (outputStream)
            {
                // The first line is the empty line from %x0A. Null means there was no output at
                // all, so the exit code is checked to surface git's error.
                if (await outputStream.ReadLineAsync() == null)
                {
                    EnsureSuccess(process.Result);
                }
                result = await ReadRevisionAsync(outputStream, true);
            }
            EnsureSuccess(process.Result);
            return result;
        }

        private static async Task<string> ReadOutputAsync(StreamReader stdOut)
        {
            using MemoryStream memoryStream = new MemoryStream();
            await stdOut.BaseStream.CopyToAsync(memoryStream);
            memoryStream.Seek(0L, SeekOrigin.Begin);
            var encoding = FileUtils.GetEncoding(memoryStream);
            return await new StreamReader(memoryStream, encoding).ReadToEndAsync();
        }

        /// <summary>
        /// Reads hash, author and seconds on their own lines, then message lines up to the "\0"
        /// line. Without fullDescribe only the first message line is kept, since Length is zero
        /// only before the first append. The next line holds the change list, parsed only with
        /// fullDescribe; otherwise changedItems stays null.
        /// </summary>
        private async Task<Revision> ReadRevisionAsync(StreamReader stdOut, bool fullDescribe)
        {
            string id = await stdOut.ReadLineAsync();
            string authorName = await stdOut.ReadLineAsync();
            long seconds = long.Parse(await stdOut.ReadLineAsync());
            DateTime date = _unixEpoch.AddSeconds(seconds).ToLocalTime();
            StringBuilder commentLines = new StringBuilder();

            string line;
            while ((line = await stdOut.ReadLineAsync()) != "\0")
            {
                if (fullDescribe || commentLines.Length == 0)
                    commentLines.AppendLine(line);
            }

            IList<IRevisionItem>? changedItems = null;
            line = await stdOut.ReadLineAsync();
            if(fullDescribe)
            {
                changedItems = ParseChangedItems(line).ToArray();
            }
            return new Revision(id, changedItems, commentLines.ToString(), date, authorName);
        }

        /// <summary>
        /// A limit of zero or less leaves the count unlimited. Only the first describeLimit
        /// revisions get full messages and changed items; zero or less means all.
        /// </summary>
        public async Task<IEnumerable<IRevision>> GetLogAsync(CancellationToken cancellationToken, int limit, int describeLimit, IEnumerable<string>? paths = null)

        {
            // Given paths are sent on standard input after "--"; with none, "-- ." limits the log
            // to the working folder.
            bool hasPaths = paths?.Any() == true;
            string pathArg = (hasPaths ? "--stdin" : "-- .");
            // --follow is added when fewer than two paths are given, including none: ["a"] gets
            // it, ["a","b"] does not.
            string followArg = paths?.ElementAtOrDefault(1) == null ? "--follow" : string.Empty;
            string limitArg = limit > 0 ? string.Format("-{0:d}", limit) : string.Empty;
            if(describeLimit <= 0)
            {
                describeLimit = int.MaxValue;
            }
            var process = new QHk(WorkingFolderPath, "log --name-status --pretty=format:%x0A%H%n%aN%n%ad%n%B%n%x00 --date=unix -z " + followArg + " " + limitArg + " " + pathArg)
                .xHK(out var inputStream, out var outputStream, cancellationToken);
            IEnumerable<IRevision> revisions = Enumerable.Empty<IRevision>();
            // Disposing the input writer before reading closes standard input so git can start
            // producing output.
            using (inputStream)
            {
                if (hasPaths)
                {
                    await inputStream.WriteLineAsync("--");
                    foreach (string path in paths!)
                    {
                        await inputStream.WriteLineAsync(path.Replace('/', '\\'));
                    }
                }
            }
            using (outputStream)
            {
                // Skips the empty line written by %x0A before the first revision.
                await outputStream.ReadLineAsync();
                for (int i = 0; !outputStream.EndOfStream; i++)
                {
                    revisions = revisions.Append(await ReadRevisionAsync(outputStream, i < describeLimit));
                }
            }

            EnsureSuccess(await process);
            return revisions;
        }

        /// <summary>
        /// new char[1] holds one '\0', so the line splits on NUL. Each status token is followed by
        /// one path, or by old then new paths for C and R; only the first character is matched, so
        /// "R100" counts as R. The loop ends at the first empty token. For example
        /// "M\0a.sql\0R100\0b\0c\0" yields Modified a.sql, then Renamed from b to c.
        /// </summary>
        private IEnumerable<IRevisionItem> ParseChangedItems(string line)
        {
            string[] source = line.Split(new char[1]);

            for (int i = 0; source[i].Length > 0; i++)
            {
                (ChangeType changeType, string? oldName, string newName) change = source[i][0] switch
                {
                    'A' => (ChangeType.Added, null, source[++i]),
                    'C' => (ChangeType.Added, source[++i], source[++i]),
                    'D' => (ChangeType.Deleted, null, source[++i]),
                    'R' => (ChangeType.Renamed, source[++i], source[++i]),
                    'T' or 'U' or 'M' => (ChangeType.Modified, null, source[++i]),
                    _ => throw new wHq("Unable to parse diff line " + line, AHv.None),
                };
                yield return new RevisionItem(RevisionItemType.File, change.changeType, null, change.newName, change.oldName);
            }
        }

        /// <summary>
        /// The default pathspec "**" is quoted so the shell passes it to git unexpanded.
        /// </summary>
        public async Task AddAllAsync(CancellationToken cancellationToken, string pathspec = "**")
        {
            var result = await new QHk(WorkingFolderPath, $"add --all {QuoteArgument(pathspec)}").WHE(cancellationToken);
            EnsureSuccess(result);
        }

        /// <summary>
        /// Each path is quoted by ToIndexPath and ended with '\n' for --stdin; --add and --remove
        /// let new and deleted files be staged too.
        /// </summary>
        public async Task UpdateIndexAsync(CancellationToken cancellationToken, IEnumerable<string> files)
        {
            var process = new QHk(WorkingFolderPath, "update-index --add --remove --stdin").uHO(out var stdin, cancellationToken);
            try
            {
                using (stdin)
                {
                    foreach (string file in files.Select(ToIndexPath))
                    {
                        await stdin.WriteAsync(file);
                        await stdin.WriteAsync('\n');
                    }
                }
            }
            catch (System.Text.EncoderFallbackException ex)
            {
                throw new wHq(ex.Message, ex);
            }

            var result = await process;
            EnsureSuccess(result);
        }


        private string ToIndexPath(string path)
        {
            return QuotePath(path);
        }

        /// <summary>
        /// Restores only the working folder. With the defaults and no source the arguments are
        /// restore --staged --worktree followed by the quoted folder, for example "C:/r/a" with
        /// slashes from QuotePath.
        /// </summary>
        public async Task RestoreAsync(CancellationToken cancellationToken, bool workTree = true, bool index = true, string? source = null)
        {
            string strIndex = index ? " --staged" : string.Empty;
            string strTree = workTree ? " --worktree" : string.Empty;
            string strSource = string.IsNullOrEmpty(source) ? string.Empty : $" --source={QuoteArgument(source)}";
            string args = $"restore{strSource}{strIndex}{strTree} {QuotePath(WorkingFolderPath)}";
            var result = await new QHk(RepositoryPath, args).WHE(cancellationToken);
            EnsureSuccess(result);
        }

        /// <summary>
        /// Only a positive exit code throws; zero and negative pass. The same result is returned so
        /// calls can read Output right away.
        /// </summary>
        private TResult EnsureSuccess<TResult>(TResult result) where TResult : PartialResult
        {
            if (result.ExitCode > 0)
            {
                throw new wHq(result.ErrorDetails, AHv.None);
            }
            return result;
        }
    }
}

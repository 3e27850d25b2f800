/*
 * Runs a version control system purely through shell command lines that the user configures. Each
 * operation looks up a command template in the repository config, fills in placeholders such as
 * ($ScriptsFolder), ($Files), ($Folders), ($Message) and ($MessageFile), and passes the text to
 * RunCommands. RunCommands starts one process per line inside the local folder and collects its
 * output. A configured Verify expression, compiled once at construction, judges each process's
 * exit code and output, and a false result raises VersionControlException.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.SytaTor.Utils;
using Devart.SytaTor.VersionControl;
using DynamicExpresso;
using Fp5u;

namespace Devart.SytaTor.VersionControl.CommandLine
{
	internal class CommandLineVersionControlClient : VersionControlClientBase
	{
		public CommandLineVersionControlClient(IRepositoryInfo a) : base(a)
		{
			// SetRepositoryInfo must run before InitializeVerifiers, which reads Config through
			// GetRepositoryInfo; the cast throws InvalidCastException when the info is not a
			// CommandLineRepositoryInfo.
			this.folderState = new upeU(a, base.LocalFolder);
			this.SetRepositoryInfo((CommandLineRepositoryInfo)a);
			this.InitializeVerifiers();
		}

		private CommandLineRepositoryInfo GetRepositoryInfo()
		{
			return this.repositoryInfo;
		}

		private void SetRepositoryInfo(CommandLineRepositoryInfo a)
		{
			this.repositoryInfo = a;
		}

		private string GetScriptsFolder()
		{
			// Ensures a trailing backslash, so "C:\repo" becomes "C:\repo\" while "C:\repo\" is
			// returned unchanged.
			if (!base.LocalFolder.EndsWith("\\"))
			{
				return base.LocalFolder + "\\";
			}
			return base.LocalFolder;
		}

		protected override async Task InitializeInternal(CancellationToken a)
		{
			try
			{
				await this.CheckOutInternal(a, null, null);
			}
			catch (IOException ex)
			{
				throw new VersionControlException(ex);
			}
		}

		protected override Task ConnectInternal(CancellationToken a)
		{
			if (!Directory.Exists(this.GetRepositoryInfo().LocalFolder))
			{
				// The wrapped message is the default text of a fresh DirectoryNotFoundException
				// and names no path.
				throw new VersionControlException(new DirectoryNotFoundException().Message);
			}

			return Task.CompletedTask;
		}

		protected override Task<string[]> GetSubfoldersInternal(CancellationToken a, string b)
		{
			try
			{
				// A null or empty path yields an empty array without touching the disk; otherwise
				// the full paths of the immediate subdirectories are returned.
				return !string.IsNullOrEmpty(b)
					? Task.FromResult(Directory.GetDirectories(b))
					: Task.FromResult(Array.Empty<string>());
			}
			catch (UnauthorizedAccessException e)
			{
				throw new VersionControlException(e);
			}
			catch (PathTooLongException e)
			{
				throw new VersionControlException(e);
			}
			catch (IOException e)
			{
				throw new VersionControlException(e);
			}
		}

		protected override Task CreateFolderInternal(CancellationToken a, string b, string c, string e)
		{
			try
			{
				Directory.CreateDirectory(Path.Combine(b, c));
				return Task.CompletedTask;
			}
			catch (ArgumentNullException)
			{
				throw;
			}
			catch (Exception ex)
			{
				throw new VersionControlException(ex);
			}
		}

		protected override async Task<string[]> CheckOutInternal(CancellationToken a, string b, IRevision c)
		{
			try
			{
				// A missing or blank template returns null, so nothing runs and the method still
				// succeeds; the result is always null.
				string command = this.GetCommandLine(CommandLineCommands.GetLatest);
				if (command != null)
				{
					command = this.ReplaceToken(command, "($ScriptsFolder)", this.GetScriptsFolder());
					// Without a verifier for this command, any exit code and output are accepted.
					await this.RunCommands(a, command, this.verifiers.ContainsKey(CommandLineCommands.GetLatest) ? this.verifiers[CommandLineCommands.GetLatest] : null);
				}
				return null;
			}
			catch (Exception ex)
			{
				throw new VersionControlException(ex);
			}
		}

		protected override async Task RevertInternal(CancellationToken a, IEnumerable<string> b = null)
		{
			try
			{
				string command = this.GetCommandLine(CommandLineCommands.Revert);
				if (command != null)
				{
					command = this.ReplaceToken(command, "($ScriptsFolder)", this.GetScriptsFolder());
					await this.RunCommands(a, command, this.verifiers.ContainsKey(CommandLineCommands.Revert) ? this.verifiers[CommandLineCommands.Revert] : null);
				}
			}
			catch (Exception ex)
			{
				throw new VersionControlException(ex);
			}
		}

		protected override async Task CheckInInternal(CancellationToken a, IList<IRevisionItem> changeset, string comment)
		{

			try
			{
				// The groups run in the fixed order delete, add, edit and then commit;
				// RunItemCommand skips a group that has no items or no template.
				await this.RunItemCommand(a, CommandLineCommands.Delete, 
					from item in changeset
					where item.ChangeType == ChangeType.Delete
					select item, comment);
				await this.RunItemCommand(a, CommandLineCommands.Add, 
					from item in changeset
					where item.ChangeType == ChangeType.Add
					select item, comment);
				await this.RunItemCommand(a, CommandLineCommands.Edit, 
					from item in changeset
					where item.ChangeType == ChangeType.Edit
					select item, comment);
				string command = this.GetCommandLine(CommandLineCommands.Commit);
				if (command != null)
				{
					command = this.ReplaceToken(command, "($ScriptsFolder)", this.GetScriptsFolder());
					// Replacing ($Message) leaves ($MessageFile) intact, because the search needs
					// the closing parenthesis right after "Message".
					command = this.ReplaceMessage(command, comment);
					if (command.ToLowerInvariant().Contains("($MessageFile)".ToLowerInvariant()))
					{
						// The file holds the raw comment, newlines included, unlike ($Message),
						// which gets a flattened and quoted copy; it is deleted once the command
						// finishes.
						using (TempMessageFile messageFile = new TempMessageFile(comment))
						{
							await this.RunCommands(a, this.ReplaceToken(command, "($MessageFile)", messageFile.GetFileName()), this.verifiers.ContainsKey(CommandLineCommands.Commit) ? this.verifiers[CommandLineCommands.Commit] : null);
						}
					}
					else
					{
						await this.RunCommands(a, command, this.verifiers.ContainsKey(CommandLineCommands.Commit) ? this.verifiers[CommandLineCommands.Commit] : null);
					}
				}
			}
			catch (Exception ex)
			{
				throw new VersionControlException(ex);
			}
		}

		private async Task RunCommands(CancellationToken a, string b, VerifyCallback c)
		{
			// CR is stripped and the text is split on LF, so each non-blank line becomes its own
			// process, run in sequence; a failed verification stops the remaining lines.
			string[] array = b.Replace("\r", "").Split(new char[]
			{
				'\n'
			}, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < array.Length; i++)
			{
				string text = array[i];
				if (!string.IsNullOrWhiteSpace(text))
				{
					text = text.Trim();
					Process process = new Process();
					// A leading quoted token is taken as the program: "\"C:\Program Files\x.exe\"
					// st" gives FileName C:\Program Files\x.exe and Arguments " st". Otherwise the
					// program ends at the first space: "git commit -a" gives "git" and " commit
					// -a".
					string[] array2 = text.StartsWith("\"") && text.IndexOf('"', 1) > 0 ? new string[]
					{
						text.Substring(0, text.IndexOf('"', 1) + 1)
					} : text.Split(new char[]
					{
						' '
					});
					process.StartInfo.FileName = array2[0].Trim('"');
					process.StartInfo.WorkingDirectory = this.GetRepositoryInfo().LocalFolder;
					process.StartInfo.Arguments = text.Substring(array2[0].Length);
					process.StartInfo.CreateNoWindow = true;
					process.StartInfo.RedirectStandardOutput = true;
					process.StartInfo.RedirectStandardInput = true;
					process.StartInfo.RedirectStandardError = true;
					process.StartInfo.UseShellExecute = false;
					StringBuilder outBuilder = new StringBuilder();
					TaskCompletionSource<int> outputTcs = new TaskCompletionSource<int>();
					// Output lines are appended with no separator between them, so a verifier sees
					// stdout as one joined string.
					process.OutputDataReceived += delegate(object s, DataReceivedEventArgs e)
					{
						if (e.Data == null)
						{
							// A null Data marks the end of stdout, so outputTcs completes only
							// after every line has been appended.
							outputTcs.TrySetResult(0);
							return;
						}
						outBuilder.Append(e.Data);
					};
					TaskCompletionSource<int> tcs = new TaskCompletionSource<int>();
					process.Exited += delegate(object s, EventArgs e)
					{
						tcs.SetResult(0);
					};
					// Without this flag the Exited event is never raised, and the wait below would
					// not finish.
					process.EnableRaisingEvents = true;
					using (process)
					{
						process.Start();
						process.BeginOutputReadLine();
						// Stderr is drained while stdout is read asynchronously, so the child
						// cannot block on a full pipe.
						Task<string> stderrReadTask = process.StandardError.ReadToEndAsync();
						// Cancelling kills the process, which closes its streams and fires Exited,
						// so the wait ends. The verifier then still judges the killed run.
						using (a.Register(delegate
						{
							process.Kill();
						}))
						{
							await Task.WhenAll(new Task[]
							{
								stderrReadTask,
								outputTcs.Task,
								tcs.Task
							});
						}
						string toString = outBuilder.ToString();
						string str = await stderrReadTask;
						// The verifier receives stdout followed directly by stderr.
						string arg = toString + str;
						int exitCode = process.ExitCode;
						if (c != null && !c(exitCode, arg))
						{
							throw new VersionControlException(string.Format(VersionControlSR.CommandLineError, text, arg, exitCode));
						}
					}
				}
			}
		}

		private void InitializeVerifiers()
		{
			// Each Verify text is an expression over exitCode and output, for example "exitCode ==
			// 0"; a parse error is thrown out of the constructor.
			Interpreter interpreter = new Interpreter();
			foreach (KeyValuePair<CommandLineCommands, CommandLineCommand> keyValuePair in this.GetRepositoryInfo().Config.Commands)
			{
				if (!string.IsNullOrWhiteSpace(keyValuePair.Value.Verify))
				{
					this.verifiers[keyValuePair.Key] = interpreter.ParseAsDelegate<VerifyCallback>(keyValuePair.Value.Verify, Array.Empty<string>());
				}
			}
		}

		private string GetCommandLine(CommandLineCommands a)
		{
			CommandLineCommand commandLineCommand;
			// Both an absent entry and a blank CommandLine give null, which callers treat as not
			// configured.
			if (this.GetRepositoryInfo().Config.Commands.TryGetValue(a, out commandLineCommand))
			{
				if (string.IsNullOrWhiteSpace(commandLineCommand.CommandLine))
				{
					return null;
				}
				return commandLineCommand.CommandLine;
			}
			else
			{
				return null;
			}
		}

		private async Task RunItemCommand(CancellationToken a, CommandLineCommands b, IEnumerable<IRevisionItem> c, string d)
		{
			string command = this.GetCommandLine(b);
			// c is a deferred query over the changeset, enumerated here by Any and again by each
			// placeholder factory.
			if (command != null && c.Any<IRevisionItem>())
			{
				// The list is built only when the placeholder appears. Files "a.sql" and "my
				// b.sql" give: a.sql "my b.sql". Folder items are left out, so a group holding
				// only folders makes ($Files) empty.
				command = this.ReplacePlaceholder(command, "($Files)", delegate()
				{
					IEnumerable<IRevisionItem> source = from item in c
					where item.ItemType == RevisionItemType.File
					select item;
					return source.Aggregate<IRevisionItem, string>("", delegate(string str, IRevisionItem rev)
					{
						object[] array = new object[4];
						array[0] = str;
						int num = 1;
						string text;
						if (str.Length != 0)
						{
							text = " ";
						}
						else
						{
							text = "";
						}
						array[num] = text;
						array[2] = this.QuoteIfNeeded(rev.Path);
						array[3] = "";
						return string.Concat(array);
					});
				});
				// Same as ($Files), but only folder items are joined.
				command = this.ReplacePlaceholder(command, "($Folders)", delegate()
				{
					IEnumerable<IRevisionItem> source = from rev in c
					where rev.ItemType == RevisionItemType.Folder
					select rev;
					return source.Aggregate<IRevisionItem, string>("", delegate(string str, IRevisionItem rev)
					{
						object[] array = new object[4];
						array[0] = str;
						int num = 1;
						string text;
						if (str.Length != 0)
						{
							text = " ";
						}
						else
						{
							text = "";
						}
						array[num] = text;
						array[2] = this.QuoteIfNeeded(rev.Path);
						array[3] = "";
						return string.Concat(array);
					});
				});
				command = this.ReplaceMessage(command, d);
				command = this.ReplaceToken(command, "($ScriptsFolder)", this.GetScriptsFolder());
				if (command.ToLowerInvariant().Contains("($MessageFile)".ToLowerInvariant()))
				{
					using (TempMessageFile messageFile = new TempMessageFile(d))
					{
						await this.RunCommands(a, this.ReplaceToken(command, "($MessageFile)", messageFile.GetFileName()), this.verifiers.ContainsKey(b) ? this.verifiers[b] : null);
					}
				}
				else
				{
					await this.RunCommands(a, command, this.verifiers.ContainsKey(b) ? this.verifiers[b] : null);
				}
			}
		}

		private string QuoteIfNeeded(string a)
		{
			// Only a space triggers quoting, so "my b.sql" becomes "\"my b.sql\"" and "a.sql"
			// passes through unchanged.
			if (a.Contains(' '))
			{
				return "\"" + a + "\"";
			}
			else
			{
				return a;
			}
		}

		private string ReplaceToken(string a, string b, string c)
		{
			return this.ReplacePlaceholder(a, b, () => c);
		}

		private string ReplaceMessage(string a, string b)
		{
			string quoted = this.QuoteArgument(b);
			// The already-quoted form is replaced first so a template like -m "($Message)" does
			// not end up double-quoted: a comment of fix bug gives -m "fix bug".
			string result = this.ReplaceToken(a, "\"($Message)\"", quoted);
			return this.ReplaceToken(result, "($Message)", quoted);
		}

		private string QuoteArgument(string a)
		{
			// Newlines become spaces and null becomes empty. Backslashes are held back until the
			// next character shows whether they precede a quote, following the Windows
			// argument-parsing rules.
			string text = (a ?? "").Replace("\r\n", " ").Replace('\r', ' ').Replace('\n', ' ');
			StringBuilder stringBuilder = new StringBuilder("\"");
			int backslashes = 0;
			foreach (char ch in text)
			{
				if (ch == '\\')
				{
					backslashes++;
					continue;
				}
				if (ch == '"')
				{
					// A quote after n backslashes gets 2n+1 of them. For example, say "hi" becomes
					// "say \"hi\"", and a\" becomes "a\\\"".
					stringBuilder.Append('\\', backslashes * 2 + 1);
				}
				else
				{
					stringBuilder.Append('\\', backslashes);
				}
				backslashes = 0;
				stringBuilder.Append(ch);
			}
			// A trailing run of backslashes is doubled so the closing quote stays unescaped:
			// C:\dir\ becomes "C:\dir\\".
			stringBuilder.Append('\\', backslashes * 2);
			stringBuilder.Append('"');
			return stringBuilder.ToString();
		}

		private string ReplacePlaceholder(string a, string b, Func<string> c)
		{
			int num = 0;
			int num2 = 0;
			StringBuilder stringBuilder = new StringBuilder();
			// Matching ignores case and scans left to right without overlap. The search resumes
			// after each match in the original string, so inserted text is never rescanned. The
			// factory is called once per match, and with no matches the input comes back
			// unchanged.
			while ((num = a.IndexOf(b, num2, StringComparison.OrdinalIgnoreCase)) >= 0)
			{
				stringBuilder.Append(a.Substring(num2, num - num2));
				stringBuilder.Append(c());
				num2 = num + b.Length;
			}

			stringBuilder.Append(a.Substring(num2));
			return stringBuilder.ToString();
		}

		private upeU folderState;

		private CommandLineRepositoryInfo repositoryInfo;

		private Dictionary<CommandLineCommands, VerifyCallback> verifiers = new Dictionary<CommandLineCommands, VerifyCallback>();

		/// <summary>
		/// The parameter names exitCode and output are the names a Verify expression must use.
		/// </summary>
		private delegate bool VerifyCallback(int exitCode, string output);


		private class TempMessageFile : IDisposable
		{
			public TempMessageFile(string c)
			{
				try
				{
					this.fileName = Path.GetTempFileName();
					// File.WriteAllText writes UTF-8 without a byte order mark.
					File.WriteAllText(this.fileName, c);
				}
				catch
				{
					// On failure any file already created is deleted, and finalization is
					// suppressed so the throwing finalizer does not run for the failed instance.
					GC.SuppressFinalize(this);
					if (this.fileName != null)
					{
						File.Delete(this.fileName);
					}
					throw;
				}
			}


			public string GetFileName()
			{
				return this.fileName;
			}

			public void Dispose()
			{
				File.Delete(this.fileName);
				GC.SuppressFinalize(this);
			}

			/// <summary>
			/// This runs only when Dispose was never called, since both Dispose and the failing
			/// constructor suppress finalization.
			/// </summary>
			~TempMessageFile()
			{
				throw new InvalidOperationException("The instance of this class should be used in a 'using' statement");
			}

			private string fileName;
		}
	}
}

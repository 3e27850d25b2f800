/*
 * Starts a git process through GitProcessLauncher with the stored arguments and working directory,
 * and wraps its exit code and output streams in tasks. The four ExecuteAsync overloads build on
 * one another: the simpler ones close standard input or read standard output to the end for the
 * caller. The process field is shared with KillProcess, which the cancellation token calls. On
 * cancellation it closes the three pipes, waits half a second and kills the process if it is still
 * running.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using System.IO;
using System.Text;

using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl.Clients.Git
{
	class ForceableCancellationTokenRegistration
	{
		private Process process;

		public string Arguments { get; }

		public string WorkingDirectory { get; }


		public ForceableCancellationTokenRegistration(string workingDirectory, string arguments)
		{
			this.WorkingDirectory = workingDirectory;
			this.Arguments = arguments;
		}


		public Task<Result> ExecuteAsync(CancellationToken token)
		{
			StreamWriter input;

			var result = ExecuteAsync(out input, token);

			// Closing standard input right away gives git end-of-input, so a command that reads
			// stdin does not wait for more.
			input.Close();

			return result;
		}


		public Task<PartialResult> ExecuteAsync(out StreamReader output, CancellationToken token)
		{
			StreamWriter input;

			var result = ExecuteAsync(out input, out output, token);

			input.Close();

			return result;
		}

		public Task<PartialResult> ExecuteAsync(out StreamWriter input, out StreamReader output, CancellationToken token)
		{
			// Registering before the check matters: if the token is already cancelled, the
			// callback runs now while process is still null and returns, and the next line throws
			// before anything starts.
			var cancellationReg = token.Register(KillProcess);

			token.ThrowIfCancellationRequested();

			var result = GitProcessLauncher.Start(this.Arguments, this.WorkingDirectory, out this.process);
			// The registration is released once the launcher task finishes, so a later
			// cancellation cannot reach a process that has already ended.
			result.ContinueWith(t => cancellationReg.Dispose());

			// This stream writes UTF-8 with no byte order mark and throws on characters it cannot
			// encode.
			input = new StreamWriter(process.StandardInput.BaseStream, new UTF8Encoding(false, true));
			output = process.StandardOutput;
			var error = process.StandardError;

			// Standard error is drained in the background while the caller reads standard output,
			// so neither pipe is left unread.
			var stderr = error.ReadToEndAsync();

			return Task
				.WhenAll(stderr, result)
				.ContinueWith(t =>
				{
					// A faulted task passes on its AggregateException; a cancelled one with no
					// exception becomes an OperationCanceledException (see GetException).
					if (t.Status != TaskStatus.RanToCompletion)
						throw GetException(t);

					return new PartialResult(result.Result, stderr.Result);
				});
		}


		public Task<Result> ExecuteAsync(out StreamWriter input, CancellationToken token)
		{
			var result = ExecuteAsync(out input, out var output, token);
			// Standard output is read to the end at the same time as the process runs, and its
			// text is paired with the exit code and stderr text.
			var stdout = output.ReadToEndAsync();

			return Task
				.WhenAll(stdout, result)
				.ContinueWith(t =>
				{
					if (t.Status != TaskStatus.RanToCompletion)
						throw GetException(t);

					return new Result(result.Result.ExitCode, result.Result.Error, stdout.Result);
				});
		}


		private Exception GetException(Task task)
		{
			if (task.Exception != null)
				return task.Exception;

			return new OperationCanceledException();
		}

		private void KillProcess()
		{
			// Runs each cleanup step alone and only traces a failure, so one failing Close does
			// not stop the later steps or the kill.
			Action<Action> safeExec = delegate (Action command)
			{
				try
				{
					command();
				}
				catch (Exception exception)
				{
					Tracer.WriteException(exception);
				}
			};

			if (process == null)
				return;

			Tracer.WriteErrorLine("aborting git process: " + Arguments);

			safeExec(process.StandardInput.Close);
			safeExec(process.StandardOutput.Close);
			safeExec(process.StandardError.Close);

			// Gives git half a second to exit on its own after its pipes close, before it is
			// killed.
			Thread.Sleep(500);

			if (!process.HasExited)
				safeExec(Kill);
		}

		private void Kill()
		{
			Tracer.WriteErrorLine("kill git");
			process.Kill();
		}
	}
}

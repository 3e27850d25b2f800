/*
 * Runs the plink executable with all three standard streams redirected and waits until its
 * connection is established or has failed. OnErrorDataReceived feeds stderr lines into a
 * concurrent queue, and Start polls that queue, treating the matching "Using username" line as
 * success and leaving the process running. A host-key prompt is shown to the user through
 * ConfirmHostKey and the answer is written to stdin. SharedPlinkProcess calls Start and Stop as
 * its clients come and go.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.IO;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;
using Devart.ComponentModel.Extensions;
namespace Devart.SytaTor.Connectivity
{
	internal class PlinkProcess : IDisposable
	{
		private readonly IPlinkArgument argument;
		private readonly Process process;
		private readonly ConcurrentQueue<string> errorLines;
		public bool IsRunning
		{
			get
			{
				// HasExited throws InvalidOperationException before a process has been started,
				// which is reported here as not running.
				try
				{
					return !process.HasExited;
				}
				catch (InvalidOperationException)
				{
					return false;
				}
			}
		}
		public PlinkProcess(IPlinkArgument argument)
		{

			this.argument = argument;
			if (string.IsNullOrEmpty(this.argument.PlinkExePath))
			{
				throw new MessageException(string.Format(UtilsSR.EmptyFileName, this.argument.PlinkExePath));
			}
			if (!File.Exists(this.argument.PlinkExePath))
			{
				throw new MessageException(string.Format(UtilsSR.FileNotFound, this.argument.PlinkExePath));
			}
			ProcessStartInfo startInfo = new ProcessStartInfo
			{
				FileName = this.argument.PlinkExePath,
				Arguments = this.argument.ToString(),
				RedirectStandardError = true,
				RedirectStandardOutput = true,
				RedirectStandardInput = true,
				CreateNoWindow = true,
				UseShellExecute = false
			};
			process = new Process
			{
				StartInfo = startInfo
			};
			process.ErrorDataReceived += OnErrorDataReceived;
			errorLines = new ConcurrentQueue<string>();
		}
		public void Start()
		{
			
			if (IsRunning)
			{
				throw new InvalidOperationException(string.Format(ProviderSR.ProcessIsRunning, argument.PlinkExePath));
			}
			try
			{
				process.Start();
				process.BeginErrorReadLine();
				Stopwatch stopwatch = Stopwatch.StartNew();
				string failureLine = null;
				// Each 100 ms wait handles at most one queued stderr line; the loop also ends when
				// plink exits by itself, and exit code 0 then returns normally.
				while (!process.WaitForExit(100))
				{
					// For example, TimeoutSec 30 aborts once more than 30 seconds pass without
					// success or a host-key answer.
					if (stopwatch.Elapsed.TotalSeconds > argument.TimeoutSec)
					{
						Stop();
						throw new MessageException(string.Format(SR.ProcessAbortedByTimeout, argument.PlinkExePath));
					}
					if (errorLines.TryDequeue(out string line))
					{
						if (line.Equals("Using username \"" + argument.User + "\"."))
						{
							// Success leaves the tunnel process running; the finally block still
							// clears the queue.
							return;
						}
						if (line.Contains("The server's host key is not cached"))
						{
							errorLines.Clear();
							string answer = ConfirmHostKey(line);
							// Cancel stops plink and returns without an exception, just as success
							// does.
							if (answer == null)
							{
								Stop();
								return;
							}
							process.StandardInput.Write(answer);
							// The restart gives the connection a full timeout again after the time
							// spent in the dialog.
							stopwatch.Restart();
						}
						else
						{
							// Any other stderr line is treated as failure; the exit code check
							// below then reports this line and the queued lines.
							failureLine = line;
							Stop();
							process.WaitForExit();
							break;
						}
					}
				}
				if (process.ExitCode != 0)
				{
					StringBuilder builder = new StringBuilder();
					builder.AppendFormat(ProviderSR.ProcessError, argument.PlinkExePath, process.ExitCode);
					if (failureLine != null)
					{
						builder.AppendFormat("{0}{1}", Environment.NewLine, failureLine);
					}
					errorLines.ForEach(x =>
					{
						builder.AppendFormat("{0}{1}", Environment.NewLine, x);
					});
					throw new MessageException(builder.ToString());
				}
			}
			finally
			{
				errorLines.Clear();
			}
		}
		private void OnErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			if (!string.IsNullOrEmpty(e.Data))
			{
				errorLines.Enqueue(e.Data);
			}
		}
		public void Stop()
		{
			if (process.HasExited)
			{
				return;
			}
			// Asks plink to quit, allows up to 500 ms, then kills it; Kill errors, such as the
			// process exiting in the meantime, are ignored.
			process.StandardInput.Write("exit");
			process.WaitForExit(500);
			try
			{
				process.Kill();
			}
			catch
			{
			}
		}
		private static string ConfirmHostKey(string message)
		{
			int result = ServiceManager.Messages.ShowMessage(null, message, CommonServicesSR.ConfirmCaption, new string[]
			{
				GlossaryRes.YesButton,
				GlossaryRes.NoButton,
				GlossaryRes.CancelButton
			}, 0, 2, MessageIcon.Question);
			// Maps the pressed button by position: Yes gives "y", No gives "n", anything else
			// null.
			if (result == 0)
			{
				return "y";
			}
			if (result == 1)
			{
				return "n";
			}
			return null;
		}
		public void Dispose()
		{
			// Stop is not called here, so releasing the handle does not end a running plink.
			process.ErrorDataReceived -= OnErrorDataReceived;
			process.Dispose();
		}
	}
}

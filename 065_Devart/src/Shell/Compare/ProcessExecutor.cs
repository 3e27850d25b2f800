using System;
using System.Text;
using System.IO;
using System.Diagnostics;

namespace Devart.Shell.Compare
{
	/// <summary>Implements methods for executing processes</summary>
	public class ProcessExecutor
	{
		/// <summary>Executes process</summary>
		/// <param name="path">Path of executing file</param>
		/// <param name="commandStr">Arguments</param>
		/// <param name="errorMessage">Process error message</param>
		public static StringReader Execute(string path, string commandStr, out string errorMessage)
		{
			return Execute(path, commandStr, null, out errorMessage);
		}

		/// <summary>Executes process</summary>
		/// <param name="path">Path of executing file</param>
		/// <param name="commandStr">Arguments</param>
		/// <param name="workingDirectory">Working directory for the process </param>
		/// <param name="errorMessage">Process error message</param>
		public static StringReader Execute(string path, string commandStr, string workingDirectory, out string errorMessage)
		{
			ProcessStartInfo startInfo = new ProcessStartInfo();
			if (!string.IsNullOrEmpty(workingDirectory))
			{
				startInfo.WorkingDirectory = workingDirectory;
			}
			startInfo.FileName = path;
			startInfo.Arguments = commandStr;

			startInfo.ErrorDialog = false;
			startInfo.RedirectStandardError = true;
			startInfo.RedirectStandardInput = true;
			startInfo.RedirectStandardOutput = true;
			startInfo.UseShellExecute = false;
			startInfo.WindowStyle = ProcessWindowStyle.Hidden;
			startInfo.CreateNoWindow = true;

			return new StringReader(Execute(startInfo, out errorMessage));
		}

		/// <summary>Executes process</summary>
		/// <param name="startInfo">Process start info</param>
		/// <param name="errorMessage">Process error message</param>
		private static string Execute(ProcessStartInfo startInfo, out string errorMessage)
		{
			ProcessExecutor res = new ProcessExecutor(startInfo);
			// errorMessage is null unless the process wrote to stderr or failed to start.
			if (res.errorOutput.Length > 0)
			{
				errorMessage = res.errorOutput.ToString();
			}
			else
			{
				errorMessage = null;
			}
			return res.output.ToString();
		}

		private readonly StringBuilder errorOutput;
		private readonly StringBuilder output;

		/// <summary> Initializes a new instance of the <see cref="ProcessExecutor"/> class. </summary>
		/// <param name="startInfo">Process start info.</param>
		private ProcessExecutor(ProcessStartInfo startInfo)
		{
			if (startInfo == null)
				throw new ArgumentNullException("startInfo");

			this.errorOutput = new StringBuilder();
			this.output = new StringBuilder();

			using (Process process = new Process())
			{
				// Output and error are read asynchronously so a full pipe cannot block the child
				// process.
				process.OutputDataReceived += delegate(Object sender, DataReceivedEventArgs e) { if (e.Data != null) this.output.AppendLine(e.Data); };
				process.ErrorDataReceived += delegate(Object sender, DataReceivedEventArgs e) { if (e.Data != null) this.errorOutput.AppendLine(e.Data); };
				try
				{
					process.StartInfo = startInfo;
					process.Start();
					process.BeginOutputReadLine();
					process.BeginErrorReadLine();

					// Polls every 500 ms so a cancel request can kill the process while waiting.
					while (!process.WaitForExit(500))
					{
						try
						{
							ThreadCanceler.CheckCancel();
						}
						catch (OperationCanceledException)
						{
							try
							{
								process.Kill();
								// After a successful kill the readers finish before the cancellation
								// propagates.
								process.WaitForExit();
							}
							catch{
							}
							throw;
						}
					}
					// The parameterless wait lets the asynchronous readers finish before output is
					// used.
					process.WaitForExit();
				}
				catch (Exception ex)
				{
					// Start failures are reported through errorMessage; other exceptions,
					// including cancellation, propagate.
					if (ex is System.ComponentModel.Win32Exception || ex is InvalidOperationException)
						errorOutput.Append(String.Format("{0}\r\nFile: {1}", ex.Message, startInfo.FileName));
					else
						throw;
				}
			}
		}
	}
}

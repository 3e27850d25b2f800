/*
 * Launches an external executable with redirected streams and handles its interactive start-up.
 * Start probes the version to choose an extra switch, launches the process and polls stderr.
 * Host-key prompts are reworded into a Yes/No/Cancel dialog whose answer goes to stdin. Any other
 * output stops the process, and a non-zero exit code becomes an error. If stderr goes quiet right
 * after the username line, Start returns with the process still running, and Stop ends it later.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Devart.SytaTor;
using Devart.Shell;

namespace Provider
{
    internal class PlinkProcess : IDisposable
    {
        private readonly IPlinkArgument argument;
        private readonly Process process;

        /// <summary>
        /// HasExited throws InvalidOperationException when no process has been started, so this
        /// reads false before Start.
        /// </summary>
        public bool IsRunning
        {
            get
            {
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

        /// <summary>
        /// The executable path must be non-empty and name an existing file; the process is only
        /// configured here and is launched by Start.
        /// </summary>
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
        }

        public void Start()
        {
            if (IsRunning)
            {
                throw new InvalidOperationException(string.Format(ProviderSR.ProcessIsRunning, argument.PlinkExePath));
            }

            // The version probe runs before launch and adds the switch when the version is unknown
            // or high enough.
            if (SupportsNoAntispoof())
            {
                process.StartInfo.Arguments += " -no-antispoof";
            }

            process.Start();
            Stopwatch stopwatch = Stopwatch.StartNew();
            // One ReadAsync at a time fills this 1024-char buffer; each finished read is appended
            // to output before the next one starts.
            char[] buffer = new char[1024];
            StringBuilder output = new StringBuilder(buffer.Length);
            Task<int> readTask = process.StandardError.ReadAsync(buffer, 0, buffer.Length);
            // Polls for exit every 100 ms. The stopwatch restarts on new output and after each
            // answer, so TimeoutSec bounds silence rather than total run time.
            while (!process.WaitForExit(100))
            {
                if (stopwatch.Elapsed.TotalSeconds > argument.TimeoutSec)
                {
                    Stop();
                    throw new MessageException(string.Format(SR.ProcessAbortedByTimeout, argument.PlinkExePath));
                }

                // Drains every read that completes within 100 ms; a result of 0 means stderr has
                // ended, which stops the draining.
                while (readTask.Wait(100) && readTask.Result > 0)
                {
                    output.Append(buffer, 0, readTask.Result);
                    readTask = process.StandardError.ReadAsync(buffer, 0, buffer.Length);
                    stopwatch.Restart();
                }

                if (output.Length == 0)
                {
                    continue;
                }

                string text = output.ToString();
                // After a lone username line, Start waits up to a second for more stderr; if none
                // arrives it returns, leaving the process running.
                if (text.Trim().Equals("Using username \"" + argument.User + "\"."))
                {
                    if (!readTask.Wait(1000))
                    {
                        return;
                    }

                    output.Append(buffer, 0, readTask.Result);
                    readTask = process.StandardError.ReadAsync(buffer, 0, buffer.Length);
                    text = output.ToString();
                }

                bool keyMismatch = text.Contains("host key does not match");
                // Output that mentions neither "host key is not cached" nor "host key does not
                // match" ends the dialogue: the process is stopped and its exit code is checked
                // below.
                if (!text.Contains("host key is not cached") && !keyMismatch)
                {
                    Stop();
                    process.WaitForExit();
                    break;
                }

                output.Clear();
                // Turns the console prompt into dialog text. It drops the warning banner and the
                // key hint, names answers and keys after the dialog buttons, and breaks paragraphs
                // at each colon and before the If, Store key and Update cached sentences.
                string message = text.Replace("WARNING - POTENTIAL SECURITY BREACH!", string.Empty).Replace(" (y/n, Return cancels connection, i for more info) ", string.Empty).Replace("enter", "click").Replace("press", "click").Replace("Pressing", "Clicking").Replace("\"y\"", "'" + GlossaryRes.YesButton.Replace("&", "") + "'").Replace("\"n\"", "'" + GlossaryRes.NoButton.Replace("&", "") + "'").Replace("Return", "'" + GlossaryRes.CancelButtonText + "'").Replace("\r\n", " ").Replace(": ", ":\r\n").Replace(" If", "\r\nIf").Replace("\r\nIf you were", "\r\n\r\nIf you were").Replace("\r\nIf you trust", "\r\n\r\nIf you trust").Replace(" Store key", "\r\n\r\nStore key").Replace(" Update cached", "\r\n\r\nUpdate cached").Trim();
                // A key mismatch gets the warning banner as caption and a warning icon; a
                // cancelled dialog stops the process without raising an error.
                string answer = AskUser(message, keyMismatch ? "WARNING - POTENTIAL SECURITY BREACH!" : null);
                if (answer == null)
                {
                    Stop();
                    return;
                }

                process.StandardInput.Write(answer);
                stopwatch.Restart();
            }

            // Output was cleared after the last answered prompt, so the error carries only text
            // read since then.
            if (process.ExitCode != 0)
            {
                StringBuilder error = new StringBuilder();
                error.AppendFormat(ProviderSR.ProcessError, argument.PlinkExePath, process.ExitCode);
                if (output.Length > 0)
                {
                    error.AppendLine();
                    error.Append(output);
                }

                throw new MessageException(error.ToString());
            }
        }

        /// <summary>
        /// Runs the executable with -V, starting the stdout read before waiting so a full pipe
        /// cannot stall it. A timeout, a non-zero exit, empty output, fewer than three tokens or an
        /// unparsable third token all count as supported. Example: output "a b 0.70" gives third
        /// token "0.70", which is below 0.71, so the result is false.
        /// </summary>
        private bool SupportsNoAntispoof()
        {
            ProcessStartInfo startInfo = new ProcessStartInfo
            {
                FileName = argument.PlinkExePath,
                Arguments = "-V",
                RedirectStandardOutput = true,
                CreateNoWindow = true,
                UseShellExecute = false
            };
            using (var versionProcess = new Process())
            {
                versionProcess.StartInfo = startInfo;
                versionProcess.Start();
                Task<string> readTask = versionProcess.StandardOutput.ReadToEndAsync();
                if (!versionProcess.WaitForExit(argument.TimeoutSec * 1000))
                {
                    versionProcess.Kill();
                    return true;
                }

                if (versionProcess.ExitCode != 0)
                {
                    return true;
                }

                string versionText = readTask.Result;
                if (string.IsNullOrEmpty(versionText))
                {
                    return true;
                }

                string[] parts = versionText.Split(new[] { ' ', '\r', '\n' });
                return parts.Length < 3
                    || !float.TryParse(parts[2], NumberStyles.AllowDecimalPoint, CultureInfo.InvariantCulture, out float version)
                    || version >= 0.71f;
            }
        }

        public void Stop()
        {
            if (process.HasExited)
            {
                return;
            }

            // Asks the process to quit over stdin, gives it 500 ms, then kills it, ignoring any
            // failure from Kill, such as the process having already exited.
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

        private static string AskUser(string message, string caption)
        {
            // Button 0 answers "y" and button 1 answers "n"; any other result, including Cancel,
            // maps to null.
            int result = ServiceManager.Messages.ShowMessage(null, message, caption ?? CommonServicesSR.ConfirmCaption, new[] { GlossaryRes.YesButton, GlossaryRes.NoButton, GlossaryRes.CancelButton }, 0, 2, caption == null ? MessageIcon.Information : MessageIcon.Warning);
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
            process.Dispose();
        }
    }
}

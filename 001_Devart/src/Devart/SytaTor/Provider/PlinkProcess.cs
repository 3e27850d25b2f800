/*
 * Runs a plink executable with redirected streams and drives its start-up dialogue. Start reads
 * standard error in a loop. An empty read or the username greeting counts as connected. An
 * unknown-host-key message prompts the user and forwards the answer. Any other text stops the
 * process and is thrown as a message. A nested one-shot timer guards each wait for output: it is
 * cancelled after every read, re-armed only when another reply is expected, and on expiry it stops
 * the process and reports a timeout.
 */
using Devart.SytaTor;
using Devart.Shell;
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace Devart.SytaTor.Provider
{
    internal class PlinkProcess : IDisposable
    {
        private class ProcessTimeout : IDisposable
        {
            private readonly PlinkProcess owner;

            private readonly Timer timer;

            private readonly TimeSpan timeout;

            public ProcessTimeout(TimeSpan timeoutValue, PlinkProcess process)
            {
                timeout = timeoutValue;
                owner = process;
                // A due time and period of -1 create the timer disabled. Start arms it once and
                // Cancel disarms it, so it never fires periodically.
                timer = new Timer(OnTimerTick, null, -1, -1);
            }

            public TimeSpan Timeout
            {
                get
                {
                    return timeout;
                }
            }

            public void Start()
            {
                // A single shot after the timeout; for example, a TimeoutSec of 30 gives 30000 ms.
                timer.Change((int)Timeout.TotalMilliseconds, -1);
            }

            public void Cancel()
            {
                timer.Change(-1, -1);
            }

            private void OnTimeout()
            {
                // This runs on a timer thread, so it can kill the process while Start is blocked
                // reading standard error.
                owner.Stop();
                ServiceManager.HandleException(this, new MessageException(string.Format(SR.ProcessAbortedByTimeout, owner.Argument.PlinkExePath)));
            }

            public void Dispose()
            {
                timer?.Dispose();
            }

            private void OnTimerTick(object state)
            {
                OnTimeout();
            }
        }

        private readonly ProcessTimeout processTimeout;

        private Process process;

        private readonly IPlinkArgument argument;

        public bool IsRunning
        {
            get
            {
                // False before the first Start and after the process has exited.
                return process != null && !process.HasExited;
            }
        }

        public PlinkProcess(IPlinkArgument plinkArgument)
        {
            argument = plinkArgument;
            processTimeout = new ProcessTimeout(TimeSpan.FromSeconds(plinkArgument.TimeoutSec), this);
        }

        public IPlinkArgument Argument
        {
            get
            {
                return argument;
            }
        }

        public void Start()
        {
            if (string.IsNullOrEmpty(Argument.PlinkExePath))
            {
                throw new MessageException(string.Format(UtilsSR.EmptyFileName, Argument.PlinkExePath));
            }
            if (!File.Exists(Argument.PlinkExePath))
            {
                throw new MessageException(string.Format(UtilsSR.FileNotFound, Argument.PlinkExePath));
            }
            ProcessStartInfo processStartInfo = new ProcessStartInfo
            {
                FileName = Argument.PlinkExePath,
                Arguments = Argument.ToString(),
                RedirectStandardError = true,
                RedirectStandardOutput = true,
                RedirectStandardInput = true,
                CreateNoWindow = true,
                UseShellExecute = false
            };
            // A repeated Start disposes the previous Process object before replacing it.
            process?.Dispose();
            process = new Process
            {
                StartInfo = processStartInfo
            };
            process.Start();
            processTimeout.Start();
            // Each read returns at most 4048 characters, so a longer message arrives over several
            // passes, and each pass is checked on its own.
            char[] buffer = new char[4048];
            while (true)
            {
                if (process.HasExited)
                {
                    processTimeout.Cancel();
                    if (process.ExitCode != 0)
                    {
                        throw new InvalidOperationException($"The process of [ {Path.GetFileName(Argument.PlinkExePath)} ] has exited with [ {process.ExitCode} ] code.");
                    }
                    break;
                }
                // Blocks until plink writes to standard error or the stream ends.
                string output = ReadChunk(process.StandardError, buffer);
                processTimeout.Cancel();
                // An empty read means standard error has ended, and the greeting for the
                // configured user means login has begun. In both cases Start returns normally,
                // with the process still running unless it has exited.
                if (string.IsNullOrEmpty(output) || output.Equals("Using username \"" + Argument.User + "\".\r\n"))
                {
                    break;
                }
                if (!output.Contains("The server's host key is not cached in the registry"))
                {
                    Stop();
                    throw new MessageException(output);
                }
                string text = AskHostKeyAnswer(output);
                // Cancel sends a bare carriage return, stops the process and returns without
                // throwing.
                if (text == "\r")
                {
                    process.StandardInput.Write(text);
                    Stop();
                    break;
                }
                // The timer is re-armed before answering, because plink's next reply is awaited
                // again at the top of the loop.
                processTimeout.Start();
                process.StandardInput.Write(text);
            }
        }

        public void Stop()
        {
            if (!(process == null || process.HasExited))
            {
                // Does nothing when the process was never started or has already exited.
                process.StandardInput.Write("exit");
                process.Kill();
            }
        }

        private static string AskHostKeyAnswer(string message)
        {
            int num = ServiceManager.Messages.ShowMessage(null, message, CommonServicesSR.ConfirmCaption, new string[3]
            {
                GlossaryRes.YesButton,
                GlossaryRes.NoButton,
                GlossaryRes.CancelButton
            }, 0, 2, MessageIcon.Information);
            // Maps the button index: Yes gives y, No gives n, and Cancel gives a carriage return.
            // Any other index throws.
            switch (num)
            {
                case 0:
                    return "y";
                case 1:
                    return "n";
                case 2:
                    return "\r";
                default:
                    throw new InvalidOperationException($"Invalid code [ {num} ] found. Expected [ 0, 1, 2 ].");
            }
        }

        private static string ReadChunk(TextReader reader, char[] buffer)
        {
            return new string(buffer, 0, reader.Read(buffer, 0, buffer.Length));
        }

        public void Dispose()
        {
            // Disposes the timer and the Process object without calling Stop.
            processTimeout.Dispose();
            process?.Dispose();
            process = null;
        }
    }
}

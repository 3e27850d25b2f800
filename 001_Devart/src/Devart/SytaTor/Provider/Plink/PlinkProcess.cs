/*
 * Runs plink as a hidden child process with redirected streams and drives its start-up dialogue.
 * Start polls until the process exits while reading standard error. A host key prompt is shown to
 * the user and the answer is written to standard input. Any other text stops the process and falls
 * through to the exit-code check. Start returns normally when only the username line arrives and
 * is followed by a second of silence, when the user cancels, or when plink exits with code 0. Stop
 * asks plink to exit and then kills it.
 */
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell;

namespace Devart.SytaTor.Provider.Plink;

internal class PlinkProcess : IDisposable
{
  private readonly IPlinkArgument _argument;
  private readonly Process _process;

  /// <summary>
  /// HasExited throws InvalidOperationException before any process has been started, and that case
  /// is reported as not running.
  /// </summary>
  public bool IsRunning
  {
    get
    {
      try
      {
        return !this._process.HasExited;
      }
      catch (InvalidOperationException)
      {
        return false;
      }
    }
  }

  public PlinkProcess(IPlinkArgument argument)
  {
    this._argument = argument;
    if (string.IsNullOrEmpty(this._argument.PlinkExePath))
      throw new MessageException(string.Format(UtilsSR.EmptyFileName, (object) this._argument.PlinkExePath));
    if (!File.Exists(this._argument.PlinkExePath))
      throw new MessageException(string.Format(UtilsSR.FileNotFound, (object) this._argument.PlinkExePath));
    // Standard input is redirected so answers and the exit request can be written to plink;
    // redirection requires UseShellExecute to be false.
    ProcessStartInfo startInfo = new ProcessStartInfo()
    {
      FileName = this._argument.PlinkExePath,
      Arguments = this._argument.ToString(),
      RedirectStandardError = true,
      RedirectStandardOutput = true,
      RedirectStandardInput = true,
      CreateNoWindow = true,
      UseShellExecute = false
    };
    this._process = new Process()
    {
      StartInfo = startInfo
    };
  }

  public void Start()
  {
    if (this.IsRunning)
      throw new InvalidOperationException(string.Format(ProviderSR.ProcessIsRunning, (object) this._argument.PlinkExePath));
    if (this.NeedsNoAntispoof())
      this._process.StartInfo.Arguments += " -no-antispoof";
    this._process.Start();
    Stopwatch stopwatch = Stopwatch.StartNew();
    char[] chArray = new char[1024];
    StringBuilder stringBuilder = new StringBuilder(chArray.Length);
    // One read stays pending across iterations and is replaced only after it completes, so no
    // chunk is lost between polls.
    Task<int> task = this._process.StandardError.ReadAsync(chArray, 0, chArray.Length);
    while (!this._process.WaitForExit(100))
    {
      // This measures silence, not total run time, because the stopwatch restarts after each chunk
      // and each written answer. Example: with TimeoutSec 15, fifteen seconds without output stops
      // the process and throws.
      if (stopwatch.Elapsed.TotalSeconds > (double) this._argument.TimeoutSec)
      {
        this.Stop();
        throw new MessageException(string.Format(SR.ProcessAbortedByTimeout, (object) this._argument.PlinkExePath));
      }
      // Drains chunks that arrive within 100 ms of each other; a result of 0 means standard error
      // has ended.
      while (task.Wait(100) && task.Result > 0)
      {
        stringBuilder.Append(chArray, 0, task.Result);
        task = this._process.StandardError.ReadAsync(chArray, 0, chArray.Length);
        stopwatch.Restart();
      }
      if (stringBuilder.Length == 0)
        continue;
      string message = stringBuilder.ToString();
      // When nothing more arrives within a second after the username line, the tunnel is taken as
      // up and Start returns with plink still running.
      if (message.Trim().Equals("Using username \"" + this._argument.User + "\"."))
      {
        if (!task.Wait(1000))
          return;
        stringBuilder.Append(chArray, 0, task.Result);
        task = this._process.StandardError.ReadAsync(chArray, 0, chArray.Length);
        message = stringBuilder.ToString();
      }
      bool hostKeyMismatch = message.Contains("host key does not match");
      if (message.Contains("host key is not cached") | hostKeyMismatch)
      {
        stringBuilder.Clear();
        // Rewrites the console prompt for a dialog: it drops the banner and keypress hint, swaps
        // key names for button captions, and adds line breaks. The banner becomes the caption only
        // for a mismatched key.
        string input = PlinkProcess.AskUser(message.Replace("WARNING - POTENTIAL SECURITY BREACH!", string.Empty).Replace(" (y/n, Return cancels connection, i for more info) ", string.Empty).Replace("enter", "click").Replace("press", "click").Replace("Pressing", "Clicking").Replace("\"y\"", "'" + GlossaryRes.YesButton.Replace("&", "") + "'").Replace("\"n\"", "'" + GlossaryRes.NoButton.Replace("&", "") + "'").Replace("Return", "'" + GlossaryRes.CancelButtonText + "'").Replace("\r\n", " ").Replace(": ", ":\r\n").Replace(" If", "\r\nIf").Replace("\r\nIf you were", "\r\n\r\nIf you were").Replace("\r\nIf you trust", "\r\n\r\nIf you trust").Replace(" Store key", "\r\n\r\nStore key").Replace(" Update cached", "\r\n\r\nUpdate cached").Trim(), hostKeyMismatch ? "WARNING - POTENTIAL SECURITY BREACH!" : (string) null);
        // Cancel stops plink and returns without an exception.
        if (input == null)
        {
          this.Stop();
          return;
        }
        this._process.StandardInput.Write(input);
        stopwatch.Restart();
      }
      else
      {
        // Unrecognised text stays in the buffer and is added to the error message below.
        this.Stop();
        this._process.WaitForExit();
        break;
      }
    }
    if (this._process.ExitCode == 0)
      return;
    StringBuilder stringBuilder1 = new StringBuilder();
    stringBuilder1.AppendFormat(ProviderSR.ProcessError, (object) this._argument.PlinkExePath, (object) this._process.ExitCode);
    if (stringBuilder.Length > 0)
    {
      stringBuilder1.AppendLine();
      stringBuilder1.Append((object) stringBuilder);
    }
    throw new MessageException(stringBuilder1.ToString());
  }

  /// <summary>
  /// Runs plink -V and parses its third space- or line-separated token as a version. Only a parsed
  /// value below 0.71 (for example 0.70) yields false. A timeout, a nonzero exit, empty output or
  /// an unparsable token all yield true, which adds -no-antispoof.
  /// </summary>
  private bool NeedsNoAntispoof()
  {
    ProcessStartInfo startInfo = new ProcessStartInfo()
    {
      FileName = this._argument.PlinkExePath,
      Arguments = "-V",
      RedirectStandardOutput = true,
      CreateNoWindow = true,
      UseShellExecute = false
    };
    using (Process process = new Process())
    {
      process.StartInfo = startInfo;
      process.Start();
      // Output is read asynchronously before waiting so that a full pipe cannot block the child
      // while WaitForExit runs.
      Task<string> task = process.StandardOutput.ReadToEndAsync();
      if (!process.WaitForExit(this._argument.TimeoutSec * 1000))
      {
        process.Kill();
        return true;
      }
      if (process.ExitCode != 0)
        return true;
      string result = task.Result;
      if (string.IsNullOrEmpty(result))
        return true;
      string[] strArray = result.Split(new char[3]{ ' ', '\r', '\n' });
      float result1;
      return strArray.Length < 3 || !float.TryParse(strArray[2], NumberStyles.AllowDecimalPoint, (IFormatProvider) CultureInfo.InvariantCulture, out result1) || result1 >= 0.71f;
    }
  }

  /// <summary>
  /// Gives plink half a second to react to exit, then kills it and ignores any failure from Kill.
  /// </summary>
  public void Stop()
  {
    if (this._process.HasExited)
      return;
    this._process.StandardInput.Write("exit");
    this._process.WaitForExit(500);
    try
    {
      this._process.Kill();
    }
    catch
    {
    }
  }

  private static string AskUser(string text, string caption)
  {
    int num = ServiceManager.Messages.ShowMessage((IWin32Window) null, text, caption ?? CommonServicesSR.ConfirmCaption, new string[3]
    {
      GlossaryRes.YesButton,
      GlossaryRes.NoButton,
      GlossaryRes.CancelButton
    }, 0, 2, caption == null ? MessageIcon.Information : MessageIcon.Warning);
    // Button 0 maps to y and button 1 to n; any other result maps to null, which Start treats as
    // cancel.
    return num == 0 ? "y" : (num == 1 ? "n" : (string) null);
  }

  public void Dispose() => this._process.Dispose();
}

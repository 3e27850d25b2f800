// Stand-in for NGit: runs the git command line for the stand-in's commands (not a part of NGit itself).
using System;
using System.Diagnostics;
using System.Text;

namespace NGit
{
  internal static class GitCommandLine
  {
    /// <summary>Runs git with the arguments in the folder; a non-zero exit throws GitException with git's error text.</summary>
    public static string Run(string workingDirectory, params string[] arguments)
    {
      return RunWithInput(workingDirectory, null, arguments);
    }

    /// <summary>Runs git as Run does, writing the input to its standard input first.</summary>
    public static string RunWithInput(string workingDirectory, string input, params string[] arguments)
    {
      var info = new ProcessStartInfo("git", Join(arguments))
      {
        WorkingDirectory = workingDirectory,
        UseShellExecute = false,
        RedirectStandardOutput = true,
        RedirectStandardError = true,
        RedirectStandardInput = true,
        CreateNoWindow = true,
        StandardOutputEncoding = Encoding.UTF8
      };
      using (var process = Process.Start(info))
      {
        if (input != null)
          process.StandardInput.Write(input);
        process.StandardInput.Close();
        var error = process.StandardError.ReadToEndAsync();
        string output = process.StandardOutput.ReadToEnd();
        process.WaitForExit();
        if (process.ExitCode != 0)
          throw new GitException(error.Result.Trim());
        return output;
      }
    }

    public static bool TryRun(string workingDirectory, out string output, params string[] arguments)
    {
      try
      {
        output = Run(workingDirectory, arguments);
        return true;
      }
      catch (GitException)
      {
        output = null;
        return false;
      }
    }

    private static string Join(string[] arguments)
    {
      var builder = new StringBuilder();
      foreach (string argument in arguments)
      {
        if (builder.Length > 0)
          builder.Append(' ');
        builder.Append(Quote(argument));
      }
      return builder.ToString();
    }

    private static string Quote(string argument)
    {
      if (argument.Length > 0 && argument.IndexOfAny(new[] { ' ', '"', '\t', '\\' }) < 0)
        return argument;
      var builder = new StringBuilder("\"");
      int backslashes = 0;
      foreach (char ch in argument)
      {
        if (ch == '\\')
        {
          backslashes++;
          continue;
        }
        builder.Append('\\', ch == '"' ? backslashes * 2 + 1 : backslashes);
        builder.Append(ch);
        backslashes = 0;
      }
      builder.Append('\\', backslashes * 2);
      return builder.Append('"').ToString();
    }
  }
}

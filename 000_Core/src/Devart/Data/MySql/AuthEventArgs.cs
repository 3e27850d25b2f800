using System;

namespace Devart.Data.MySql
{
  /// <summary>
  /// What a MySqlConnection reports through its Auth event: the script text, the file it was
  /// written to, and its errors and warnings.
  /// </summary>
  internal class AuthEventArgs : EventArgs
  {
    public AuthEventArgs(string scriptText, string destinationFile, string[] errors, string[] warnings)
    {
      ScriptText = scriptText;
      DestinationFile = destinationFile;
      Errors = errors;
      Warnings = warnings;
    }

    public string ScriptText { get; private set; }

    public string DestinationFile { get; private set; }

    public string[] Errors { get; private set; }

    public string[] Warnings { get; private set; }
  }
}

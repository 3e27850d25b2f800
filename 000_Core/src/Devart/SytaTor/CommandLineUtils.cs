using System;
using System.Globalization;
using System.Text;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Helpers of the database command line providers.
  /// </summary>
  public static class CommandLineUtils
  {
    /// <summary>
    /// The encoding an /encoding option names, by code page ("1252") or by name ("utf-8"); another value is a usage error.
    /// </summary>
    public static Encoding GetEncoding(string value)
    {
      try
      {
        int codePage;
        if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out codePage))
          return Encoding.GetEncoding(codePage);
        return Encoding.GetEncoding(value ?? string.Empty);
      }
      catch (Exception ex) when (ex is ArgumentException || ex is NotSupportedException)
      {
        throw new CommandLineUsageException(string.Format(CultureInfo.CurrentCulture, ErrorsRes.CmdLineInvalidSwitch, value));
      }
    }
  }
}

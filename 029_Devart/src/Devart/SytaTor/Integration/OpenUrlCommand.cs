/*
 * Opens a fixed URL in a browser. The constructor may append tracking query parameters. Execute
 * reads the registered handler for .htm files from the registry and splits its open command with
 * Parse into executable and arguments. It then starts that executable with the URL substituted for
 * %1 or appended. Without a usable registry entry it targets Internet Explorer under Program
 * Files, and when the chosen file is absent it lets the shell open the URL.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;

using Devart.Shell.Common;

namespace Devart.SytaTor.Integration
{
  internal class OpenUrlCommand : CommandBase
  {
    private string url;

    public OpenUrlCommand(string productName, string url)
    {
      this.url = url;
      if (!string.IsNullOrEmpty(productName))
      {
        StringBuilder builder = new StringBuilder(productName.Length);
        builder.Append(productName);

        // ToLower applies only to the appended query, not to the base URL, and the query starts
        // with '?', so the base URL is expected to carry none yet. Example: product name "Data
        // Compare" appends ?utm_campaign=ui_products&utm_source=data_compare&utm_medium=startpage.
        this.url += String.Format("?utm_campaign=UI_products&utm_source={0}&utm_medium={1}", builder.Replace(' ', '_'), "startpage").ToLower();
      }
    }

    public override void Execute(object parameter)
    {
      string ieFullFileName = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), "Internet Explorer\\iexplore.exe");

      string ieArguments = this.url;

      // Default ProgId, used when the .htm key is missing or has no default value.
      string progId = "htmlfile";
      RegistryKey regKey = Registry.ClassesRoot.OpenSubKey(".htm", false);
      if (regKey != null)
      {
        try
        {
          // The empty name reads the key's default value, which names the ProgId that handles .htm
          // files.
          progId = (string)regKey.GetValue("", progId);
        }
        finally
        {
          regKey.Close();
        }
      }

      regKey = Registry.ClassesRoot.OpenSubKey(progId + @"\shell\open\command");
      if (regKey != null)
      {
        try
        {
          // Parse replaces the Internet Explorer default path with the executable from the
          // registered command, and its return value replaces the bare URL as the arguments.
          ieArguments = Parse((string)regKey.GetValue(string.Empty, string.Empty), out ieFullFileName);

          // %1 is the shell's placeholder for the document; commands without it get the URL
          // appended after a space.
          if (ieArguments.Contains("%1"))
          {
            ieArguments = ieArguments.Replace("%1", this.url);
          }
          else
          {
            ieArguments = ieArguments + ' ' + this.url;
          }
        }
        finally
        {
          regKey.Close();
        }
      }

      ProcessStartInfo processInfo;
      // Falls back to shell execution of the URL itself when the chosen executable is not on disk.
      if (File.Exists(ieFullFileName))
      {
        processInfo = new ProcessStartInfo(ieFullFileName, ieArguments);
      }
      else
      {
        processInfo = new ProcessStartInfo(this.url);
        processInfo.UseShellExecute = true;
      }

      Process.Start(processInfo);
    }

    /// <summary>
    /// Splits a shell command line into its executable path and the remaining arguments, rejoined
    /// with single spaces; quoted arguments keep their quotes. Example: "C:\B\b.exe" -x "%1" starts
    /// with a quote, so the executable ends at the quote at index 11, giving path C:\B\b.exe. The
    /// loop then reads -x up to the whitespace at 15 and the quoted "%1" through FindEndQuote, and
    /// returns -x "%1".
    /// </summary>
    private static string Parse(string commandLine, out string executablePath)
    {
      // tokenization: Find the parameters
      int firstParameterIndex =
          (commandLine.StartsWith("\"", StringComparison.OrdinalIgnoreCase) ?
              commandLine.IndexOf('"', 1) :
              IndexOfWhiteSpace(commandLine, 0)) + 1;
      // A missing closing quote or missing whitespace gives -1 + 1 = 0, so the whole line becomes
      // the executable and no arguments remain.
      if (firstParameterIndex <= 0)
      {
        firstParameterIndex = commandLine.Length;
      }
      executablePath = commandLine.Substring(0, firstParameterIndex).Trim('"');
      // For an unquoted path, the substring includes the whitespace that ended it, which this
      // removes.
      executablePath = TrimEndWhiteSpaces(executablePath);

      List<string> parameters = new List<string>();
      while (firstParameterIndex < commandLine.Length)
      {
        // Skip whitespaces
        while ((firstParameterIndex < commandLine.Length) && char.IsWhiteSpace(commandLine[firstParameterIndex]))
        {
          firstParameterIndex++;
        }
        if (firstParameterIndex >= commandLine.Length)
        {
          break;
        }

        // Scan the full parameter
        int lastParameterIndex;
        if (commandLine[firstParameterIndex] == '"')
        {
          // Quoted parameter
          lastParameterIndex = FindEndQuote(commandLine, firstParameterIndex);
        }
        else
        {
          // Normal, skip until whitespace
          lastParameterIndex = IndexOfWhiteSpace(commandLine, firstParameterIndex);
          if (lastParameterIndex < 0)
          {
            lastParameterIndex = commandLine.Length;
          }
          else
          {
            // A quote may open inside this unquoted token before the whitespace, with its closing
            // quote past the whitespace. In that case the token is extended to that closing quote,
            // so the quoted space stays inside it. A closing position at the very end of the line
            // counts only if the last character is a quote.
            int quoteEnd = FindEndQuote(commandLine, firstParameterIndex);
            if (quoteEnd < lastParameterIndex)
            {
              quoteEnd = FindEndQuote(commandLine, quoteEnd);
              if (quoteEnd > lastParameterIndex)
              {
                if (quoteEnd != commandLine.Length || commandLine[quoteEnd - 1] == '"')
                {
                  lastParameterIndex = quoteEnd;
                }
              }
            }
          }
        }

        // FindEndQuote returns -1 for a quote too close to the end, such as a lone quote as the
        // last character, and that ends the scan.
        if (lastParameterIndex < 0)
        {
          break;
        }

        // Extract raw parameter
        string parameter = commandLine.Substring(firstParameterIndex, lastParameterIndex - firstParameterIndex);
        if (string.IsNullOrEmpty(parameter))
        {
          // An empty token is skipped by stepping one past it, so the loop keeps advancing.
          firstParameterIndex = lastParameterIndex + 1;
          continue;
        }
        firstParameterIndex = lastParameterIndex;

        parameters.Add(parameter);
      }

      StringBuilder commandLineWithoutQuotes = new StringBuilder();
      foreach (string parameter in parameters)
      {
        if (commandLineWithoutQuotes.Length > 0)
        {
          commandLineWithoutQuotes.Append(' ');
        }

        commandLineWithoutQuotes.Append(parameter);
      }
      return commandLineWithoutQuotes.ToString();
    }

    private static string TrimEndWhiteSpaces(string text)
    {
      int pos = text.Length;
      while (pos > 0 && char.IsWhiteSpace(text[pos - 1]))
      {
        pos--;
      }
      if (pos != text.Length)
      {
        text = text.Remove(pos);
      }
      return text;
    }

    /// <summary>
    /// Returns the index of the first whitespace at or after startIndex, or -1 when there is none.
    /// </summary>
    private static int IndexOfWhiteSpace(string text, int startIndex)
    {
      int length = text.Length - startIndex;
      for (int i = startIndex; i < (startIndex + length); i++)
      {
        if (i >= text.Length)
        {
          return -1;
        }
        if (char.IsWhiteSpace(text[i]))
        {
          return i;
        }
      }
      return -1;
    }

    /// <summary>
    /// Returns the index just past the closing quote after startIndex, or the string length when no
    /// closing quote exists. It returns -1 for empty input or a start within the last two
    /// characters. A quote followed by a quote or an apostrophe, or preceded by an apostrophe, does
    /// not end the search, which moves on to the next quote.
    /// </summary>
    private static int FindEndQuote(string commandLine, int startIndex)
    {
      if (string.IsNullOrEmpty(commandLine) || (startIndex < 0) || (startIndex > (commandLine.Length - 2)))
      {
        return -1;
      }
      do
      {
        startIndex = commandLine.IndexOf('"', startIndex + 1);
        if (startIndex < 0)
        {
          startIndex = commandLine.Length;
          break;
        }
        startIndex++;
      }
      while ((startIndex != commandLine.Length) &&
          ((commandLine[startIndex] == '"') ||
           (commandLine[startIndex] == '\'') ||
           (commandLine[startIndex - 2] == '\'')));

      return startIndex;
    }
  }
}

/*
 * Expands /argfile switches. The command line is rebuilt from the quoted application path and each
 * argument's raw text, with each argfile replaced by its file's contents. It is then parsed again,
 * so switches read from a file are handled like typed ones.
 */
using System;
using System.Text;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    private void ProcessCustomParams(CommandLineParser cmdLine)
    {
        try
        {
            if (cmdLine.Expressions.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                sb.Append('"').Append(cmdLine.ApplicationPath).Append('"');
                for (int x = 0; x < cmdLine.Expressions.Count; x++)
                {
                    CommandLineArgument argument = cmdLine.Expressions[x];
                    if (argument.FieldName == "argfile")
                    {
                        // An argfile switch with no value raises a CommandLineException built from
                        // the invalid-switch message.
                        if (String.IsNullOrEmpty(argument.Value))
                            throw new CommandLineException(String.Format(ShellSR.CmdLineInvalidSwitch, "argfile"));
                        string value = ReadFile(argument.Value);
                        if (!String.IsNullOrEmpty(value))
                            sb.Append(" ").Append(value);
                    }
                    else
                        sb.Append(" ").Append(argument.RawText);
                }
                this.commandLine.Parse(sb.ToString());
            }
        }
        catch (ArgumentException ex)
        {
            // Parser ArgumentExceptions are wrapped so Run reports them as command-line usage
            // errors.
            throw new CommandLineException(ex.Message, ex);
        }
    }

    private string ReadFile(string filename)
    {
        string contents = null;

        // If the file exists then read its contents
        if (System.IO.File.Exists(filename))
        {
            // The file is read with its detected encoding; below, CR and LF each become a space,
            // so "/a\r\n/b" joins into "/a  /b" before %VAR% references are expanded.
            contents = System.IO.File.ReadAllText(filename, EncodingDetector.Detect(filename));

            // If there is any value then expand it, delete carriage return and new line characters
            if (!String.IsNullOrEmpty(contents))
                contents = Environment.ExpandEnvironmentVariables(contents.Replace('\r', ' ').Replace('\n', ' '));
        }
        else
            throw new CommandLineException(String.Format(ShellSR.CmdLineFileNotFound, filename));

        // An empty file yields an empty string, which ProcessCustomParams skips.
        return contents;
    }
}

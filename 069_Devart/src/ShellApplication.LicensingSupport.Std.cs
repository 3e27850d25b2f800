using System;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    /// <summary>
    /// Removes "/nosplash" after applying it. The loop runs backward so that removal skips no
    /// element.
    /// </summary>
    private void ProcessArguments(CommandLineParser cmdLine)
    {
        for (int i = cmdLine.Expressions.Count - 1; i >= 0; i--)
            if (IsValidParameter(cmdLine.Expressions[i].FieldName, cmdLine))
                cmdLine.Expressions.RemoveAt(i);
    }

    private bool IsValidParameter(string parameter, CommandLineParser cmdLine)
    {
        if (parameter == "nosplash")
        {
            ((ProductShellParameters)this.InitParameters).Startup.ShowSplash = false;
            return true;
        }
        return false;
    }
}

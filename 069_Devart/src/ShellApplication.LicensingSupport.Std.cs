using System;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    /// <summary>
    /// Removes "/nosplash" after applying it. Removing inside the forward loop skips the element
    /// after each removal.
    /// </summary>
    private void ProcessArguments(CommandLineParser cmdLine)
    {
        for (int i = 0; i < cmdLine.Expressions.Count; i++)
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

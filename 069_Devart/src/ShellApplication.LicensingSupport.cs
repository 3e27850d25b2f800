/*
 * Decides after validation whether startup goes on. It prints usage when nothing useful was given,
 * forwards bare file arguments, and shows help for help-type switches. It also applies /reset and
 * /setup and stores the chosen command name for GetCommandLineProvider.
 */
using System;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    private bool CanContinueWithParams()
    {
        // In console mode, an empty command line only prints the general usage and stops startup.
        if (this.GuiMode == GUIMode.Console && commandLine.Expressions.Count == 0 &&
            String.IsNullOrEmpty(commandLine.FieldName))
        {
            ShowInExternalApp(GetCommandLineInvalidStr(String.Empty, null, null));
            return false;
        }
        else if (commandLine.Expressions.Count > 0 || !String.IsNullOrEmpty(commandLine.FieldName))
        {
            ProcessArguments(commandLine);
            // Bare arguments with no leading switch return false only when CmdLineProcContinue
            // handed the files to another running instance.
            if (String.IsNullOrEmpty(commandLine.FieldName) && commandLine.Expressions.Count > 0 &&
                commandLine.Expressions[0].FieldName == "")
                return !CmdLineProcContinue();
            else if (ArgumentMustBeCalled(commandLine))
            {
                commandName = commandLine.FieldName;
                // Choose view string with parameter or without
                string options;
                // Built-in switches get the general help (empty string); any other name becomes
                // the switch whose module-specific help is shown.
                switch (commandLine.FieldName)
                {
                    case "reset":
                    case "setup":
                    case "help":
                    case "?":
                    case "console":
                    case "argfile":
                        options = String.Empty;
                        break;
                    default:
                        options = commandLine.FieldName;
                        break;
                }                    
                // A value given with /? names the single option whose description and samples are
                // shown.
                ICommandLineOption option = commandLine.GetExpression("?");
                if (option != null)
                    ShowInExternalApp(GetCommandLineInvalidStr(options, option.Value, null));
                else
                    ShowInExternalApp(GetCommandLineInvalidStr(options, null, null));
                return false;
            }
            if (commandLine.IsSwitchSpecified("reset"))
                ((ModuleManager)ServiceManager.Modules).Reset();
            // /setup saves the UI cache and ends startup without opening the shell.
            if (commandLine.IsSwitchSpecified("setup"))
            {
                base.SaveUICache(false);
                return false;
            }
            commandName = commandLine.FieldName;
        }
        return true;
    }

    private bool ArgumentMustBeCalled(CommandLineParser cmdLine)
    {
        return cmdLine.IsSwitchSpecified("help") || cmdLine.IsSwitchSpecified("?") || String.IsNullOrEmpty(cmdLine.FieldName)
            || cmdLine.FieldName.ToLowerInvariant() == "console";
    }
}

/*
 * Supplies the context commands for a find-results control: delete, clear all and navigate to
 * source, each with an execute and an update callback that defer to the control. SubObjectEdit
 * gets an update-only callback that hides it. The base is built with the results control's type
 * and an empty prefix and group, and Initialize registers each command's info and then its
 * handlers. The navigate command's text switches by search mode, using wording saved from the
 * command at its first enabled update.
 */
using System.Collections.Generic;
using Devart.SytaTor;
using Devart.Shell;
using Devart.Shell.Utils;

class FindResultsPopupProvider : PopupProvider
{
    private const int cStandard1_MenuItems_BaseID = 2500;

    FindObjectResultsControl findControl;
    /// <summary>
    /// Text and tooltip taken from the navigate command at its first enabled update;
    /// navigateDefaultsSaved stops later updates from capturing the data-mode wording in their
    /// place.
    /// </summary>
    bool navigateDefaultsSaved;
    string navigateDefaultText;
    string navigateDefaultToolTip;

    /// <summary>
    /// The default ctor.
    /// </summary>
    /// <param name="findObjectResults"></param>
    public FindResultsPopupProvider(FindObjectResultsControl findObjectResults)
        : base(typeof(FindObjectResultsControl), 
        string.Empty, string.Empty)
    {
        findControl = findObjectResults;
    }

    /// <summary>
    /// Each command gets its info before its handlers. Delete and ClearAll go under "Standard",
    /// navigate and SubObjectEdit under "SytaTor", and SubObjectEdit gets no info or execute
    /// callback here.
    /// </summary>
    protected override void Initialize(string cmdPrefix, string commandGroup)
    {
        base.RegisterCommandInfo(
            "Delete", 
            "Standard", 
            2520, 
            CommandBarControlType.Button);

        base.RegisterCommandHandlers("Delete", 
            "Standard",
                ExecuteDeleteCommand, UpdateDeleteCommand);

        base.RegisterCommandInfo(
            "ClearAll", 
            "Standard",
            2620,
            CommandBarControlType.Button);

        base.RegisterCommandHandlers("ClearAll",
            "Standard",
            ExecuteClearAllCommand, UpdateClearAllCommand);

        base.RegisterCommandInfo(
            "NavigateToSource", 
            "SytaTor",
            2510,
            CommandBarControlType.Button);

        base.RegisterCommandHandlers("NavigateToSource",
            "SytaTor",
            ExecuteNavigateCommand, UpdateNavigateCommand);

        base.RegisterCommandHandlers("SubObjectEdit",
            "SytaTor",
            null, UpdateEditingSubObjects);
    }

    private void UpdateDeleteCommand(ICommand command, ref CommandStatus status, object args)
    {
        // args is passed on as a list of database objects, and anything else arrives as null;
        // visibility and enablement follow the same answer.
        command.Visible = command.Enabled =
            findControl.CanDeleteObjects(args as IList<IDbObject>);
    }

    private void ExecuteDeleteCommand(ICommand command, ref CommandStatus status, object args)
    {
        // Acts on the same list shape that the update callback checked.
        findControl.DeleteObjects(args as IList<IDbObject>);
    }

    private void ExecuteClearAllCommand(ICommand command, ref CommandStatus status, object args)
    {
        findControl.Clear();
    }

    private void UpdateClearAllCommand(ICommand command, ref CommandStatus status, object args)
    {
        // ClearAll stays visible, and only its enablement follows the control.
        command.Enabled = findControl.CanClearAll();
        command.Visible = true;
    }

    private void ExecuteNavigateCommand(ICommand command, ref CommandStatus status, object args)
    {
        findControl.NavigateToSource();
    }

    private void UpdateNavigateCommand(ICommand command, ref CommandStatus status, object args)
    {
        command.Enabled = command.Visible = findControl.CanNavigateToSource();
        // In data search mode the text is switched to the navigate-to-data wording; in the other
        // modes the command's own wording, kept at its first update, is put back.
        if (command.Enabled && !navigateDefaultsSaved)
        {
            navigateDefaultText = command.Text;
            navigateDefaultToolTip = command.ToolTip;
            navigateDefaultsSaved = true;
        }
        // When the command is disabled neither branch runs, so its text keeps whatever the last
        // enabled update set.
        if (command.Enabled && findControl.SearchMode == ObjectSearchMode.Data)
        {
            command.Text = CommonServicesSR.NavigateToDataCmdText;
            command.ToolTip = CommonServicesSR.NavigateToDataCmdToolTip;
        }
        else if (command.Enabled)
        {
            command.Text = navigateDefaultText;
            command.ToolTip = navigateDefaultToolTip;
        }
    }

    private void UpdateEditingSubObjects(ICommand command, ref CommandStatus status, object args)
    {
        command.Visible = false;

    }
}

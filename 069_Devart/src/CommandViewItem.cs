/*
 * Bridges a document-manager view command to a shell command that is looked up by name and group
 * on every use. UpdateState asks the shell command target to update the found command, then copies
 * its visibility, enabled flag, text and image into properties that only this class can set.
 * ExecuteCore looks the command up again and invokes it through the same command target. When the
 * lookup returns null, both methods do nothing, so the cached state keeps its last values.
 * CanExecuteCore always reports true.
 */
using System.Drawing;
using Devart.Shell;
using DevExpress.XtraBars.Docking2010;
using DevExpress.XtraBars.Docking2010.Views;

internal class CommandViewItem : BaseViewControllerCommand
{
    private readonly string myGroup;
    private readonly string myName;
    private bool myVisible;
    private bool myEnabled;
    private string myCaption;
    private Image myIcon;

    public CommandViewItem(string name, string group)
    {
        myGroup = group;
        myName = name;
    }

    public bool Visible
    {
        get { return myVisible; }
        private set { myVisible = value; }
    }

    public bool Enabled
    {
        get { return myEnabled; }
        private set { myEnabled = value; }
    }

    public string Caption
    {
        get { return myCaption; }
        private set { myCaption = value; }
    }

    public Image GetIcon()
    {
        return myIcon;
    }

    private void SetIcon(Image icon)
    {
        myIcon = icon;
    }

    protected override DocumentManagerStringId ID => default(DocumentManagerStringId);

    public void UpdateState()
    {
        ICommand command = FindCommand();
        if (command != null)
        {
            CommandStatus status = ((ICommandTarget)ServiceManager.Commands).UpdateCommand(command, null);
            // A status other than the default from the update call hides the item even when the
            // command itself is visible.
            Visible = status == default(CommandStatus) && command.Visible;
            Enabled = command.Enabled;
            Caption = command.Text;
            SetIcon(command.Image);
        }
    }

    protected override void ExecuteCore(IBaseViewController controller, object parameter)
    {
        ICommand command = FindCommand();
        if (command != null)
            ((ICommandTarget)ServiceManager.Commands).InvokeCommand(command, null);
    }

    protected override bool CanExecuteCore(object parameter)
    {
        return true;
    }

    /// <summary>
    /// There is no caching, so a command registered or removed later is picked up on the next call.
    /// </summary>
    private ICommand FindCommand()
    {
        return ServiceManager.Commands.FindCommand(myName, myGroup);
    }
}

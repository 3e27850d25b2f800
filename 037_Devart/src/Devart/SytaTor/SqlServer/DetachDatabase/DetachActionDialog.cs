/*
 * Sets up the dialog for the detach-database action: it passes a fixed number to the
 * DatabaseActionDialog base and sets the dialog's name, caption text and help keyword.
 */
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.SqlServer.DetachDatabase
{
    internal class DetachActionDialog : DatabaseActionDialog
    {
        public DetachActionDialog() : base(10001)
        {
            Name = "DetachDatabaseDialog";
            Text = MsSqlSR.DetachDatabaseCmdToolTip;
            HelpKeyword = HelpKeywords.DetachDatabaseForm;
        }
    }
}

using System.Windows.Forms;
using Devart.SytaTor;
using Devart.Shell.Utils;


partial class CodeChangesDialog : Devart.Shell.Controls.SizeableDialog
{
}

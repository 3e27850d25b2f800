/*
 * Sets up the base database action dialog for detaching, giving it a name, a title from a resource
 * string and a help keyword.
 */
using System.Windows.Forms;

using Devart.SytaTor;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.SqlServer {
	/// <summary>
	/// Represents the dialog for detaching databases
	/// </summary>
	internal class DetachDatabaseDialog : DatabaseActionDialog {
		public DetachDatabaseDialog()
			: base(10001) {
			this.Name = "DetachDatabaseDialog";
			this.Text = MsSqlSR.DetachDatabaseCmdToolTip;
			this.HelpKeyword = HelpKeywords.DetachDatabaseForm;
		}
	}
}

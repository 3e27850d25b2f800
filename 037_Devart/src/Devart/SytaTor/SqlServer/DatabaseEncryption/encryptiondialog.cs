/*
 * Sets up the database encryption dialog with its minimum size, title and help keyword, and tells
 * its presenter once the window has been shown.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Devart.SytaTor.Controls;

namespace Devart.SytaTor.SqlServer.DatabaseEncryption
{
	internal sealed class EncryptionDialog : DatabaseActionDialog
	{
		public EncryptionDialog()
			: base(10004)
		{
			base.MinimumSize = new Size(550, 390);
			base.Name = MsSqlSR.ManageDatabaseEncryptionToolTip;
			base.Text = MsSqlSR.ManageDatabaseEncryptionToolTip;
			HelpKeyword = HelpKeywords.EncryptionDialog;
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			((EncryptionPresenter)base.Presenter).OnViewReady();
		}
	}
}

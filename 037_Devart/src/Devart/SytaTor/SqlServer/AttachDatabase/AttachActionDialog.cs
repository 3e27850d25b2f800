/*
 * Dialog for the attach-database action that, once shown, asks its view to open the add-file
 * dialog so file selection starts right away.
 */
using Devart.SytaTor.Controls;

using DevExpress.Utils;

using System;

namespace Devart.SytaTor.SqlServer.AttachDatabase
{
	internal class AttachActionDialog : DatabaseActionDialog
	{
		public AttachActionDialog()
			: base(1000 * 10)
		{
			InitializeComponent();
		}

		protected override void OnShown(EventArgs e)
		{
			base.OnShown(e);
			// The cast yields null for any other view type, and then nothing opens.
			var view = Presenter.View as AttachDatabaseView;
			if (view != null)
				view.OpenAddFileDialog();
		}

		private void InitializeComponent()
		{
			this.SuspendLayout();
            // AttachDatabaseDialog
            this.Name = "AttachDatabaseDialog";
            this.Text =  MsSqlSR.AttachDatabaseDialogText;
            this.HelpKeyword = HelpKeywords.AttachDatabaseForm;
            this.ResumeLayout(false);
            this.PerformLayout();
		}
	}
}

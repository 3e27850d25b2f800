/*
 * The progress page of the update dialog: a label above a thin progress bar, with a Cancel button
 * underneath. The layout is built in the constructor, and live values arrive only through data
 * bindings set up by assigning Page.
 */
using System;

#region Using directives
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using Devart.Shell.UI.Forms;
using Devart.Shell.UI.XtraEditors;
#endregion using directives

namespace C8g0 {
	internal class UpdateFormDownloadPage : UpdateFormPage {
		#region Components Fileds

		private DProgressBarControl progressBar;
		private DLabelControl lbProgress;

		#endregion

		#region Constructors

		// Constructor
		public UpdateFormDownloadPage() {
			DTableLayoutPanel tlpLayout = new DTableLayoutPanel
			{
				Name = "tlpLayout",
				ColumnCount = 1,
				RowCount = 3,
				Dock = DockStyle.Fill
			};
			tlpLayout.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
			// Row 0 (30%) holds the label and row 1 (70%) the bar. Row 2 sizes itself to fit the
			// Cancel button.
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 30));
			tlpLayout.RowStyles.Add(new RowStyle(SizeType.Percent, 70));
			tlpLayout.RowStyles.Add(new RowStyle());
			tlpLayout.SuspendLayout();

			this.progressBar = new DProgressBarControl {Name = "progressBar", Dock = DockStyle.Top};
			// The progress is also shown on the taskbar button.
			progressBar.ShowProgressInTaskBar = true;
			progressBar.Height = 8;
            this.progressBar.Properties.AllowAnimationOnValueChanged = DevExpress.Utils.DefaultBoolean.True;
            this.progressBar.Properties.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.progressBar.Properties.FlowAnimationEnabled = true;
			progressBar.Indent(AnchorStyles.Left, 3).Indent(AnchorStyles.Right, 3);
			this.lbProgress = new DLabelControl
			{
				Name = "lbProgress",
				Anchor = (AnchorStyles.Left | AnchorStyles.Bottom),
			};
			lbProgress.Indent(AnchorStyles.Left, 3);
			
            var btnCancel = new UpdateFormButton
			{
				Name = "btnDownloadCancel",
                Text = GlossaryRes.CancelButton,
				Anchor = (AnchorStyles.Right),
				DialogResult = DialogResult.Cancel,
			};

			tlpLayout.Controls.Add(progressBar, 0, 1);
			tlpLayout.Controls.Add(lbProgress, 0, 0);
			tlpLayout.Controls.Add(btnCancel, 0, 2);

			tlpLayout.ResumeLayout();
			base.Controls.Add(tlpLayout);
		}

		#endregion

		#region Public Methods

        /// <summary>
        /// Setter only. Each assignment adds new bindings, and WinForms throws when a second
        /// binding targets the same control property, so this can be assigned only once.
        /// </summary>
        internal L7yf Page
		{
			set
			{
				this.progressBar.DataBindings.Add("Position", value, "Progress");
				this.lbProgress.DataBindings.Add("Text", value, "ProgressText");
			}
		}

		#endregion
	}
}

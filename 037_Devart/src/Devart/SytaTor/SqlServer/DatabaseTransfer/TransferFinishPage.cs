/*
 * Shows the transfer's log file on the finish page, using the path and flag saved in the wizard's
 * error-handling settings.
 */
using System.Windows.Forms;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
	internal class TransferFinishPage : FinishPage
	{
		private void InitializeComponent()
		{
			this.SuspendLayout();
			this.Name = "SchemaExportFinishPage";
			this.ResumeLayout(false);
		}

		public TransferFinishPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
		}

		protected override void LoadStateInternal(bool reload)
		{
			base.LoadStateInternal(reload);

			ErrorHandlingInfo ehInfo = ((TransferWizard)Wizard).TransferInfo.ErrorHandling;
			base.LogFilePath = ehInfo.LogFilePath;
			// The open-log button is enabled only when a report was set to be written to the file.
			base.OpenLogFileButtonEnabled = ehInfo.WriteReportToLogFile;
		}
	}
}

/*
 * Shows a modal SQL Server password-change dialog for a connection and returns true only when the
 * user closes it with OK, running the dialog on the thread that owns
 * ServiceManager.AsyncOperations.Target.
 */
using System.Data.SqlClient;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Data.SqlServer;
using Devart.SytaTor;

namespace Devart.SytaTor.SqlServer
{
	class SqlChangePasswordContainer : ILoginChangePassword
	{
		private delegate DialogResult changePrompt();

		public bool ChangePrompt(IDataConnectionSupport connectionSupport)
		{
			SqlChangePasswordForm passwordDialog = new SqlChangePasswordForm();
			passwordDialog.SetConnectionSupport(connectionSupport);
			passwordDialog.StartPosition = FormStartPosition.CenterScreen;

			DialogResult dialogResult;
			// When called from another thread, both ShowDialog and Dispose go through Invoke on
			// the target's thread, so the dialog is shown and disposed on the same thread.
			if (ServiceManager.AsyncOperations.Target.InvokeRequired)
			{
				dialogResult = (DialogResult)ServiceManager.AsyncOperations.Target.Invoke(new changePrompt(passwordDialog.ShowDialog), null);
				ServiceManager.AsyncOperations.Target.Invoke(new MethodInvoker(passwordDialog.Dispose), null);
			}
			else
			{
				dialogResult = passwordDialog.ShowDialog();
				passwordDialog.Dispose();
			}
			return (dialogResult == DialogResult.OK);
		}
	}
}

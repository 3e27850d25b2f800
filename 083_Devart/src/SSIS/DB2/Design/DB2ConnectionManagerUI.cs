/*
 * Supplies the SSIS designer hooks for a DB2 connection manager. Initialize stores the manager and
 * service provider that New and Edit rely on, so it must run first. Creating and editing both open
 * the shared ConnectionManagerForm, built with the DB2 helper singleton, and return whether the
 * user confirmed it; Delete does nothing.
 */
using System;
using Microsoft.SqlServer.Dts.Design;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using System.Windows.Forms;

namespace Devart.SSIS.DB2.Design
{
	internal class DB2ConnectionManagerUI : IDtsConnectionManagerUI
	{
		private ConnectionManager connectionManager;
		private IServiceProvider serviceProvider;

		#region IDtsConnectionManagerUI Members

		public void Initialize(ConnectionManager connectionManager, IServiceProvider serviceProvider)
		{
			this.connectionManager = connectionManager;
			this.serviceProvider = serviceProvider;
		}

        public bool New(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArgs)
		{
			// GetService can return null, so the paste check below tests for it; a null
			// serviceProvider, as before Initialize, would throw here.
			IDtsClipboardService clipboardService = (IDtsClipboardService)serviceProvider.GetService(typeof(IDtsClipboardService));

			// A manager being created by a paste gets no dialog and is reported as accepted.
			if (clipboardService != null && clipboardService.IsPasteActive)
				return true;
			return EditSqlConnection(parentWindow);
		}

        public bool Edit(IWin32Window parentWindow, Connections connections, ConnectionManagerUIArgs connectionUIArg)
        {
            return EditSqlConnection(parentWindow);
        }

		public void Delete(IWin32Window parentWindow)
		{
		}

		#endregion

		private bool EditSqlConnection(IWin32Window parentWindow)
		{
            // The form is disposed once the dialog closes; any result other than OK, such as
            // Cancel, returns false.
            using (ConnectionManagerForm ui = new ConnectionManagerForm(connectionManager, Db2ComponentHelper.Instance))
            {
			if (ui.ShowDialog(parentWindow) == DialogResult.OK)
			{
				return true;
			}
			return false;
            }
		}	
	}
}

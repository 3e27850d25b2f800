/*
 * A wizard page for choosing a connection and typing a database name, which starts as
 * "tSQLt_Example". Every connection change or text edit pushes both values into the owning
 * InstallSampleDatabaseWizard and refreshes its buttons.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.TestSupport;
using Devart.SytaTor.TestSupport.SqlServer.UI.Wizards;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Wizards;
using InstallSampleDatabase2;

namespace Devart.SytaTor.TestSupport.SqlServer.UI.Wizards.Pages
{
	public partial class InstallSampleDatabaseTargetPage : WizardPage
	{
        #region Constructor
		public InstallSampleDatabaseTargetPage(IWizard wizard)
			: base(wizard)
		{
			InitializeComponent();
			// Runs after InitializeComponent so the localized label text replaces the designer's
			// default.
			CreateControlDynamicInfo();
		}
        #endregion

        #region Methods

        private void cbConnections_PropertyChanged(object sender, PropertyChangedEventArgs<DestinationProperty> e)
        {
            UpdateData();
        }

        private void teDatabase_TextChanged(object sender, EventArgs e)
        {
            UpdateData();
        }

        /// <summary>
        /// Wizard is cast with as, so the page must be hosted by InstallSampleDatabaseWizard; with
        /// no selected connection, ?. passes null as ConnectionSupport.
        /// </summary>
        private void UpdateData()
        {
            (Wizard as InstallSampleDatabaseWizard).ConnectionSupport = ((IDataConnection)cbConnections.GetProperty(DestinationProperty.Connection))?.ConnectionSupport;
            (Wizard as InstallSampleDatabaseWizard).Database = teDatabase.Text;

            base.UpdateButtons();
        }
        #endregion
    }
}

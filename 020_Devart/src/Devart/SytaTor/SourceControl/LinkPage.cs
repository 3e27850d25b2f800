/*
 * A wizard page where the user picks a connection, a database on it, a source control repository
 * and a dedicated or shared workflow. Choices flow into the wizard's view model through bindings
 * and handlers, and the view model's PropertyChanged events flow back to refresh the database
 * combo, the repository type box and the wizard buttons. The constructor subscribes to both view
 * models and Dispose unsubscribes. The Next step opens only once every choice is made.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor.Controls;
using Devart.SytaTor.SourceControl.ViewModels;
using Devart.SytaTor.UI.Interfaces;
using Devart.Shell.Common;
using Devart.SytaTor.VersionControl;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.SourceControl
{
	/// @{
	/// @SourceControl
	internal partial class LinkPage: WizardPage
	{
		private const int SourceGlyph = 1006;
		private const int LinkGlyph = 2701;
		private const int TargetGlyph = 1821;
		private const int DedicatedModelGlyph = 2723;
		private const int SharedModelGlyph = 2724;
		private const int DedicatedSourceGlyph = 2715;
		private const int SharedSourceGlyph = 2714;

		/// <summary>
		/// Cast from the constructor's IWizard, so the page only works inside a LinkWizard.
		/// </summary>
		private readonly LinkWizard m_wizard;
		private readonly VersionControlSelectorPresenter m_presenter;

		///  <summary>
		///  Create and initialize new instance of the <see cref="LinkPage"/> class.
		///  </summary>
		///  <param name="wizard">IWizard</param>
		public LinkPage(IWizard wizard):
			base(wizard)
		{
			InitializeComponent();
			LocalizeForm();
			InitializeGlyphs();
			m_wizard = (LinkWizard)wizard;
			// The database combo stays disabled with no connection support until a connection is
			// known.
			cbDatabase.ConnectionSupport = null;
			cbDatabase.Properties.NullValuePrompt = VersionControlSR.SelectDatabaseToLink;
			cbDatabase.Properties.NullValuePromptShowForEmptyValue = true;
			cbDatabase.Enabled = false;
			m_presenter = new VersionControlSelectorPresenter(versionControlSelectorControl);
			m_presenter.ViewModel = m_wizard.ViewModel.RepositoryManagerViewModel;
			m_wizard.ViewModel.RepositoryManagerViewModel.PropertyChanged += OnRepositoryPropertyChanged;
			m_wizard.ViewModel.PropertyChanged += OnViewModelPropertyChanged;
			cbConnection.InitializeConnections();
			if (m_wizard.ConnectionSupport != null)
			{
				cbConnection.EditValue = m_wizard.ConnectionSupport.DataConnection;
				cbDatabase.Presenter = ServiceManager.GetContainer(m_wizard.ConnectionSupport.Provider).Resolve<IDatabaseComboBoxPresenter>();
				cbDatabase.ConnectionSupport = m_wizard.ConnectionSupport;
				cbDatabase.Enabled = true;
			}
			// Hooked only after the initial EditValue is set, so that assignment does not go
			// through OnConnectionChanged.
			cbConnection.SelectedValueChanged += OnConnectionChanged;
			UpdateRepositoryInfo();

			// Ampersands are stripped, so the label does not carry the resource text's access-key
			// marker.
			lbVersionControlType.Text = VersionControlRes.RepositoryEditorForm_lbSourceControlSystem_Text.Replace("&", "");
		}

		protected override bool CanContinue
		{
			get {
				// True only when all of these hold: the base allows it, a repository is chosen, a
				// workflow is set, a connection exists and the database name is non-empty. For
				// example, a chosen repository and connection with Database "" still returns
				// false.
				if (base.CanContinue &&	m_wizard.ViewModel.RepositoryManagerViewModel.RepositoryViewModel != null)
				{
					if (m_wizard.ViewModel.Workflow.HasValue && m_wizard.ViewModel.Connection != null )
					{
						return !String.IsNullOrEmpty(m_wizard.ViewModel.Database);
					}
				}
				return false;
			}
			// The setter only forwards to the base; the getter still applies its own checks on
			// top.
			set	{
				base.CanContinue = value;
			}
		}

		protected override void LoadStateInternal(bool reload)
		{
			if (reload)
			{
				// On reload, each control's bindings are cleared before rebinding, so each control
				// keeps one binding per property. OnPropertyChanged pushes every edit to the view
				// model at once, which raises PropertyChanged and leads to UpdateButtons.
				rbShared.DataBindings.Clear();
				rbShared.Bind("Checked", m_wizard.ViewModel, "SharedWorkflow", DataSourceUpdateMode.OnPropertyChanged);
				rbDedicated.DataBindings.Clear();
				rbDedicated.Bind("Checked", m_wizard.ViewModel, "DedicatedWorkflow", DataSourceUpdateMode.OnPropertyChanged);
				cbDatabase.DataBindings.Clear();
				cbDatabase.Bind("Text", m_wizard.ViewModel, "Database", DataSourceUpdateMode.OnPropertyChanged);
			}
			base.LoadStateInternal(reload);
			UpdateButtons();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && m_wizard != null)
			{
				m_wizard.ViewModel.RepositoryManagerViewModel.PropertyChanged -= OnRepositoryPropertyChanged;
				m_wizard.ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
			}
			base.Dispose(disposing);
		}

		private void InitializeGlyphs()
		{
			pbSource.Image = ServiceManager.Images.GetImage(SourceGlyph, 32, 32);
			pbLink.Image = ServiceManager.Images.GetImage(LinkGlyph, 32, 32);
			pbTarget.Image = ServiceManager.Images.GetImage(TargetGlyph, 32, 32);
			// Overrides the designer width of 40 with each image's own width. This assumes every
			// image is non-null.
			foreach (var pictureBox in new[]{pbSource, pbLink, pbTarget})
			{
				pictureBox.Width = pictureBox.Image.Width;
			}
			pbDedicated.Image = ServiceManager.Images.GetImage(DedicatedModelGlyph, 32, 32);
			pbShared.Image = ServiceManager.Images.GetImage(SharedModelGlyph, 32, 32);
		}

		private void LocalizeForm()
		{
			gbModel.Text = SourceControlRes.LinkPage_gbModel_Text;
			rbDedicated.Properties.Caption = SourceControlRes.LinkPage_rbDedicated_Properties_Caption;
			rbShared.Properties.Caption = SourceControlRes.LinkPage_rbShared_Properties_Caption;
			lbDedicatedDescription.Text = SourceControlRes.LinkPage_lbDedicatedDescription_Text;
			lbSharedDescription.Text = SourceControlRes.LinkPage_lbSharedDescription_Text;
			lbConnection.Text = SourceControlRes.LinkPage_lbConnection_Text;
			lbDatabase.Text = SourceControlRes.LinkPage_lbDatabase_Text;
			lbSourceControlRepository.Text = SourceControlRes.LinkPage_lbSourceControlRepository_Text;
		}
		
		private void UpdateRepositoryInfo()
		{
			// Cleared to an empty string when no repository is selected.
			edVersionControlType.Text = m_wizard.ViewModel.RepositoryViewModel != null 
				? VersionControlUtils.GetVersionControlTypeNameFromRepositoryInfo(m_wizard.ViewModel.RepositoryViewModel.RepositoryInfo)
				: string.Empty;
		}
		
		private void OnRepositoryPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == "RepositoryViewModel")
			{
				UpdateButtons();
				UpdateRepositoryInfo();
			}
		}

		private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
		{
			if (e.PropertyName == LinkWizardViewModel.DedicatedWorkflowProperty || e.PropertyName == LinkWizardViewModel.SharedWorkflowProperty 
				||	 e.PropertyName == "Database")
			{
				UpdateButtons();
			}
			else if (e.PropertyName == "Connection")
			{
				// Reads the combo's current value, not the view model. A null connection clears
				// connection support on both the wizard and the database combo.
				var connection = ((IDataConnection)cbConnection.EditValue);
				if (connection == null)
				{
					m_wizard.ConnectionSupport = cbDatabase.ConnectionSupport = null;
					cbDatabase.Enabled = false;
				}
				else
				{
					// The presenter is resolved once, from the first connection's provider, and
					// then reused for later connections.
					if (cbDatabase.Presenter == null)
					{
						cbDatabase.Presenter = ServiceManager.GetContainer(connection.ConnectionSupport.Provider).Resolve<IDatabaseComboBoxPresenter>();
					}
					m_wizard.ConnectionSupport = cbDatabase.ConnectionSupport = connection.ConnectionSupport;
					cbDatabase.Enabled = true;
				}
				UpdateButtons();
			}
		}

		private void OnRepository_ButtonPressed(object sender, DevExpress.XtraEditors.Controls.ButtonPressedEventArgs e)
		{
			// Only the Plus and Delete buttons are routed to the presenter. Other kinds, such as
			// the drop-down, do nothing here.
			switch (e.Button.Kind)
			{
				case DevExpress.XtraEditors.Controls.ButtonPredefines.Delete:
					m_presenter.EditRepository();
					break;
				case DevExpress.XtraEditors.Controls.ButtonPredefines.Plus:
					m_presenter.NewRepository();
					break;
			}
		}

		private void OnRepository_ActiveItemPressed(object sender, ActiveItemPressedEventArgs e)
		{
			m_presenter.OnRepository_ActiveItemPressed();
		}

		/// <summary>
		/// Starts the chain: the view model raises "Connection", and OnViewModelPropertyChanged
		/// then updates the database combo and the buttons.
		/// </summary>
		private void OnConnectionChanged(object sender, EventArgs e)
		{
			m_wizard.ViewModel.Connection = cbConnection.EditValue;
		}

		/// <summary>
		/// Both radio buttons share this handler. If neither is checked, the source image stays as
		/// it is.
		/// </summary>
		private void OnWorkflowSelected(object sender, EventArgs e)
		{
			if (rbDedicated.Checked)
			{
				pbSource.Image = ServiceManager.Images.GetImage(DedicatedSourceGlyph, 32, 32);
			}
			else if (rbShared.Checked)
			{
				pbSource.Image = ServiceManager.Images.GetImage(SharedSourceGlyph, 32, 32);
			}
		}
	}
/// @}
}

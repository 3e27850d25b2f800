/*
 * A WinForms control that edits a Perforce connection by binding its editors to a
 * PerforceConnectionViewModel, which holds the values, error texts and lists. The server and user
 * dropdowns are refilled from the view model each time they open, the workspace list comes from
 * the view model through a getter, and mappings load only when first needed. The view model must
 * exist before binding runs.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;

namespace PerforceEditors
{
	internal partial class PerforceRepositoryEditor : ScalableControl, IViewModelHolder
	{
		public PerforceRepositoryEditor(IIocContainer iocContainer)
		{
			// Created before InitializeBinding, which reads this view model, its NameViewModel and
			// its user model.
			ViewModelInternal = new App.PerforceConnection.PerforceConnectionViewModel(iocContainer);
			InitializeComponent();
			ApplyLocalizedResources();
			// Runs after InitializeComponent because it binds to the controls created there.
			InitializeBinding();
			edWorkspace.Properties.ActiveItem = ControlsSR.ComboBoxWithActiveItemRefresh;
			// The workspace combo gets its entries through this getter, which hands back the view
			// model's GetWorkspaces result.
			edWorkspace.ObjectsGetter = cbWorkspace_GetEntries;
		}
		
		public ConnectionTesting.ConnectionViewModelBase ViewModel
		{
			get { return ViewModelInternal; }
		}

		private App.PerforceConnection.PerforceConnectionViewModel ViewModelInternal { get; set; }

		private void InitializeBinding()
		{
			BindingHelper.Bind(cbServerUrl, c => c.Text, ViewModelInternal, vm => vm.ServerUri);
			BindingHelper.Bind(cbServerUrl, c => c.ErrorText, ViewModelInternal, vm => vm.ServerUriErrorText);

			BindingHelper.Bind(edRepositoryName, c => c.Text, ViewModelInternal.NameViewModel, vm => vm.Name);
			BindingHelper.Bind(edRepositoryName, c => c.ErrorText, ViewModelInternal.NameViewModel, vm => vm.NameErrorText);
			
			BindingHelper.Bind(cbUserName, c => c.Text, ViewModelInternal.GetUserModel(), vm => vm.User);
			BindingHelper.Bind(cbUserName, c => c.ErrorText, ViewModelInternal.GetUserModel(), vm => vm.UserErrorText);

			BindingHelper.Bind(edPassword, c => c.Text, ViewModelInternal.GetUserModel(), vm => vm.Password);
			
			BindingHelper.Bind(edWorkspace, c => c.Text, ViewModelInternal, vm => vm.Workspace);
			BindingHelper.Bind(edWorkspace, c => c.ErrorText, ViewModelInternal, vm => vm.WorkspaceSetErrorText);
			// Mapping rows come from ViewMappings, and the selected row index is bound to
			// SelectedMapping.
			cbMapping.Properties.DataSource = ViewModelInternal.ViewMappings;
			BindingHelper.Bind(cbMapping, c => c.ItemIndex, ViewModelInternal, vm => vm.SelectedMapping);
			BindingHelper.Bind(cbMapping, c => c.EditValue, ViewModelInternal, vm => vm.EditValue);
			BindingHelper.Bind(cbMapping, c => c.Enabled, ViewModelInternal, vm => vm.MappingEnabled);
			BindingHelper.Bind(lbSelectedMap, c => c.Enabled, ViewModelInternal, vm => vm.MappingEnabled);
		}

		protected override void OnFontScaled()
		{
			base.OnFontScaled();
			edWorkspace.Dock = DockStyle.Fill;
			cbMapping.Dock = DockStyle.Fill;
		}

		private ICollection cbWorkspace_GetEntries(bool isDropDown)
		{
			return ViewModelInternal.GetWorkspaces();
		}

		private void cbMapping_QueryPopUp(object sender, CancelEventArgs e)
		{
			// Mappings are loaded only when not yet loaded, so later popups do not reload the
			// workspace.
			if (!ViewModelInternal.IsMappingsLoaded())
			{
				ViewModelInternal.LoadWorkspace();
			}
		}

		private void cbServerUrl_QueryPopUp(object sender, CancelEventArgs e)
		{
			// Clearing first stops entries piling up across popups, so the list shows exactly what
			// GetServerUris returns at each opening.
			cbServerUrl.Properties.Items.Clear();
			foreach (string url in ViewModelInternal.GetServerUris())
			{
				cbServerUrl.Properties.Items.Add(url);
			}
		}

		private void cbUserName_QueryPopUp(object sender, CancelEventArgs e)
		{
			cbUserName.Properties.Items.Clear();
			foreach (string url in ViewModelInternal.GetUserNames())
			{
				cbUserName.Properties.Items.Add(url);
			}
		}

		private void btNewWorkspace_Click(object sender, EventArgs e)
		{
			if (ViewModelInternal.ShowSelectWorkspaceDialog(this))
			{
				// Runs only when the dialog returns true; Initialized is set back to false, as the
				// designer sets it at startup.
				edWorkspace.Initialized = false;
			}
		}
	}
}

/*
 * A Perforce repository settings control that holds no data itself: each editor is bound to a
 * RepositoryEditorPresenter or its RepositoryModel and Credentials objects, and every binding
 * updates on each property change. The constructor has to create the presenter, build the
 * controls, apply localized text and only then bind. The server, user-name and mapping drop-downs
 * ask the presenter for their items each time they open, and the workspace box fetches its items
 * through GetSourceForWorkspace.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Controls;
using EditorContracts;
using Presentation;

namespace PerforceRepositoryEditors
{
	/// <summary>
	/// Represents the user control that allows to specify repository parameters for Perforce.
	/// </summary>
	internal partial class RepositoryEditorPerforce : ScalableControl, IRepositoryEditor
	{
        private RepositoryEditorPresenter _viewModel;

        [MethodImpl(MethodImplOptions.NoInlining)]
		public RepositoryEditorPerforce(IIocContainer container)
		{
            // The presenter must exist before CreateBindings, and InitializeComponent must run
            // first because the bound controls are null until it creates them; ApplyResources then
            // replaces the designer's captions with resource strings.
            Presenter = new RepositoryEditorPresenter(container);
            InitializeComponent();
			ApplyResources();
			CreateBindings();
            edWorkspace.Properties.ActiveItem = ControlsSR.ComboBoxWithActiveItemRefresh;
            // edWorkspace gets its item list by calling this delegate rather than from a fixed
            // data source.
            edWorkspace.ObjectsGetter = GetSourceForWorkspace;
		}

        /// <summary>
        /// Returns the same presenter instance the bindings use, typed as ICommandLineViewModel.
        /// </summary>
        public ICommandLineViewModel ViewModel
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return Presenter;
            }
        }

        private RepositoryEditorPresenter Presenter
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return _viewModel;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                _viewModel = value;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void CreateBindings()
        {
            // connection settings
            BindingHelper.Bind(cbServerUrl, "Text", Presenter, "ServerUri", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(cbServerUrl, "ErrorText", Presenter, "ServerUriErrorText", DataSourceUpdateMode.OnPropertyChanged);
            // Server URL, repository name and workspace are all enabled only while
            // IsNotModifyingExistingLink is true.
            BindingHelper.Bind(cbServerUrl, "Enabled", Presenter, "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(edRepositoryName, "Text", Presenter.RepositoryModel, "Name", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(edRepositoryName, "ErrorText", Presenter.RepositoryModel, "NameErrorText", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(edRepositoryName, "Enabled", Presenter, "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(cbUserName, "Text", Presenter.Credentials, "User", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(cbUserName, "ErrorText", Presenter.Credentials, "UserErrorText", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(edPassword, "Text", Presenter.Credentials, "Password", DataSourceUpdateMode.OnPropertyChanged);

            // Workspace                                 
            BindingHelper.Bind(edWorkspace, "Text", Presenter, "Workspace", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(edWorkspace, "ErrorText", Presenter, "WorkspaceSetErrorText", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(edWorkspace, "Enabled", Presenter, "IsNotModifyingExistingLink", DataSourceUpdateMode.OnPropertyChanged);

            // Mapping
            cbMapping.Properties.DataSource = Presenter.Mappings;
            // The lookup's selection is bound twice, by ItemIndex to SelectedMapping and by
            // EditValue to EditValue, so the presenter receives both the position and the value.
            BindingHelper.Bind(cbMapping, "ItemIndex", Presenter, "SelectedMapping", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(cbMapping, "EditValue", Presenter, "EditValue", DataSourceUpdateMode.OnPropertyChanged);
            // The mapping editor and its label share one flag, so they are enabled and disabled
            // together.
            BindingHelper.Bind(cbMapping, "Enabled", Presenter, "MappingEnabled", DataSourceUpdateMode.OnPropertyChanged);
            BindingHelper.Bind(lbSelectedMap, "Enabled", Presenter, "MappingEnabled", DataSourceUpdateMode.OnPropertyChanged);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected override void OnFontScaled()
        {
            base.OnFontScaled();
            // After the base scaling runs, the workspace and mapping editors are docked to Fill
            // again.
            edWorkspace.Dock = DockStyle.Fill;
            cbMapping.Dock = DockStyle.Fill;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private ICollection GetSourceForWorkspace(bool forced)
        {
            // Whatever the presenter returns is handed to edWorkspace as its items, whatever the
            // forced argument is.
            return Presenter.GetSourceForWorkspace();
        }
		#region Events

        [MethodImpl(MethodImplOptions.NoInlining)]
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable once UnusedMember.Local
        void cbMapping_QueryPopUp(object sender, CancelEventArgs e)
        {
            // Mappings are reloaded only when CheckoutMappingCollection returns false; otherwise
            // the list opens with its current contents.
            if (!Presenter.CheckoutMappingCollection())
                Presenter.RefreshMappingsCommand();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable once UnusedMember.Local
        void cbServerUrl_QueryPopUp(object sender, CancelEventArgs e)
        {
            // The items are cleared before each refill so that opening the list repeatedly does
            // not duplicate entries.
            cbServerUrl.Properties.Items.Clear();
            foreach (string item in Presenter.InitializeUrlSource())
            {
                cbServerUrl.Properties.Items.Add(item);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable once UnusedMember.Local
        void cbUserName_QueryPopUp(object sender, CancelEventArgs e)
        {
            // Like the server list, the user names are rebuilt from the presenter on every open.
            cbUserName.Properties.Items.Clear();
            foreach (string item in Presenter.InitializeUserNameSource())
            {
                cbUserName.Properties.Items.Add(item);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        // ReSharper disable once UnusedParameter.Local
        // ReSharper disable once UnusedMember.Local
        void btNew_Click(object sender, EventArgs e)
        {
            // The presenter receives this control; only when it returns true is edWorkspace marked
            // as not initialized.
            if (Presenter.CreateNewWorkspaceCommand(this))
            {
                edWorkspace.Initialized = false;
            }
        }
		#endregion
	}
}

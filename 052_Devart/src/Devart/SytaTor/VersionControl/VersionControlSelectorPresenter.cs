/*
 * Keeps a repository combo box in step with a RepositoryManagerViewModel. Assigning ViewModel
 * subscribes to its change notices, fills the item list and binds the combo's EditValue two-way to
 * the model's RepositoryViewModel. When either RepositoryViewModel or RepositoryViewModels
 * changes, the item list is rebuilt. During the rebuild the bindings are lifted so that clearing
 * and refilling the list does not write back into the model. The _autoUpdate flag turns those
 * rebuilds off while NewRepository selects a freshly created entry.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.VersionControl.ViewModels;
using Devart.Shell.Controls;

namespace Devart.SytaTor.VersionControl
{
    public class VersionControlSelectorPresenter
    {
        /// <summary>
        /// Combo supplied by the caller; its items are owned and rebuilt only by
        /// UpdateRepositories.
        /// </summary>
        private readonly ImageComboBoxWithActiveItem _repository;
        private RepositoryManagerViewModel _viewModel;
        /// <summary>
        /// While false, model change notices are ignored; it is false only inside NewRepository's
        /// selection step.
        /// </summary>
        private bool _autoUpdate = true;

        public VersionControlSelectorPresenter(ImageComboBoxWithActiveItem cbRepository)
        {
            _repository = cbRepository;
            // Sets the text of the combo's extra active item and the prompt shown while nothing is
            // selected.
            _repository.Properties.ActiveItem = DbStringsRes.ManageConnectionsItem;
            _repository.Properties.NullValuePrompt = VersionControlSR.SelectSourceControlRepository;
        }

        public RepositoryManagerViewModel ViewModel
        {
            get
            {
                return _viewModel;
            }
            set
            {
                // Assigning the same instance again does nothing, so the handler is never attached
                // twice.
                if (_viewModel == value) return;
                // Detach from the previous model so it stops driving this combo.
                if (_viewModel != null)
                    _viewModel.PropertyChanged -= ViewModelPropertyChanged;
                _viewModel = value;
                _repository.Properties.SmallImages = ViewModel.ImageList;
                // Items are filled before the binding is attached, so the bound value can match an
                // existing item.
                UpdateRepositories();
                ViewModel.PropertyChanged += ViewModelPropertyChanged;                
                _repository.UseBinding = true;
                // Clearing first leaves exactly one EditValue binding; OnPropertyChanged pushes
                // each selection to the model at once.
                _repository.DataBindings.Clear();
                _repository.DataBindings.Add("EditValue", ViewModel, "RepositoryViewModel", true, DataSourceUpdateMode.OnPropertyChanged);
            }
        }

        /// <summary>
        /// Opens the manager dialog on a separate model seeded with the current repository name,
        /// with binding suspended while it is open. The name chosen in the dialog is copied back
        /// only after ResumeBinding, so the change reaches the combo.
        /// </summary>
        public void OnRepository_ActiveItemPressed()
        {
            RepositoryManagerViewModel viewModel = new RepositoryManagerViewModel { RepositoryName = ViewModel.RepositoryName};
            ViewModel.SuspendBinding();
            try
            {
                using (RepositoryManagerForm form = new RepositoryManagerForm(viewModel))
                {
                    form.ShowDialog();
                }
            }
            finally
            {
                // In finally so that binding resumes even if the dialog throws.
                ViewModel.ResumeBinding();
            }
            ViewModel.RepositoryName = viewModel.RepositoryName;
        }

        /// <summary>
        /// Creates a repository through the model and, if one was added, selects the last entry as
        /// the new one; for example, 3 entries before and 4 after selects the fourth. An unchanged
        /// count means nothing was created, and the selection is left alone.
        /// </summary>
        public void NewRepository()
        {
            var oldCount = ViewModel.RepositoryViewModels.Count;
            ViewModel.NewRepository();
             if (oldCount == ViewModel.RepositoryViewModels.Count)
                 return;
            try
            {
                // Setting EditValue writes through the binding into the model, whose change notice
                // would otherwise rebuild the list during this assignment.
                _autoUpdate = false;
                _repository.EditValue = ViewModel.RepositoryViewModels.Last();
            }
            finally
            {
                _autoUpdate = true;
            }
        }

        /// <summary>
        /// With no repository selected there is nothing to edit, so creation is offered instead.
        /// </summary>
        public void EditRepository()
        {
            if (null == ViewModel.RepositoryViewModel)
            {
                NewRepository();
                return;
            }
            
            ViewModel.EditRepository();
        }

        private void ViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (!_autoUpdate)
                return;
            // Only the selection and the list affect the combo items; other properties are
            // ignored.
            if (e.PropertyName == "RepositoryViewModel" || e.PropertyName == "RepositoryViewModels")
            {
                UpdateRepositories();
            }
        }

        /// <summary>
        /// Rebuilds the items from the model. Bindings are copied and removed first so that
        /// clearing the items cannot push a null selection into the model; the previous selection
        /// is captured and put back afterwards, and the bindings are restored in finally.
        /// </summary>
        private void UpdateRepositories()
        {
            _repository.Properties.Items.BeginUpdate();
            Binding[] bindings = _repository.DataBindings.Cast<Binding>().ToArray();
            _repository.DataBindings.Clear();
            try
            {
                RepositoryViewModel selectedItem = _repository.EditValue as RepositoryViewModel;
                _repository.Clear();
                foreach (var viewmodel in ViewModel.RepositoryViewModels)
                {
                    _repository.Properties.Items.Add(new ImageComboBoxItem(viewmodel.FullName, viewmodel, viewmodel.ImageIndex));
                }
                // Keeps the model's current repository visible even when it is not in the list,
                // matching by FullName; for example, with list entries A and B and current C, C is
                // appended as a third item.
                if (ViewModel.RepositoryViewModel != null &&
                    ViewModel.RepositoryViewModels.All(r => r.FullName != ViewModel.RepositoryViewModel.FullName))
                {
                    _repository.Properties.Items.Add(
                        new ImageComboBoxItem(ViewModel.RepositoryViewModel.FullName, ViewModel.RepositoryViewModel,
                                              ViewModel.RepositoryViewModel.ImageIndex));
                }
                _repository.EditValue = selectedItem;
            }
            finally
            {
                // Bindings are restored before EndUpdate, so they are back in place when the
                // refreshed list is applied.
                bindings.ForEach(_repository.DataBindings.Add);
                _repository.Properties.Items.EndUpdate();
            }
        }
        
    }
}

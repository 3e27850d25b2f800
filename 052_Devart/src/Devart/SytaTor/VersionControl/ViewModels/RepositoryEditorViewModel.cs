/*
 * Shared base for repository editors. It holds the repository info, the name view model and the
 * container, and runs an asynchronous connection test that can be cancelled. It also tracks
 * whether the name should still be generated automatically. Derived editors implement Validate and
 * DefaultRepositoryName, and check needGenerateName before overwriting the name.
 */
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Devart.Shell.Common;
using Devart.Shell;

namespace Devart.SytaTor.VersionControl.ViewModels
{
    public abstract class RepositoryEditorViewModel : ViewModelBase
    {
        private bool isModifyingExistingLink;
        private readonly IRepositoryInfo repositoryInfo;
        private readonly RepositoryNameViewModel nameViewModel;
        private bool isTesting;
        private Shell.IIocContainer container;
        /// <summary>
        /// Starts true so a new link gets a generated name; it is recomputed on every Name change
        /// by NameViewModel_PropertyChanged.
        /// </summary>
        protected bool needGenerateName = true;
        private readonly string defaultRepositoryName;

        #region Constructors, destructor

        public RepositoryEditorViewModel(Shell.IIocContainer container, IRepositoryInfo repositoryInfo)
        {
            Container = container;
            this.repositoryInfo = repositoryInfo;
            nameViewModel = new RepositoryNameViewModel(repositoryInfo);
            NameViewModel.PropertyChanged += NameViewModel_PropertyChanged;
        }

        #endregion

        public IRepositoryInfo RepositoryInfo => repositoryInfo;

        public RepositoryNameViewModel NameViewModel => nameViewModel;

        public bool IsTesting => isTesting;

        [Bindable(BindableSupport.Yes)]
        public bool IsModifyingExistingLink
        {
            get => isModifyingExistingLink;
            set
            {
                if (isModifyingExistingLink != value)
                {
                    isModifyingExistingLink = value;
                    // Raises both the flag and its negation so bindings on either one refresh,
                    // then lets derived classes react.
                    OnPropertyChanged("IsModifyingExistingLink", "IsNotModifyingExistingLink");
                    OnModifyingExistingLinkChanged();
                }
            }
        }

        [Bindable(BindableSupport.Yes)]
        public bool IsNotModifyingExistingLink => !IsModifyingExistingLink;

        protected Shell.IIocContainer Container
        {
            get => container;
            private set => container = value;
        }

        protected virtual string DefaultRepositoryName => defaultRepositoryName;

        #region Threading task

        private CancellationTokenSource cancellationTokenSource;

        /// <summary>
        /// Refuses to start a second test while one is running. It validates with TestConnection
        /// first and returns false, without testing, if validation fails.
        /// </summary>
        public virtual async Task<bool> TestConnectionAsync()
        {
            if (IsTesting)
                throw new InvalidOperationException("Connection is testing now");
            if (!Validate(ValidationType.TestConnection))
                return false;
            // A new token source is made for each test; CancelTestConnection cancels the current
            // one.
            cancellationTokenSource = new CancellationTokenSource();
            try
            {
                isTesting = true;
                await VersionControlUtils.TestConnectionAsync(RepositoryInfo, cancellationTokenSource.Token);
                return true;
            }
            catch (Exception e)
            {
                // Any failure, including a cancellation exception, goes to the shell's exception
                // handler, and the method returns false instead of throwing.
                ServiceManager.HandleException(this, e);
                return false;
            }
            finally
            {
                // Cleared in finally so a failed or cancelled test does not block the next one.
                isTesting = false;
            }
        }

        public void CancelTestConnection()
        {
            if (IsTesting)
                cancellationTokenSource.Cancel();
        }

        #endregion

        public abstract bool Validate(ValidationType validationType);

        protected virtual void OnModifyingExistingLinkChanged()
        {
        }

        protected virtual void NameViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "Name")
            {
                // Generation stays on while the name is empty or equals the current default, and
                // turns off once the user types something else. Clearing the name turns it back
                // on.
                needGenerateName = string.IsNullOrEmpty(NameViewModel.Name) || NameViewModel.Name == DefaultRepositoryName;
            }
        }
    }
}

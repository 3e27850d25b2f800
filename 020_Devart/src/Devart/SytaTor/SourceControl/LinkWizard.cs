/*
 * Links a database connection to a version-control repository through a three-page wizard: a link
 * page, a progress page and a finish page. The constructor builds a link item from the given
 * connection and from the repository name last saved in the registry, and wraps it in a view
 * model. Leaving the link page opens a connection, checks that the server supports linking, and
 * looks for an existing link with the same login and database. An unused link is marked for
 * replacement and a live one is rejected. Execution runs a LinkAsyncOperation whose Failed and
 * Done events set the result, and a successful run stores the link, saves the repository name and
 * opens a source-control document.
 */
using System;
using System.Linq;
using Devart.Shell;
using Devart.SytaTor.VersionControl;
namespace Devart.SytaTor.SourceControl
{
    using System.ComponentModel;
    using System.Drawing;
    using System.Globalization;
    using System.IO;
    using Devart.SytaTor.SourceControl.ViewModels;
    using Devart.SytaTor.VersionControl.UI;
    using Devart.SytaTor.Wizards;
    using Devart.Shell.Common;
    using Devart.Shell.Wizards;
    using Microsoft.Win32;

    internal class LinkWizard : SytaTorWizard
    {
        /// <summary>
        /// Null until DoExecuteInternal creates it, and reset to null by ExecuteAgain. Abort calls
        /// Cancel on it only after execution has started.
        /// </summary>
        private LinkAsyncOperation operation;
        /// <summary>
        /// Set only by AsyncOperation_Failed, and only for failures that are not cancellations.
        /// AsyncOperation_OnDone and OutputStartMessage check it first, so an error outranks an
        /// abort.
        /// </summary>
        private Exception linkException;

        private LinkWizardViewModel viewModel;
        /// <summary>
        /// An existing link found by IsPageValid for the same login and database. DoExecuteInternal
        /// removes it and clears the field before linking starts.
        /// </summary>
        private IDatabaseToVersionControlLink linkToUpdate;

        public LinkWizard(IDataConnectionSupport connectionSupport)
            : base()
        {
            this.Name = "LinkWizard";
            this.actionText = SourceControlSR.LinkWizardActionText;
            this.Caption = SourceControlSR.LinkWizardCaption;
            // The base description names the link-again button. OutputStartMessage later puts any
            // error message in front of it, and ExecuteAgain rebuilds the same text so repeated
            // runs don't pile up messages.
            this.wizardResult.Description = string.Format(CultureInfo.CurrentCulture, SourceControlSR.ErrorResultDescription, SourceControlSR.LinkAgainButtonText);
            this.MinimalSizeCorrection = new Point(100, -100);
            this.HeaderImageId = 2701;

            var linkItem = new DatabaseToVersionControlLink();
            // With no connection the link item keeps no connection data, and the view model's
            // Connection stays unset.
            if (connectionSupport != null)
            {
                linkItem.UpdateConnection(connectionSupport.ConnectionString, connectionSupport.DataConnection.Name, connectionSupport.Provider);
            }

            #region Last linked repository

            var lastLinkedRIName = this.GetLastLinkedRepository();
            // A missing or empty saved name leaves the repository unset. A saved name is matched
            // case-insensitively against the repositories of the version-control service, and if
            // none matches the link also keeps no repository.
            if (!string.IsNullOrEmpty(lastLinkedRIName))
            {
                var lastLinkedRI = ServiceManager.Container.Resolve<IVersionControlService>().Repositories.FirstOrDefault(ri => string.Equals(ri.Name, lastLinkedRIName, StringComparison.InvariantCultureIgnoreCase));
                if (lastLinkedRI != null)
                {
                    linkItem.RepositoryInfo = lastLinkedRI;
                }
            }
            #endregion

            this.viewModel = new LinkWizardViewModel(linkItem);
            if (connectionSupport != null)
            {
                this.viewModel.Connection = connectionSupport.DataConnection;
            }
            this.viewModel.Workflow = null;
            this.ConnectionSupport = connectionSupport;
        }

        public LinkWizardViewModel ViewModel
        {
            get { return this.viewModel; }
        }

        public override bool Sizable
        {
            get { return true; }
        }

        public override bool IsNavigationSupported
        {
            get { return true; }
        }

        /// <summary>
        /// Abort current operation.
        /// </summary>
        public override void Abort()
        {
            // Before execution starts the wizard closes without asking. Once execution has
            // started, the user must confirm, and answering no returns without aborting anything.
            // On yes the operation is asked to cancel, and its Done handler then reports the run
            // as aborted by the user.
            if (this.ExecutionStarted)
            {
                var question = ServiceManager.Messages.AskQuestion(this.Window, SourceControlSR.QuestionToAbortLinking);
                if (!question)
                {
                    return;
                }

                this.operation.Cancel();
            }

            base.Abort();
        }

        public override bool IsPropertySupported(string propertyName)
        {
            if (
                propertyName == "ProgressType" ||
                propertyName == "RepeatTextVisible"
                )
            {
                return true;
            }
            return base.IsPropertySupported(propertyName);
        }

        public override object GetProperty(string propertyName)
        {
            // "RepeatText" is answered here even though IsPropertySupported does not list it.
            // Every other name falls through to the base class.
            switch (propertyName)
            {
                case "ProgressType":
                    return ProgressType.Simple;
                case "RepeatTextVisible":
                    return true;
                case "RepeatText":
                    return SourceControlSR.LinkAgainButtonText;
                default:
                    return base.GetProperty(propertyName);
            }
        }

        protected override bool IsAsynchronous => true;

        #region Execution

        /// <summary>
        /// Resets the execution state so that linking can be run again.
        /// </summary>
        public override void ExecuteAgain()
        {
            base.ExecuteAgain();

            // Clearing the old operation and exception keeps the next run's Done handler and
            // output from seeing the previous run's failure or cancel state.
            this.operation = null;
            this.linkException = null;

            this.wizardResult.State = WizardResultState.Undefined;
            this.wizardResult.Summary = string.Empty;
            this.wizardResult.Description = string.Format(CultureInfo.CurrentCulture, SourceControlSR.ErrorResultDescription, SourceControlSR.LinkAgainButtonText);
        }

        protected override bool IsPageValid(string pageId)
        {
            // Cleared on every validation, so a match found on an earlier visit to the link page
            // is never removed after the user changes the database.
            this.linkToUpdate = null;
            if (pageId == "LinkPageId")
            {
                // The repository view model must be set before UpdateModel can build a link.
                if (this.viewModel.RepositoryViewModel == null)
                {
                    throw new MessageException(SourceControlSR.ErrorNoRepositorySelected);
                }

                var link = this.ViewModel.UpdateModel();
                var service = ServiceManager.Container.Resolve<ISourceControlService>();

                var dataConnectionService = ServiceManager.GetService<IDataConnectionService>();
                // A separate connection is created from the link's provider, connection string and
                // name, then opened. The server check below needs a live connection.
                var connectionSupport = dataConnectionService.CreateConnection(link.Provider, link.ConnectionString, link.ConnectionName, true, false).ConnectionSupport;
                connectionSupport.Open();

                if (!((IPropertyProvider)connectionSupport.ServerInformation).IsPropertySupported("SupportsSourceControlLink"))
                {
                    throw new MessageException(SourceControlSR.ServerVersionNotSupported);
                }


                // An existing link matches when the connection says its login is equivalent to the
                // stored connection string and the database names are equal with a case-sensitive
                // comparison.
                this.linkToUpdate = service.Links.FirstOrDefault(l => connectionSupport.LoginEquivalentTo(l.ConnectionString) && string.Equals(l.Database, link.Database, StringComparison.Ordinal));

                if (this.linkToUpdate != null)
                {
                    // A matching link with no connection counts as unused. The user may confirm
                    // replacing it, which keeps it in linkToUpdate for removal, or decline, which
                    // throws OperationCanceledException and stays on the page. A link that still
                    // has a connection always blocks the wizard.
                    if (((DatabaseToVersionControlLink)this.linkToUpdate).GetConnection() == null)
                    {
                        var question = ServiceManager.Messages.AskQuestion(this.Window, SourceControlSR.UnusedLinkFound);
                        if (!question)
                        {
                            throw new OperationCanceledException();
                        }
                    }
                    else
                    {
                        throw new MessageException(SourceControlSR.DatabaseAlreadyLinked);
                    }
                }
            }

            return base.IsPageValid(pageId);
        }

        protected override void RegisterPages()
        {
            this.RegisterPage(typeof(LinkPage), "LinkPageId", SourceControlSR.LinkWizard_LinkPage_Caption, SourceControlSR.LinkWizard_LinkPage_Description, VersionControlHelp.VersionControlHelpKeywords.LinkWizardLinkPageName);
            this.RegisterPage(typeof(ProgressPage), "PageProgress", SourceControlSR.LinkWizard_ProgressPage_Caption, Devart.SytaTor.SR.ProgressPage_Description, VersionControlHelp.VersionControlHelpKeywords.LinkWizardProgressPageName);
            this.RegisterPage(typeof(FinishPage), "PageFinish", SourceControlSR.LinkWizard_FinishPage_Caption, SourceControlSR.LinkWizard_FinishPage_Description, VersionControlHelp.VersionControlHelpKeywords.LinkWizardFinishPageName);
        }

        protected override bool CanShowPage(bool forward, string currentPageId, string candidateId)
        {
            // In immediate execution only the progress page may be shown. Otherwise every page may
            // be shown.
            return !this.ImmediateExecution || candidateId == "PageProgress";
        }

        #endregion

        #region IPage implementation

        protected override UISequenceSteps GetUISequenceStep(string pageId)
        {
            switch (pageId)
            {
                case "LinkPageId":
                    return UISequenceSteps.LinkPage;
                case "PageProgress":
                    // Once the operation has completed, the progress page reports both the
                    // progress step and the finish step.
                    if (operation != null && operation.HasCompleted)
                    {
                        return UISequenceSteps.FinishPage | UISequenceSteps.ProgressPage;
                    }

                    return UISequenceSteps.ProgressPage;
                case "PageFinish":
                    return UISequenceSteps.FinishPage;
                default:
                    return base.GetUISequenceStep(pageId);
            }
        }

        #endregion

        protected override void DoExecuteInternal()
        {
            // The old link is removed before linking begins, so it is already gone if the new
            // operation then fails.
            if (this.linkToUpdate != null)
            {
                var service = ServiceManager.Container.Resolve<ISourceControlService>();
                service.RemoveLink(this.linkToUpdate);
                this.linkToUpdate = null;
            }


            var repositoryInfo = viewModel.UpdateModel().RepositoryInfo;
            this.operation = new LinkAsyncOperation(ServiceManager.Container, repositoryInfo);
            // Handlers are attached before Start so that the Done and Failed events of this run
            // reach the wizard.
            this.RegisterEventHandlers(true);
            this.OutputStartMessage(true);
            this.operation.Start(false);
        }

        protected override void AfterWork(bool success)
        {
            base.AfterWork(success);

            // Work is done only on success. UpdateModel rebuilds the link from the view model, the
            // link is added to the service, and its repository name is saved for the next wizard.
            if (success)
            {
                var link = this.ViewModel.UpdateModel();
                ServiceManager.Container.Resolve<ISourceControlService>().AddLink(link);
                this.UpdateRegistry(link.RepositoryInfo.Name);

                // The database node is refreshed only in the full IDE. ExpandPath may return null,
                // and in that case the refresh is skipped.
                if (ServiceManager.Shell.IdeType == Devart.Shell.IdeType.Full)
                {
                    var dbObject = ConnectionSupport.CreateObjectByType(link.Database, true, false, true, null, "Database");
                    var parentNode = ConnectionSupport.Hierarchy.ExpandPath(dbObject.GetPath(), false, false, true);

                    if (parentNode != null)
                    {
                        ConnectionSupport.Hierarchy.UpdateNodeStatus(parentNode);
                    }
                }

                ServiceManager.Commands.InvokeCommand("NewSourceControlDocument", "SourceControl", link);
            }
        }

        protected override bool IsWizardValid()
        {
            if (base.IsWizardValid() == false)
            {
                return false;
            }

            // The local folder is created if it does not exist. Any error, including a null or
            // invalid path, is rethrown as a MessageException carrying the original message, and
            // only then is the repository info validated.
            var item = this.ViewModel.UpdateModel().RepositoryInfo;
            var localFolder = this.ViewModel.LocalFolder;

            try
            {
                if (!Directory.Exists(localFolder))
                {
                    Directory.CreateDirectory(localFolder);
                }
            }
            catch (Exception exception)
            {
                throw new MessageException(exception.Message, exception);
            }

            UIUtils.ValidateRepositoryInfo(item, this.Window);

            return true;
        }


        /// <summary>
        /// With true, it writes the "initializing" line and activates the output window only in a
        /// modal wizard. With false, it writes one final line, chosen in this order: error, then
        /// cancel, then done. For example, a failure with message "X" sets the description to "X",
        /// a new line, then the earlier description.
        /// </summary>
        private void OutputStartMessage(bool output)
        {
            if (output)
            {
                if (this.IsModal)
                {
                    ServiceManager.Output.Window.Activate();
                }

                ServiceManager.Output.SetScroll("General", true);
                ServiceManager.Output.OutputString(
                    "General",
                    string.Format(CultureInfo.CurrentCulture, SourceControlSR.InitializingRepository, this.ViewModel.RepositoryViewModel.Name),
                    false);
            }
            else
            {
                if (this.linkException != null)
                {
                    ServiceManager.Output.OutputString("General", this.linkException.Message, false);
                    this.wizardResult.Summary = SourceControlSR.LinkWizard_FailMsg;
                    this.wizardResult.Description = this.linkException.Message + Environment.NewLine + this.wizardResult.Description;
                }
                else if (this.operation.CancelRequested)
                {
                    ServiceManager.Output.OutputString("General", SR.UserAbort, false);
                    this.wizardResult.Summary = SR.UserAbort;
                }
                else
                {
                    ServiceManager.Output.OutputString("General", string.Format(CultureInfo.CurrentCulture, SourceControlSR.RepositoryInitializationDone, this.ViewModel.RepositoryViewModel.Name), false);
                }
            }
        }

        private void RegisterEventHandlers(bool add)
        {
            if (add)
            {
                this.operation.Failed += this.AsyncOperation_Failed;
                this.operation.Done += this.AsyncOperation_OnDone;
            }
            else
            {
                this.operation.Failed -= this.AsyncOperation_Failed;
                this.operation.Done -= this.AsyncOperation_OnDone;
            }
        }

        private void AsyncOperation_OnDone(object sender, AsyncOperationEventArgs e)
        {
            // Handlers are removed first, so a later ExecuteAgain that attaches them to a new
            // operation never leaves stale subscriptions on this one.
            this.RegisterEventHandlers(false);

            var success = false;

            // State flags are ORed in. An error flag wins over an abort, and success is true only
            // when neither applies. The outcome is then reported through OnExecutionDone.
            if (this.linkException != null)
            {
                this.wizardResult.State |= WizardResultState.ExceptionOccurred;
            }
            else if (this.Aborted || ((IAsyncOperation)sender).CancelRequested)
            {
                this.wizardResult.State |= WizardResultState.AbortedByUser;
            }
            else
            {
                success = true;
            }

            this.OutputStartMessage(false);
            this.OnExecutionDone(new WizardExecutionDoneEventArgs(this.linkException, success));

            // VersionControlException and LinkException are reported only through the wizard
            // result. Any other exception also goes to the shell's thread-safe exception handler.
            if (this.linkException != null && !(this.linkException is VersionControlException) && !(this.linkException is LinkException))
            {
                ServiceManager.HandleExceptionThreadSafe(this, this.linkException);
            }
        }

        private void AsyncOperation_Failed(object sender, AsyncExceptionEventArgs e)
        {
            // A cancellation exception, or any failure after a cancel was requested, is not
            // recorded, so the run ends as an abort rather than an error.
            if (e.Exception != null && !(e.Exception is OperationCanceledException) && !this.operation.CancelRequested)
            {
                this.linkException = e.Exception;
            }

            var rootFolder = this.ViewModel.SourceFolderPath;

            try
            {
                // The source folder is deleted only when the repository info has no local folder
                // set and the folder exists. Errors from this cleanup are traced and never
                // rethrown.
                if (string.IsNullOrEmpty(this.ViewModel.RepositoryViewModel.RepositoryInfo.LocalFolder) && Directory.Exists(rootFolder))
                {
                    Directory.Delete(rootFolder, true);
                }
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }
        }

        private void UpdateRegistry(string lastLinkedRepository)
        {
            RegistryKey rk = null;
            try
            {
                // The key is the shell's per-user registry root plus "Dialogs\" plus the wizard
                // Name, which the constructor sets to "LinkWizard". GetLastLinkedRepository reads
                // from the same key.
                rk = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Dialogs\" + this.Name);

                if (rk == null)
                {
                    return;
                }

                rk.SetValue("LastLinkedRepository", lastLinkedRepository);
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
            }
            finally
            {
                rk?.Close();
            }
        }

        /// <summary>
        /// CreateSubKey is used even for reading, so the key is created if it is missing. Errors
        /// are traced and return an empty string.
        /// </summary>
        private string GetLastLinkedRepository()
        {
            RegistryKey rk = null;
            try
            {
                rk = Registry.CurrentUser.CreateSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.CurrentUser) + @"Dialogs\" + this.Name);

                if (rk == null)
                {
                    return string.Empty;
                }

                // A missing or non-string value yields null, which the constructor treats the same
                // as an empty name.
                return rk.GetValue("LastLinkedRepository") as string;
            }
            catch (Exception exception)
            {
                Tracer.WriteException(exception);
                return string.Empty;
            }
            finally
            {
                rk?.Close();
            }
        }
    }
}

/*
 * Hosts a presenter's view inside the transfer wizard and hands the presenter the wizard's
 * transfer info. The page keeps the Next button in step with the presenter: each state load
 * disables it, and Refresh re-enables it only when the presenter allows going on. SaveState writes
 * the view's edits back through the presenter.
 */
using System;
using System.Windows.Forms;

using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.SqlServer.DatabaseTransfer
{
    internal class TargetDatabasesPage : WizardPage
    {
        private TargetDatabasesPresenter presenter;
        private TransferWizard transferWizard;

        public TargetDatabasesPage(Devart.Shell.IWizard wizard)
            : base(wizard)
        {
            // The cast throws if the page is given any wizard other than a TransferWizard.
            transferWizard = (TransferWizard)wizard;
            presenter = new TargetDatabasesPresenter(this);
            presenter.TransferInfo = transferWizard.TransferInfo;
        }

        public TargetDatabasesPresenter Presenter
        {
            get
            {
                return presenter;
            }
        }

        protected override bool CanContinue
        {
            get
            {
                return presenter.CanGoToNextPage();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if(presenter != null)
            {
                presenter.Dispose();
                // Nulling the field makes a repeated Dispose skip the presenter.
                presenter = null;    
            }
            
            base.Dispose(disposing);
        }

        protected override void OnLoad(EventArgs e)
        {
            Control view = presenter.View;
            view.Dock = DockStyle.Fill;
            Controls.Add(view);
            // The view is added before its model loads, and both happen before base.OnLoad runs.
            presenter.LoadViewModel();
            base.OnLoad(e);
        }

        protected override void LoadStateInternal(bool reload)
        {
            Wizard.SetButtonsState(WizardButtons.Next, false);
            // Transfer info is read again on every state load, so the presenter gets the wizard's
            // current object, not only the one it had at construction.
            presenter.TransferInfo = transferWizard.TransferInfo;
            presenter.LoadViewModel();
        }

        public override void SaveState()
        {
            presenter.UpdateViewModel();
        }

        public override void Refresh()
        {
            Wizard.SetButtonsState(WizardButtons.Next, CanContinue);
            Presenter.View.Refresh();
            base.Refresh();
        }
    }
}

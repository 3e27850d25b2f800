/*
 * Drives a source control document panel. The constructor picks a provider by the link's workflow
 * type: ComparisonModule for DatabaseDedicated and ObjectProvider otherwise. It then wires a
 * TaskProgressPresenter and the document into that provider, fills the top panel and registers the
 * activity view. The loading flag and the progress presenter's finish flag, set through
 * NotifyTasksChanged and FinishLoading, decide when the view's OK button appears. Disconnect
 * clears the provider's attachments before disposing it.
 */
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using App.Providers;
using DatabaseComparison.Modules;
using Devart.SytaTor;
using Devart.SytaTor.SourceControl;
using Devart.SytaTor.SourceControl.Views;
using Devart.Shell;
using doV2M8PscqZHVFLrFL;
using e98sosh3vAXDRFxnuAd;
using GrT6VqahCxOUK5iUvm;
using hYTn4ahB8SyZa9TAE0q;
using TaskProgress;
using vD2u6yh5GnpXnA8wecc;
using zG920XhJaa0J9AZ7Iy8;

namespace SourceControlPanel
{
    class SourceControlPanelPresenter
    {
        private SourceControlDocument document = null;
        TaskProgressPresenter progressPresenter = null;
        private BaseProvider sourceControl = null;
        /// <summary>
        /// True from construction and after NotifyTasksChanged, until FinishLoading runs; read
        /// through IsLoading.
        /// </summary>
        private bool loading = false;
        private aRbDy6hp1QyC8HHcNED.kU4LWwhmjqeRP6lN075 view = null;

        internal SourceControlPanelPresenter(SourceControlDocument parent, 
            aRbDy6hp1QyC8HHcNED.kU4LWwhmjqeRP6lN075 view)
        {
            // The document must be assigned first, because GetServiceContainer and GetWorkspace
            // read it in the next steps.
            this.document = parent;
            SetView(view);
            if (this.GetWorkspace().SleIk1qtem().WorkflowType == 
                DatabaseDevelopmentModelType.DatabaseDedicated)
            {
                this.SourceControl = 
                    new ComparisonModule(GetServiceContainer(), GetWorkspace());
            }
            else
            {
                this.SourceControl = 
                    new ObjectProvider(GetServiceContainer(), GetWorkspace());
            }
            // The progress presenter is built on the view's progress control and the provider,
            // then passed to the provider's P0T3lhXx4K; Disconnect makes the same call with null.
            progressPresenter = new TaskProgressPresenter(
                view.jQZbwox8R5(), SourceControl);
            this.SourceControl.P0T3lhXx4K(progressPresenter);
            this.SourceControl.JPQdGKj8KT(parent);
            InitializeTopPanel(view.f36b7iQdpV(), GetWorkspace().SleIk1qtem());
            view.u3IbfDvYth(SourceControlSR.ActivityViewCaption,
                4310,
                typeof(CompareView));
            // Loading starts true, and a separate task then shows the OK button after a delay
            // whatever the loading flag says.
            SetLoading(true);
            System.Threading.Tasks.Task.Factory.StartNew(ShowOkButtonDelayed);
        }

        /// <summary>
        /// Both accessors ask the owning document each time instead of caching the result.
        /// </summary>
        public Devart.Shell.IIocContainer GetServiceContainer()
        {
            return this.document.AkOrr6efYM();
        }

        public TaskContext GetWorkspace()
        {
            return this.document.KECrX31wSN();
        }


        public BaseProvider SourceControl
        {
            get { return sourceControl; }
            private set { sourceControl = value; }
        }

        public bool IsLoading()
        {
            return loading;
        }

        void SetLoading(bool value)
        {
            loading = value;
        }

        aRbDy6hp1QyC8HHcNED.kU4LWwhmjqeRP6lN075 GetView()
        {
            return view;
        }

        void SetView(aRbDy6hp1QyC8HHcNED.kU4LWwhmjqeRP6lN075 value)
        {
            view = value;
        }

        /// <summary>
        /// The provider's two attachments are set to null before Dispose, undoing the constructor's
        /// wiring; with no provider nothing happens.
        /// </summary>
        internal void Disconnect()
        {
            if (SourceControl != null)
            {
                SourceControl.P0T3lhXx4K(null);
                SourceControl.JPQdGKj8KT(null);
                SourceControl.Dispose();
            }
        }

        /// <summary>
        /// If the shell's product info implements ILaysenseInfo, ValidateLaysense(10) runs before
        /// the options form is shown.
        /// </summary>
        internal void ShowOptions()
        {
            var laysense = Devart.Shell.ServiceManager.Shell.ProductInfo as Devart.Shell.ILaysenseInfo;
            if (laysense != null)
            {
                laysense.ValidateLaysense(10);
            }

            // The dialog result is not checked, so the workspace options are passed to the
            // resolved service's FUCCxpikjv, with the link id, however the form was closed.
            using (var form = new SourceControlDocumentOptionsForm())
            {
                form.Options = this.GetWorkspace().Options;
                form.ShowDialog();
            }
            
            ((SourceControlService)Devart.Shell.IocContainerExtentions.Resolve<ISourceControlService>(Devart.Shell.ServiceManager.Container)).FUCCxpikjv(
                this.GetWorkspace().SleIk1qtem().Id, this.GetWorkspace().Options);
        }

        /// <summary>
        /// Marks the panel as loading, records in the progress presenter whether finishing is
        /// allowed, and passes the same flag to the view; FinishLoading reads that flag back later.
        /// </summary>
        internal void NotifyTasksChanged(bool result)
        {
            SetLoading(true);
            progressPresenter.SetFinishAllowed(result);
            GetView().O11bcwbtSo(result);
        }

        /// <summary>
        /// Clears loading and shows OK only when finishing is allowed and every row is Success;
        /// with no rows AllTasksCompleted is true, so only the finish flag counts.
        /// </summary>
        internal void FinishLoading()
        {
            SetLoading(false);
            GetView().cAQbUsG5Ny();
            if (progressPresenter.IsFinishAllowed() && progressPresenter.AllTasksCompleted())
            {
                ShowOkButton();
            }
        }

        internal void ShowOkButton()
        {
            GetView().OO5bpBjuBC();
        }

        /// <summary>
        /// Fills the source side from the connection and database, fills the target side from the
        /// repository, then builds one tooltip for each side.
        /// </summary>
        void InitializeTopPanel(DocumentTopPanel topPanel, IDatabaseToVersionControlLink link)
        {
            // The link is cast to IDataConnectionLink; serverName is the connection's ToString and
            // is reused in the source tooltip.
            var dataConnection = ((IDataConnectionLink)link).uxyVkyV46K();
            string serverName = dataConnection.ToString();

            topPanel.SourceLine1 = serverName;
            topPanel.SourceLine2 = link.Database;
            // The category image is set only for a non-empty category id; otherwise the panel
            // keeps the image it already had.
            if (dataConnection.DataConnection.CategoryId != Guid.Empty)
            {
                topPanel.CategoryImage =
                    Devart.SytaTor.UI.UiUtils.GetCategoryImage(dataConnection.DataConnection.CategoryId);
            }
            topPanel.TargetLine1 =
                Devart.SytaTor.VersionControl.VersionControlUtils.GetVersionControlTypeDisplayName(link.RepositoryInfo.VersionControl);

            // The folder is shown as a server path when translation gives a non-empty string; a
            // null or empty result falls back to the local path.
            var scPath =
                Devart.SytaTor.VersionControl.VersionControlFactory.CreatePath(link.RepositoryInfo, link.SourceFolderPath);
            var scFolderPath = scPath.TranslatePath(null, Devart.SytaTor.VersionControl.RepositoryPathType.Server);
            topPanel.TargetLine2 = (string.IsNullOrEmpty(scFolderPath)) ?
                scPath.TranslatePath(null, Devart.SytaTor.VersionControl.RepositoryPathType.Local) : scFolderPath;

            topPanel.SourceImage = (link.WorkflowType == DatabaseDevelopmentModelType.DatabaseDedicated) ?
                Devart.SytaTor.SourceControl.Properties.Resources.DatabaseDedicated : 
                Devart.SytaTor.SourceControl.Properties.Resources.DatabaseShared;
            topPanel.TargetImage = Devart.SytaTor.SourceControl.Properties.Resources.VersionControl;

            // Each tooltip line ends with AppendLine, except the optional category line, which
            // always comes last.
            StringBuilder sb = new StringBuilder();
            sb.Append(SourceControlSR.TopPanelToolTipDevelopmentModel)
                .Append((link.WorkflowType == DatabaseDevelopmentModelType.DatabaseDedicated) ?
                    SourceControlSR.Dedicated : SourceControlSR.Shared).
                AppendLine();
            sb.Append(CompareSR.TooltipProviderServer).Append(serverName).AppendLine();
            sb.Append(CompareSR.TooltipProviderVersion).Append(dataConnection.ServerVersion).
                AppendLine();
            sb.Append(CompareSR.TooltipProviderDatabase).Append(link.Database).AppendLine();
            sb.Append(SourceControlSR.TopPanelToolTipConnectionName).Append(link.ConnectionName).
                AppendLine();

            // The category line needs three things: a registered ICategoryProvider, a non-empty
            // category id, and a category found for that id; if any is missing, the line is
            // dropped.
            if (GetServiceContainer().IsRegistered<ICategoryProvider>())
            {
                var categoryId = dataConnection.DataConnection.CategoryId;
                if (categoryId != Guid.Empty)
                {
                    var category = GetServiceContainer().Resolve<ICategoryProvider>().GetCategory(categoryId);
                    if (category != null)
                    {
                        sb.Append(CompareSR.TooltipProviderCategory).Append(category.Name);
                    }
                }
            }


            SuperToolTip toolTip = new SuperToolTip();
            ToolTipTitleItem titleItem = new ToolTipTitleItem();
            ToolTipItem textItem = new ToolTipItem();
 
            // HTML is off, so the text shows as plain lines with the source image beside it.
            toolTip.AllowHtmlText = DefaultBoolean.False;
            toolTip.MaxWidth = 500;
            titleItem.Text = SourceControlSR.TopPanelToolTipTitle;
            textItem.Appearance.Image = topPanel.SourceImage;
            textItem.Appearance.Options.UseImage = true;
            textItem.LeftIndent = 6;
            textItem.Text = sb.ToString();
            toolTip.Items.Add(titleItem);
            toolTip.Items.Add(textItem);
 
            topPanel.SourceSuperTip = toolTip;

            // The builder is emptied and reused for the target tooltip. It repeats the development
            // model line, then lists the type, folder and repository name, reading the type and
            // folder back from the panel lines set above.
            sb.Length = 0;
            sb.Append(SourceControlSR.TopPanelToolTipDevelopmentModel)
                .Append((link.WorkflowType == DatabaseDevelopmentModelType.DatabaseDedicated) ?
                    SourceControlSR.Dedicated : SourceControlSR.Shared).
                AppendLine();
            sb.Append(SourceControlSR.TopPanelToolTipVcType).Append(topPanel.TargetLine1).
                AppendLine();
            sb.Append(SourceControlSR.TopPanelToolTipVcFolder).Append(topPanel.TargetLine2).
                AppendLine();
            sb.Append(SourceControlSR.TopPanelToolTipRepositoryName).Append(link.RepositoryInfo.Name).
                AppendLine();
            // New tooltip objects are needed because the first set is already assigned to
            // SourceSuperTip.
            toolTip = new SuperToolTip();
            titleItem = new ToolTipTitleItem();
            textItem = new ToolTipItem();

            toolTip.AllowHtmlText = DefaultBoolean.False;
            toolTip.MaxWidth = 500;
            titleItem.Text = SourceControlSR.TopPanelToolTipTitle;
            textItem.Appearance.Image = topPanel.TargetImage;
            textItem.Appearance.Options.UseImage = true;
            textItem.LeftIndent = 6;
            textItem.Text = sb.ToString();
            toolTip.Items.Add(titleItem);
            toolTip.Items.Add(textItem);
          
            topPanel.TargetSuperTip = toolTip;
        }

        /// <summary>
        /// Runs as the task started by the constructor. After 500 ms it queues ShowOkButton through
        /// SyncInvoke.BeginInvoke, which returns without waiting.
        /// </summary>
        private void ShowOkButtonDelayed()
        {
            System.Threading.Thread.Sleep(500);
            Devart.Shell.ServiceManager.SyncInvoke.BeginInvoke(
                new Action(() => { this.ShowOkButton(); }), null);
        }
    }
}

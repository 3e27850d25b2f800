/*
 * Drives a source control document view. The constructor picks a dedicated or shared source
 * control from the link's workflow type, makes a progress presenter its listener, fills the top
 * panel with captions, images and tooltips, and posts a first refresh through
 * ServiceManager.SyncInvoke about half a second later. BeginWaiting and EndWaiting bracket a long
 * operation and toggle IsBusy, and EndWaiting refreshes again only when an OK step was requested
 * and all tasks finished. DisposeSourceControl drops the connection subscription and the listener
 * and error links before disposing the source control.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils;
using Devart.SytaTor.Compare;
using Devart.SytaTor.SourceControl.Views;
using Devart.SytaTor.VersionControl;
using Devart.Shell;

namespace Devart.SytaTor.SourceControl.Presenters
{
	internal class DocumentViewPresenter
	{
		private SourceControlDocument document;
		private ProgressControlPresenter progressControlPresenter;
		private SourceControl sourceControl;
		/// <summary>
		/// Set true in the constructor and by BeginWaiting, and cleared only by EndWaiting.
		/// </summary>
		private bool isBusy;
		private DocumentView view;
		/// <summary>
		/// Kept so DisposeSourceControl can unsubscribe from StateChange and
		/// OnConnectionStateChange can read IsOpen.
		/// </summary>
		private IDataConnectionSupport connection;


		/// <summary>
		/// Order matters here: the view must be set before UpdateTopPanel, whose UpdateStyle call
		/// reads View.TopPanel, and the source control must exist before the progress presenter
		/// that takes it.
		/// </summary>
		internal DocumentViewPresenter(SourceControlDocument document, DocumentView view)
		{
			this.document = document;
			this.View = view;
			// Only the Dedicated workflow gets DedicatedSourceControl; every other workflow type
			// gets SharedSourceControl.
			if (this.Model.Link.WorkflowType == DatabaseDevelopmentModelType.Dedicated)
			{
				this.SourceControl = new DedicatedSourceControl(Container, Model);
			}
			else
			{
				this.SourceControl = new SharedSourceControl(Container, Model);
			}
			// The progress presenter is both given the source control and made its listener, so
			// task reports reach the progress control.
			this.progressControlPresenter = new ProgressControlPresenter(view.ProgressControl, this.SourceControl);
			this.SourceControl.ProgressListener = this.progressControlPresenter;
			// The document receives the source control's errors until DisposeSourceControl clears
			// this link.
			this.SourceControl.ErrorProvider = document;
			var connection = Model.Link.GetConnection();
			// The top panel is filled once here and again on each StateChange while the connection
			// is open.
			UpdateTopPanel(view.TopPanel, Model.Link, connection);
			this.connection = connection;
			connection.StateChange += OnConnectionStateChange;
			view.RegisterView(SourceControlSR.ActivityViewCaption, 2707, typeof(Views.ActivityView));
			// IsBusy is raised before the delayed refresh is queued and stays raised until
			// EndWaiting.
			this.IsBusy = true;
			// The wait runs on a pool thread, so the constructor returns at once; after 500 ms,
			// Refresh is posted through SyncInvoke instead of being called from that thread.
			Task.Factory.StartNew(() =>
			{
				System.Threading.Thread.Sleep(500);
				Shell.ServiceManager.SyncInvoke.BeginInvoke(new Action(Refresh), null);
			});
		}

		public Shell.IIocContainer Container { get { return document.Container; } }

		public SourceControlModel Model { get { return document.Model; } }

		public SourceControl SourceControl { get { return this.sourceControl; } private set { this.sourceControl = value; } }

		public bool IsBusy { get { return this.isBusy; } private set { this.isBusy = value; } }

		private DocumentView View
		{
			get { return this.view; }
			set { this.view = value; }
		}

		public void UpdateStyle()
		{
			// The source image follows the workflow type, and the target image is the same for
			// every link.
			View.TopPanel.SourceImage = Shell.ServiceManager.Images.GetImage(Model.Link.WorkflowType == DatabaseDevelopmentModelType.Dedicated ? 2715 : 2714, 32, 32);
			View.TopPanel.TargetImage = Shell.ServiceManager.Images.GetImage(1821, 32, 32);
		}

		internal void DisposeSourceControl()
		{
			// The null checks let this run even when the connection or source control was never
			// set.
			if (this.connection != null)
				this.connection.StateChange -= OnConnectionStateChange;
			if (this.SourceControl != null)
			{
				this.SourceControl.ProgressListener = null;
				this.SourceControl.ErrorProvider = null;
				this.SourceControl.Dispose();
			}
		}

		internal void ShowSettingsForm()
		{
			// The license is validated, with argument true, only when the product info implements
			// ILicenseInfo.
			if (Shell.ServiceManager.Shell.ProductInfo is Shell.ILicenseInfo)
				(Shell.ServiceManager.Shell.ProductInfo as Shell.ILicenseInfo).ValidateLicense(true);
			// The form is given Model.Options; after it closes, Model.Options is saved under the
			// link id whatever the dialog result, since the ShowDialog return value is not read.
			using (var form = new SourceControlDocumentOptionsForm())
			{
				form.Options = Model.Options;
				form.ShowDialog();
			}
			(Shell.ServiceManager.Container.Resolve<ISourceControlService>() as SourceControlService).SaveSourceControlOptions(Model.Link.Id, Model.Options);
		}

		internal void BeginWaiting(bool showOkRequired)
		{
			this.IsBusy = true;
			// The flag is stored on the progress presenter so that EndWaiting can decide later
			// whether to refresh.
			this.progressControlPresenter.ShowOk = showOkRequired;
			this.View.BeginWaiting(showOkRequired);
		}

		internal void EndWaiting()
		{
			this.IsBusy = false;
			this.View.EndWaiting();
			// For example, BeginWaiting(true) followed by a run in which every task completes
			// gives a refresh; after BeginWaiting(false) there is never one.
			if (this.progressControlPresenter.ShowOk && this.progressControlPresenter.AllTasksComplited)
			{
				this.Refresh();
			}
		}

		internal void Refresh()
		{
			this.View.DoRefresh();
		}

		private void OnConnectionStateChange(object sender, EventArgs e)
		{
			// A closed connection, or a top panel already disposed, leaves the panel as it was.
			if (this.connection.IsOpen && !this.View.TopPanel.IsDisposed)
				UpdateTopPanel(this.View.TopPanel, Model.Link, this.connection);
		}

		private void UpdateTopPanel(DocumentTopPanel top, IDatabaseToVersionControlLink link, IDataConnectionSupport connection)
		{
			// The connection's ToString serves as the server caption and is reused in the source
			// tooltip.
			var connectionDisplayName = connection.ToString();
			top.SourceLine1 = connectionDisplayName;
			top.SourceLine2 = link.Database;
			// The category image is set only for a non-empty category id; otherwise the panel
			// keeps whatever image it had.
			if (connection.DataConnection != null && connection.DataConnection.CategoryId != Guid.Empty)
			{
				top.CategoryImage = Devart.SytaTor.UI.UiUtils.GetCategoryImage(connection.DataConnection.CategoryId);
			}

			top.TargetLine1 = VersionControlUtils.GetVersionControlTypeDisplayName(link.RepositoryInfo.VersionControl);
			var sourceFolder = VersionControlFactory.CreatePath(link.RepositoryInfo, link.SourceFolderPath);
			// The DataSource form of the path is preferred, and a null or empty result falls back
			// to the server-relative form.
			var url = sourceFolder.TranslatePath(null, RepositoryPathType.DataSource);
			top.TargetLine2 = !String.IsNullOrEmpty(url) ? url : sourceFolder.TranslatePath(null, RepositoryPathType.ServerRelative);
			// UpdateStyle must run before the tooltips are built, because each tooltip copies
			// SourceImage or TargetImage from the panel.
			UpdateStyle();
			StringBuilder sb = new StringBuilder();
			sb.Append(SourceControlSR.TopPanelToolTipDevelopmentModel).Append(link.WorkflowType == DatabaseDevelopmentModelType.Dedicated ? SourceControlSR.Dedicated : SourceControlSR.Shared).AppendLine();
			sb.Append(CompareSR.TooltipProviderServer).Append(connectionDisplayName).AppendLine();
			sb.Append(CompareSR.TooltipProviderVersion).Append(connection.ServerVersion).AppendLine();
			sb.Append(CompareSR.TooltipProviderDatabase).Append(link.Database).AppendLine();
			sb.Append(SourceControlSR.TopPanelToolTipConnectionName).Append(link.ConnectionName).AppendLine();
			// The category line is added only when a provider is registered, the id is non-empty
			// and a category is found; as the last line, it gets no trailing line break.
			if (Container.IsRegistered<ICategoryProvider>() && connection.DataConnection != null)
			{
				Guid categoryId = connection.DataConnection.CategoryId;
				if (categoryId != Guid.Empty)
				{
					Shell.ICategory category = Container.Resolve<ICategoryProvider>().GetCategory(categoryId);
					if (category != null)
					{
						sb.Append(CompareSR.TooltipProviderCategory).Append(category.Name);
					}
				}
			}

			// HTML is turned off so that names from the connection and link are shown as literal
			// text.
			SuperToolTip tooltip = new SuperToolTip()
			{
				AllowHtmlText = DefaultBoolean.False,
				MaxWidth = 500
			};
			ToolTipTitleItem titleItem = new ToolTipTitleItem() { Text = SourceControlSR.TopPanelToolTipTitle };
			ToolTipItem toolTipItem = new ToolTipItem();
			toolTipItem.Appearance.Image = top.SourceImage;
			toolTipItem.Appearance.Options.UseImage = true;
			toolTipItem.LeftIndent = 6;
			toolTipItem.Text = sb.ToString();
			tooltip.Items.Add(titleItem);
			tooltip.Items.Add(toolTipItem);
			top.SourceSuperTip = tooltip;

			// target...

			sb.Length = 0;

			// The builder, just emptied, is reused for the target tooltip, which repeats the type
			// and folder already placed in TargetLine1 and TargetLine2.
			sb.Append(SourceControlSR.TopPanelToolTipDevelopmentModel).Append(link.WorkflowType == DatabaseDevelopmentModelType.Dedicated ? SourceControlSR.Dedicated : SourceControlSR.Shared).AppendLine();
			sb.Append(SourceControlSR.TopPanelToolTipVcType).Append(top.TargetLine1).AppendLine();
			sb.Append(SourceControlSR.TopPanelToolTipVcFolder).Append(top.TargetLine2).AppendLine();
			sb.Append(SourceControlSR.TopPanelToolTipRepositoryName).Append(link.RepositoryInfo.Name).AppendLine();

			tooltip = new SuperToolTip()
			{
				AllowHtmlText = DefaultBoolean.False,
				MaxWidth = 500
			};
			titleItem = new ToolTipTitleItem() { Text = SourceControlSR.TopPanelToolTipTitle };
			toolTipItem = new ToolTipItem();
			toolTipItem.Appearance.Image = top.TargetImage;
			toolTipItem.Appearance.Options.UseImage = true;
			toolTipItem.LeftIndent = 6;
			toolTipItem.Text = sb.ToString();
			tooltip.Items.Add(titleItem);
			tooltip.Items.Add(toolTipItem);
			top.TargetSuperTip = tooltip;
		}
	}
}

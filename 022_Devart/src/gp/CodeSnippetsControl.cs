/*
 * Implements a tool window that shows code snippet hierarchies in a tree, with a toolbar and a
 * collapsible read-only SQL preview editor, and inserts a chosen snippet into a SQL document. The
 * snippet service supplies the hierarchies, and the control works on its own clones of them. Any
 * node add, delete or move on a clone writes all clones back through the service. The service's
 * change event reloads the clones unless this control is the one saving. With two or more
 * hierarchies, a combo box picks the one shown and follows the active document window, and the
 * preview's host helper is built lazily for the selected hierarchy and dropped whenever that
 * selection changes.
 */
using gp;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.UI.Tree;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using Devart.Shell.LanguageService;
using Devart.Shell.UI.XtraBars;
using Devart.Windows.Forms.XtraBars;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace gp
{
	/// <summary>
	/// Acts as its own command target: UpdateCommand and InvokeCommand dispatch on the names
	/// NewFolder, InsertIntoDocument, TogglePreview and Refresh, and the popup provider is handed
	/// this control while events are subscribed.
	/// </summary>
	internal sealed class CodeSnippetsControl : ToolWindowControl, IPropertyBrowserItemsSource, WDw, ICommandTarget
	{
		public CodeSnippetsControl()
		{
			// The service must be fetched before LoadHierarchies runs below, because that method
			// reads its Hierarchies; the Tpo cast exposes the change subscription and save calls
			// used later.
			this.snippetService = (Tpo)ServiceManager.GetService<ICodeSnippetService>();
			this.InitializeComponent();
			this.LocalizeComponent();
			this.HelpKeyword = CommonHelpKeywords.CodeTemplates;
			// Must follow InitializeComponent, because the editor is parented to previewControl,
			// which is created there.
			this.CreatePreviewEditor();
			this.LoadHierarchies();
			this.popupProvider = (gDH)((IPopupService)ServiceManager.CommandBars).GetPopupProvider(typeof(lpO));
			// Stays false when there are no hierarchies, so the preview panel is collapsed below
			// and no options are read.
			bool flag = false;
			if (this.hierarchies.Count > 0)
			{
				lpO hierarchy = this.hierarchies[0];
				// The language combo is added only for two or more hierarchies, and it starts on
				// the hierarchy matching the active document, falling back to the first.
				if (this.hierarchies.Count > 1)
				{
					this.AddLanguageSelector();
					hierarchy = this.GetActiveHierarchy();
					this.edChooseLanguage.EditValue = hierarchy;
				}
				this.hierarchyControl.AddHierarchy(hierarchy);
				// New Folder and Refresh are enabled only when vpz() of the shown hierarchy
				// reports Exists; Delete is enabled only if the tree already has a selection.
				if (hierarchy.vpz().Exists)
				{
					this.btNewFolder.Enabled = (this.btRefresh.Enabled = true);
				}
				if (this.hierarchyControl.SelectedNodes.Count > 0)
				{
					this.btDelete.Enabled = true;
				}
				flag = ServiceManager.Options.GetValue<bool>("ZalbeLiaOptions", "ShowSnippetPreview");
				// The ratio is a percentage of the split container height; with no hierarchies it
				// stays 0.
				this.splitterDistanceRatio = ServiceManager.Options.GetValue<int>("ZalbeLiaOptions", "CodeSnippetsSplitterDistanceRatio");
			}
			this.barManager.Images = ServiceManager.Images.ImageList;
			this.btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
			this.btDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);
			this.btNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(33);
			this.btPreview.ImageIndex = ServiceManager.Images.GetImageIndex(603);
			this.btSnippetManager.ImageIndex = ServiceManager.Images.GetImageIndex(600);
			// TogglePreview inverts the current Collapsed state, so collapsing here relies on the
			// panel starting expanded; passing false keeps the stored ShowSnippetPreview option
			// unchanged.
			this.btPreview.Down = true;
			this.lblPreview.SendToBack();
			if (!flag)
			{
				this.TogglePreview(false);
			}
			// Removed again with FpT in Dispose.
			this.snippetService.epE(new EventHandler(this.OnSnippetsChanged));
			this.SubscribeEvents(true);
		}

		public object SelectedObjects
		{
			get
			{
				return this.selectedObjects;
			}
			private set
			{
				this.selectedObjects = value;
			}
		}

		private void AddLanguageSelector()
		{
			// On a rebuild the existing combo repository item is refilled, so the bar item,
			// repository item and toolbar link are not added a second time.
			RepositoryItemComboBox existing = this.edChooseLanguage.Edit as RepositoryItemComboBox;
			if (existing != null)
			{
				existing.Items.Clear();
				existing.Items.AddRange(this.hierarchies);
				return;
			}
			RepositoryItemComboBox repositoryItemComboBox = new RepositoryItemComboBox
			{
				TextEditStyle = TextEditStyles.DisableTextEditor
			};
			repositoryItemComboBox.Items.AddRange(this.hierarchies);
			// First call only: the edit item is registered with the bar manager, a repository
			// editor and a toolbar link before it can appear.
			this.barManager.Items.Add(this.edChooseLanguage);
			this.barManager.RepositoryItems.Add(repositoryItemComboBox);
			this.toolBar.LinksPersistInfo.Add(new LinkPersistInfo(this.edChooseLanguage));
			this.edChooseLanguage.Edit = repositoryItemComboBox;
		}

		protected override void OnSizeChanged(EventArgs e)
		{
			// Size changes can arrive before InitializeComponent has created the split container.
			if (this.splitContainer == null)
			{
				return;
			}
			// The stored ratio is applied only when it lands strictly between the panel minimums;
			// for example, ratio 40 at height 400 gives 160, which lies inside 30..370 and is
			// applied.
			if (this.PreviewSplitterPosition > this.splitContainer.Panel1.MinSize && this.PreviewSplitterPosition < this.splitContainer.Height - this.splitContainer.Panel2.MinSize)
			{
				this.splitContainer.SplitterPosition = this.PreviewSplitterPosition;
			}
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// The popup provider is always registered, while window tracking and combo changes are
		/// wired only for two or more hierarchies; unsubscribing removes the combo handler
		/// unconditionally.
		/// </summary>
		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				this.popupProvider.tDu(this);
				if (this.hierarchies.Count > 1)
				{
					this.edChooseLanguage.EditValueChanged += this.edChooseLanguage_EditValueChanged;
					ServiceManager.Windows.WindowActiveViewChanged += this.OnWindowActiveViewChanged;
					ServiceManager.Windows.WindowActivated += this.OnWindowActivated;
					return;
				}
			}
			else
			{
				this.popupProvider.BDq(this);
				this.edChooseLanguage.EditValueChanged -= this.edChooseLanguage_EditValueChanged;
				if (this.hierarchies.Count > 1)
				{
					// TryGetService lets unsubscription proceed when the window service is no
					// longer available.
					IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
					if (windowService != null)
					{
						windowService.WindowActiveViewChanged -= this.OnWindowActiveViewChanged;
						windowService.WindowActivated -= this.OnWindowActivated;
					}
				}
			}
		}

		private void CreatePreviewEditor()
		{
			// The preview is a SQL editor kept read-only; UpdatePreview lifts ReadOnly only while
			// it rewrites the text.
			this.previewEditor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.SQL, null);
			this.previewEditor.ReadOnly = true;
			this.previewEditor.SetProperty("AllowUndo", false);
			this.previewEditor.SetProperty("AllowOutlining", false);
			this.previewEditor.SetProperty("AllowSplitHorz", false);
			this.previewEditor.SetProperty("AllowSplitVert", false);
			this.previewEditor.SetProperty("GutterVisible", false);
			this.previewEditor.SetProperty("BorderVisible", false);
			((Control)this.previewEditor).Dock = DockStyle.Fill;
			((Control)this.previewEditor).Parent = this.previewControl;
			((Control)this.previewEditor).Visible = false;
		}

		protected override void Dispose(bool disposing)
		{
			// The disposed flag makes the cleanup run once even if Dispose(true) is called again;
			// the current splitter ratio is written back to the option group here.
			if (disposing && !this.disposed)
			{
				this.snippetService.FpT(new EventHandler(this.OnSnippetsChanged));
				this.SubscribeEvents(false);
				ZalbeLiaOptionGroup.CodeSnippetsSplitterDistanceRatio = this.splitterDistanceRatio;
				if (this.barManager != null)
				{
					this.barManager.Dispose();
					this.barManager = null;
				}
				if (this.components != null)
				{
					this.components.Dispose();
				}
				if (this.windowHostHelper != null)
				{
					((IDisposable)this.windowHostHelper).Dispose();
					this.windowHostHelper = null;
				}
				this.hierarchies.Clear();
				this.disposed = true;
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Returns the only hierarchy when there is one, the combo's value when there are several
		/// (null if that value is not an lpO), and null when there are none.
		/// </summary>
		private lpO CurrentHierarchy
		{
			get
			{
				if (this.hierarchies.Count == 1)
				{
					return this.hierarchies[0];
				}
				if (this.hierarchies.Count > 0)
				{
					return this.edChooseLanguage.EditValue as lpO;
				}
				return null;
			}
		}

		public override string ShortcutContext
		{
			get
			{
				return "CodeSnippets";
			}
		}

		/// <summary>
		/// Converts between the stored percentage and pixels with integer division. For example,
		/// setting 170 at height 427 stores 17000/427 = 39, which reads back as 39*427/100 = 166.
		/// </summary>
		private int PreviewSplitterPosition
		{
			get
			{
				return this.splitterDistanceRatio * this.splitContainer.Height / 100;
			}
			set
			{
				this.splitterDistanceRatio = value * 100 / this.splitContainer.Height;
			}
		}

		/// <summary>
		/// The preview is refreshed only when it becomes visible, and the option is persisted only
		/// for user-initiated toggles.
		/// </summary>
		private void TogglePreview(bool needChangeOption)
		{
			this.splitContainer.Collapsed = !this.splitContainer.Collapsed;
			bool flag = !this.splitContainer.Collapsed;
			this.btPreview.Down = flag;
			if (flag)
			{
				this.UpdatePreview();
			}
			if (needChangeOption)
			{
				ZalbeLiaOptionGroup.ShowSnippetPreview = flag;
			}
		}

		private void CreateEditorSource()
		{
			try
			{
				// The IoC container is keyed by the Guid from Ape() of the current hierarchy, so
				// the helper resolved below belongs to that hierarchy's provider.
				IIocContainer container = ServiceManager.GetContainer(this.CurrentHierarchy.Ape());
				ServiceManager.GetService<ILanguageService>().CreateEditorSource(this.previewEditor);
				((IIdentifiedByMoniker)this.previewEditor.EditorSource).Moniker = "{585697F3-7443-4b62-B302-798264C41CEE}";
				// The host helper and its adapter are created once per selected provider and are
				// disposed when the provider changes and in Dispose.
				if (this.windowHostHelper == null)
				{
					VNl args = new VNl(this.previewEditor, this.CurrentHierarchy.Ape());
					this.windowHostHelper = container.Resolve<IZalbeLiaWindowHostHelper>(new object[]
					{
						this.previewEditor,
						args,
						null
					});
					// InsertSnippet relies on the Adapter created here; without it, nothing is
					// inserted into the preview.
					this.windowHostHelper.CreateAdapter(null);
				}
			}
			catch (NotSupportedException ex)
			{
				// On NotSupportedException the editor source is cleared, so the next InsertSnippet
				// call attempts creation again.
				Tracer.WriteException(ex);
				this.previewEditor.EditorSource = null;
			}
		}

		/// <summary>
		/// Inserts into the preview editor, not into a document; the editor source is created on
		/// first use or after a provider change cleared it.
		/// </summary>
		private void InsertSnippet(CodeSnippet snippet)
		{
			if (snippet == null)
			{
				return;
			}
			if (this.previewEditor.EditorSource == null)
			{
				this.CreateEditorSource();
			}
			if (this.windowHostHelper != null && this.windowHostHelper.Adapter != null)
			{
				this.windowHostHelper.Adapter.InsertSnippet(snippet);
			}
		}

		private void UpdatePreview()
		{
			// ReadOnly being false means an update is already under way, because this method
			// clears it itself; the check blocks re-entry as well as work while collapsed.
			if (this.splitContainer.Collapsed || !this.previewEditor.ReadOnly)
			{
				return;
			}
			this.previewEditor.ReadOnly = false;
			try
			{
				this.previewEditor.Text = string.Empty;
				mDN mDN = this.hierarchyControl.GetSelectedNode() as mDN;
				Control control = (Control)this.previewEditor;
				if (mDN != null && mDN.Snippet != null)
				{
					// lDU() decides between rendering the snippet and showing the label with the
					// snippet title formatted into the InvalidSnippet text.
					if (mDN.lDU())
					{
						control.SuspendLayout();
						this.InsertSnippet(mDN.Snippet);
						this.previewEditor.SetProperty("ScrollBars", Devart.Shell.ScrollBars.Both);
						control.ResumeLayout();
						control.Visible = true;
						this.previewEditor.CaretPosition = Point.Empty;
					}
					else
					{
						// The label was sent to the back, so it shows only while the editor
						// control is hidden.
						this.lblPreview.Text = string.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.InvalidSnippet, new object[]
						{
							mDN.Snippet.Title
						});
						control.Visible = false;
					}
				}
				else
				{
					// No snippet node is selected, for example a folder or nothing at all, so the
					// default hint text is shown.
					this.lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
					control.Visible = false;
				}
			}
			finally
			{
				// Restored in finally so that an exception cannot leave the preview editable or
				// the re-entry guard stuck open.
				this.previewEditor.ReadOnly = true;
			}
		}

		/// <summary>
		/// Linear search returning the first hierarchy whose Ape() Guid equals the document factory
		/// id, or null.
		/// </summary>
		private lpO FindHierarchy(Guid documentFactoryId)
		{
			foreach (lpO hierarchy in this.hierarchies)
			{
				if (hierarchy.Ape() == documentFactoryId)
				{
					return hierarchy;
				}
			}
			return null;
		}

		/// <summary>
		/// Every caller runs only with two or more hierarchies, so indexing the first element is
		/// safe. A match is tried only when the active view is a code editor with an editor source;
		/// otherwise the first hierarchy is returned.
		/// </summary>
		private lpO GetActiveHierarchy()
		{
			lpO hierarchy = null;
			IDocument document = ServiceManager.Windows.ActiveDocumentWindow?.Document;
			ICodeEditor codeEditor = (document != null) ? (document.Window.ActiveView.Control as ICodeEditor) : null;
			if (codeEditor != null && codeEditor.EditorSource != null)
			{
				hierarchy = this.FindHierarchy(document.DocumentFactoryId);
			}
			return hierarchy ?? this.hierarchies[0];
		}

		private void UpdateButtons()
		{
			// With no hierarchy, Delete, New Folder and Refresh are all disabled.
			if (this.CurrentHierarchy == null)
			{
				bool flag;
				this.btDelete.Enabled = (flag = this.btNewFolder.Enabled = false);
				this.btRefresh.Enabled = flag;
				return;
			}
			{
				bool flag;
				this.btRefresh.Enabled = (flag = (this.btNewFolder.Enabled = this.CurrentHierarchy.vpz().Exists));
				this.btRefresh.Enabled = flag;
			}
			this.btDelete.Enabled = (this.hierarchyControl.SelectedNodes.Count > 0);
			// Keeps the check button in step with the panel after any change made elsewhere.
			this.btPreview.Down = !this.splitContainer.Collapsed;
		}

		private void RefreshHierarchies(bool reload)
		{
			// Events are detached during the rebuild so that setting the combo's EditValue there
			// does not trigger edChooseLanguage_EditValueChanged; finally reattaches them even if
			// the rebuild throws.
			this.SubscribeEvents(false);
			try
			{
				this.RebuildHierarchies(this.hierarchyControl.GetSelectedNode(), reload);
			}
			finally
			{
				this.SubscribeEvents(true);
			}
		}

		private void RebuildHierarchies(INode node, bool reload)
		{
			// reload re-clones everything from the service; otherwise only the current hierarchy
			// is passed to zpd.
			if (reload)
			{
				this.LoadHierarchies();
			}
			else
			{
				this.snippetService.zpd(this.CurrentHierarchy);
			}
			// Without a previous selection, the first node from VNM.Akg for the current hierarchy
			// becomes the node to select.
			if (node == null)
			{
				node = VNM.Akg(this.CurrentHierarchy)[0];
			}
			this.hierarchyControl.ClearHierarchies();
			if (this.hierarchies.Count > 1)
			{
				this.AddLanguageSelector();
				this.edChooseLanguage.EditValue = this.GetActiveHierarchy();
				this.hierarchyControl.AddHierarchy(this.CurrentHierarchy);
			}
			else if (this.hierarchies.Count > 0)
			{
				this.hierarchyControl.AddHierarchy(this.hierarchies[0]);
			}
			else
			{
				// No hierarchies: the tree stays empty and nothing is selected.
				return;
			}
			this.SelectNode(node);
		}

		private void LoadHierarchies()
		{
			// Old clones are detached first so that they no longer trigger saves once they are
			// dropped.
			foreach (lpO hierarchy in this.hierarchies)
			{
				hierarchy.NodeAdded -= this.OnHierarchyChanged;
				hierarchy.NodeDeleted -= this.OnHierarchyChanged;
				hierarchy.NodeMoved -= this.OnHierarchyChanged;
			}
			this.hierarchies.Clear();
			foreach (IHierarchy hierarchy in this.snippetService.Hierarchies)
			{
				this.hierarchies.Add((lpO)((lpO)hierarchy).Clone());
			}
			this.hierarchies.Clear();
			// Each new clone is wired so that any add, delete or move saves all hierarchies
			// through OnHierarchyChanged.
			foreach (IHierarchy hierarchy2 in this.snippetService.Hierarchies)
			{
				lpO clone = (lpO)((lpO)hierarchy2).Clone();
				clone.NodeAdded += this.OnHierarchyChanged;
				clone.NodeDeleted += this.OnHierarchyChanged;
				clone.NodeMoved += this.OnHierarchyChanged;
				this.hierarchies.Add(clone);
			}
		}

		/// <summary>
		/// The node is passed through qpl on the current hierarchy; only a non-null result is
		/// expanded to, along the path from Cp9, and selected.
		/// </summary>
		private void SelectNode(INode node)
		{
			lpO hierarchy = this.CurrentHierarchy;
			node = hierarchy.qpl(node);
			if (node != null)
			{
				hierarchy.ExpandPath(hierarchy.Cp9(node), true, true, true);
				this.hierarchyControl.SelectNode(node, true);
			}
		}

		private void OnWindowActivated(IWindow window)
		{
			// Tool windows and other non-document windows leave the combo selection unchanged.
			if (!(window is IDocumentWindow))
			{
				return;
			}
			this.edChooseLanguage.EditValue = this.GetActiveHierarchy();
		}

		private void OnWindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
		{
			this.edChooseLanguage.EditValue = this.GetActiveHierarchy();
		}

		/// <summary>
		/// The snippet goes to the document from LDi only if that document implements
		/// ICodeSnippetTarget, after which its window is shown.
		/// </summary>
		private void InsertIntoDocument(mDN node)
		{
			IDocument document = this.LDi();
			if (document != null)
			{
				ICodeSnippetTarget codeSnippetTarget = document as ICodeSnippetTarget;
				if (codeSnippetTarget != null)
				{
					codeSnippetTarget.InsertSnippet(node.Snippet);
					document.Window.Show();
				}
			}
		}

		/// <summary>
		/// Reuses the active document only when its factory id equals the provider's
		/// SqlDocumentFactoryId and its active view is a writable code editor with an editor
		/// source. Otherwise it creates a new SQL document in Code view along with a window, and
		/// the result may be null if creation fails.
		/// </summary>
		public IDocument LDi()
		{
			IIocContainer container = ServiceManager.GetContainer(this.CurrentHierarchy.Ape());
			IDocument document = null;
			IDocumentWindow activeDocumentWindow = ServiceManager.Windows.ActiveDocumentWindow;
			if (activeDocumentWindow != null)
			{
				document = activeDocumentWindow.Document;
			}
			IDatabaseProvider databaseProvider = container.Resolve<IDatabaseProvider>(new object[0]);
			ICodeEditor codeEditor = null;
			if (document != null && document.DocumentFactoryId == databaseProvider.SqlDocumentFactoryId && document.Window != null && document.Window.ActiveView != null)
			{
				codeEditor = (document.Window.ActiveView.Control as ICodeEditor);
			}
			// When the active document is not a usable SQL editor, this replaces it with a newly
			// created document.
			if (codeEditor == null || codeEditor.ReadOnly || codeEditor.EditorSource == null)
			{
				document = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Text"), new DocumentData
				{
					View = "Code"
				}, databaseProvider.SqlDocumentFactoryId);
				if (document != null)
				{
					ServiceManager.Windows.CreateDocumentWindow(document);
				}
			}
			return document;
		}

		/// <summary>
		/// Accepts either a single value or a collection. A value of type T is returned as is; for
		/// an enumerable, the first element is cast to T; anything else yields default(T).
		/// </summary>
		private T GetFirst<T>(object value)
		{
			if (value is T)
			{
				return (T)value;
			}
			IEnumerable enumerable = value as IEnumerable;
			if (enumerable != null)
			{
				IEnumerator enumerator = enumerable.GetEnumerator();
				enumerator.Reset();
				enumerator.MoveNext();
				return (T)((object)enumerator.Current);
			}
			return default(T);
		}

		protected override ICommandTarget ActiveCommandTarget
		{
			get
			{
				// Commands are routed to whichever control inside the split container has focus,
				// provided it is a command target.
				return this.splitContainer.GetContainerControl().ActiveControl as ICommandTarget;
			}
		}

		private void SaveHierarchies()
		{
			// isSaving makes OnSnippetsChanged ignore a change event raised by this save, so the
			// clones are not reloaded mid-save; finally clears it even on failure.
			this.isSaving = true;
			try
			{
				this.snippetService.cpR(this.hierarchies);
			}
			finally
			{
				this.isSaving = false;
			}
		}

		private void hierarchyControl_NodeDoubleClick(object sender, NodeEventArgs e)
		{
			// Only snippet nodes react to a double-click; other nodes are ignored.
			mDN mDN = e.Node as mDN;
			if (mDN != null)
			{
				this.InsertIntoDocument(mDN);
			}
		}

		private void OnSnippetsChanged(object sender, EventArgs e)
		{
			if (this.isSaving)
			{
				return;
			}
			// A change made outside this control re-clones the hierarchies and then refreshes the
			// preview for the reselected node.
			this.RefreshHierarchies(true);
			this.UpdatePreview();
		}

		private void btRefresh_ItemClick(object sender, ItemClickEventArgs e)
		{
			// With no current hierarchy, the click only refreshes the button states, which
			// disables the buttons.
			if (this.CurrentHierarchy != null)
			{
				this.RefreshHierarchies(false);
				return;
			}
			this.UpdateButtons();
		}

		private void btDelete_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Only the first selected node is deleted, even though the tree allows multiple
			// selection.
			INode node = (this.hierarchyControl.SelectedNodes.Count > 0) ? this.hierarchyControl.SelectedNodes[0] : null;
			if (node != null)
			{
				this.hierarchyControl.DeleteNode(node);
				this.UpdateButtons();
			}
		}

		private void btNewFolder_ItemClick(object sender, ItemClickEventArgs e)
		{
			if (this.CurrentHierarchy == null)
			{
				this.UpdateButtons();
				return;
			}
			INode node = null;
			if (this.hierarchyControl.SelectedNodes.Count > 0)
			{
				node = this.hierarchyControl.SelectedNodes[0];
			}
			// A selected snippet adds the folder under its parent, a selected folder adds under
			// itself, and no selection adds under the hierarchy's vpz() node; the cast expects
			// every such node to be an Xpw.
			if (node != null)
			{
				if (node is mDN)
				{
					node = node.ParentNode;
				}
			}
			else
			{
				node = this.CurrentHierarchy.vpz();
			}
			((Xpw)node).AddNewFolder();
		}

		private void btPreview_ItemClick(object sender, ItemClickEventArgs e)
		{
			this.TogglePreview(true);
		}

		private void btSnippetManager_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Passes the last node recorded by the selection handler as the command parameter.
			ServiceManager.Commands.InvokeCommand("SnippetManager", "CodeSnippets", this.selectedNode);
		}

		private void hierarchyControl_SelectionChanged(object sender, EventArgs e)
		{
			INode node = null;
			if (this.hierarchyControl.SelectedNodes.Count > 0)
			{
				node = this.hierarchyControl.SelectedNodes[0];
			}
			// Skips the update when the first selected node is unchanged. The property browser
			// gets that node's BrowseObject, and selectedNode is recorded only after the preview
			// is refreshed.
			if (this.selectedNode != node)
			{
				this.SelectedObjects = ((node != null) ? node.BrowseObject : null);
				this.UpdateButtons();
				this.UpdatePreview();
				this.selectedNode = node;
			}
		}

		private void edChooseLanguage_EditValueChanged(object sender, EventArgs e)
		{
			// The host helper was built for the previous hierarchy's container, so it is disposed,
			// and the editor source is cleared so that the next preview rebuilds both.
			if (this.windowHostHelper != null)
			{
				((IDisposable)this.windowHostHelper).Dispose();
				this.windowHostHelper = null;
			}
			this.previewEditor.EditorSource = null;
			this.hierarchyControl.ClearHierarchies();
			this.hierarchyControl.AddHierarchy((IHierarchy)this.edChooseLanguage.EditValue);
			this.UpdateButtons();
		}

		private void OnHierarchyChanged(object sender, object e)
		{
			// Every structural change writes all cloned hierarchies back, not just the one that
			// changed.
			this.SaveHierarchies();
		}

		private void splitContainer_SplitterMoved(object sender, EventArgs e)
		{
			// Only moves made while the splitter has focus are stored; programmatic moves, such as
			// the one in OnSizeChanged, leave the ratio unchanged.
			if (this.splitContainer.Focused)
			{
				this.PreviewSplitterPosition = this.splitContainer.SplitterPosition;
			}
		}

		private void splitContainer_SplitGroupPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
		{
			this.btPreview.Down = !this.splitContainer.Collapsed;
		}

		private void splitContainer_Paint(object sender, PaintEventArgs e)
		{
			// Draws border-coloured lines along the top and bottom edges of the clip rectangle.
			using (Pen pen = new Pen(ServiceManager.VisualStyle.GetColor(SkinColors.Border)))
			{
				e.Graphics.DrawLine(pen, new Point(0, e.ClipRectangle.Y), new Point(e.ClipRectangle.Width, e.ClipRectangle.Y));
				e.Graphics.DrawLine(pen, new Point(0, e.ClipRectangle.Y + e.ClipRectangle.Height - 1), new Point(e.ClipRectangle.Width, e.ClipRectangle.Y + e.ClipRectangle.Height - 1));
			}
		}

		public bool IsAvaliable
		{
			get
			{
				// True only while the control is on screen and the tree has focus.
				return base.IsOnScreen && this.hierarchyControl.Focused;
			}
		}

		/// <summary>
		/// Unknown command names leave the command untouched. NewFolder requires a selected Xpw
		/// whose Fpu() is true, InsertIntoDocument requires a selected snippet whose lDU() is true,
		/// and Refresh is always visible but enabled only when the hierarchy's vpz() Exists.
		/// </summary>
		public void UpdateCommand(ICommand command, ref CommandStatus status, object param)
		{
			string name = command.Name;
			if (!(name == "NewFolder"))
			{
				if (!(name == "InsertIntoDocument"))
				{
					if (name == "TogglePreview")
					{
						command.Visible = (command.Enabled = true);
						command.Checked = !this.splitContainer.Collapsed;
						return;
					}
					if (!(name == "Refresh"))
					{
						return;
					}
					lpO hierarchy = this.CurrentHierarchy;
					command.Enabled = (hierarchy != null && hierarchy.vpz().Exists);
					command.Visible = true;
				}
				else
				{
					mDN mdn = this.hierarchyControl.GetSelectedNode() as mDN;
					command.Visible = (command.Enabled = (mdn != null && mdn.lDU()));
				}
			}
			else
			{
				Xpw xpw = this.hierarchyControl.GetSelectedNode() as Xpw;
				command.Visible = (command.Enabled = (xpw != null && xpw.Fpu()));
			}
		}

		/// <summary>
		/// NewFolder casts the selected node to Xpw, depending on UpdateCommand having enabled it
		/// only for such nodes; InsertIntoDocument takes its node from param via GetFirst.
		/// </summary>
		public void InvokeCommand(ICommand command, ref CommandStatus status, object param)
		{
			string name = command.Name;
			if (!(name == "NewFolder"))
			{
				if (!(name == "InsertIntoDocument"))
				{
					if (name == "TogglePreview")
					{
						this.TogglePreview(true);
						return;
					}
					if (!(name == "Refresh"))
					{
						return;
					}
					this.RefreshHierarchies(false);
					return;
				}
				else
				{
					this.InsertIntoDocument(this.GetFirst<mDN>(param));
					return;
				}
			}
			((Xpw)this.hierarchyControl.GetSelectedNode()).AddNewFolder();
		}

		/// <summary>
		/// Lays out the tree in the top panel and the label-bearing preview host in the collapsible
		/// bottom panel, plus a toolbar with five buttons; the language combo joins the toolbar
		/// only through AddLanguageSelector.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new Container();
			this.splitContainer = new SplitContainerControl();
			this.hierarchyControl = new HierarchyControl();
			this.barManager = new BitmapBarManager();
			this.toolBar = new DBar();
			this.btRefresh = new DBarButtonItem();
			this.btDelete = new DBarButtonItem();
			this.btNewFolder = new DBarButtonItem();
			this.btPreview = new DBarButtonItem();
			this.btSnippetManager = new DBarButtonItem();
			this.edChooseLanguage = new DBarEditItem();
			this.barDockControlTop = new BarDockControl();
			this.barDockControlBottom = new BarDockControl();
			this.barDockControlLeft = new BarDockControl();
			this.barDockControlRight = new BarDockControl();
			this.previewControl = new UserControl();
			this.lblPreview = new LabelControl();
			((ISupportInitialize)this.barManager).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			base.SuspendLayout();
			this.hierarchyControl.AllowDefaultAction = false;
			this.hierarchyControl.AllowDrop = true;
			this.hierarchyControl.Dock = DockStyle.Fill;
			this.hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
			this.hierarchyControl.LabelEdit = true;
			this.hierarchyControl.Location = new Point(0, 0);
			this.hierarchyControl.Name = "hierarchyControl";
			this.hierarchyControl.TabIndex = 0;
			this.hierarchyControl.NodeDoubleClick += this.hierarchyControl_NodeDoubleClick;
			this.hierarchyControl.SelectionChanged += this.hierarchyControl_SelectionChanged;
			this.previewControl.Name = "previewControl";
			this.previewControl.Dock = DockStyle.Fill;
			this.previewControl.TabIndex = 2;
			this.previewControl.TabStop = true;
			this.previewControl.Controls.Add(this.lblPreview);
			this.splitContainer.CollapsePanel = SplitCollapsePanel.Panel2;
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.Horizontal = false;
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.MinSize = 30;
			this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
			this.splitContainer.Panel2.MinSize = 30;
			this.splitContainer.Panel2.Controls.Add(this.previewControl);
			this.splitContainer.SplitterMoved += this.splitContainer_SplitterMoved;
			this.splitContainer.SplitGroupPanelCollapsed += this.splitContainer_SplitGroupPanelCollapsed;
			this.splitContainer.Paint += this.splitContainer_Paint;
			this.splitContainer.TabIndex = 1;
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Padding = new Padding(8, 0, 0, 0);
			this.lblPreview.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lblPreview.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			this.lblPreview.AutoSize = false;
			this.lblPreview.Text = "Select code snippet to preview.";
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.Add(this.toolBar);
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new BarItem[]
			{
				this.btRefresh,
				this.btDelete,
				this.btNewFolder,
				this.btPreview,
				this.btSnippetManager
			});
			this.barManager.MaxItemId = 6;
			this.toolBar.BarName = "toolBar";
			this.toolBar.CanDockStyle = BarCanDockStyle.Top;
			this.toolBar.DockCol = 0;
			this.toolBar.DockRow = 0;
			this.toolBar.DockStyle = BarDockStyle.Top;
			this.toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[]
			{
				new LinkPersistInfo(this.btRefresh),
				new LinkPersistInfo(this.btDelete),
				new LinkPersistInfo(this.btNewFolder),
				new LinkPersistInfo(this.btPreview),
				new LinkPersistInfo(this.btSnippetManager)
			});
			this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DisableCustomization = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.UseWholeRow = true;
			this.btRefresh.Enabled = false;
			this.btRefresh.Id = 1;
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Hint = "Refresh";
			this.btRefresh.ItemClick += this.btRefresh_ItemClick;
			this.btDelete.Enabled = false;
			this.btDelete.Id = 2;
			this.btDelete.Name = "btDelete";
			this.btDelete.Hint = "Delete";
			this.btDelete.ItemClick += this.btDelete_ItemClick;
			this.btNewFolder.Enabled = false;
			this.btNewFolder.Id = 3;
			this.btNewFolder.Name = "btNewFolder";
			this.btNewFolder.Hint = "New Folder";
			this.btNewFolder.ItemClick += this.btNewFolder_ItemClick;
			this.btPreview.Enabled = true;
			this.btPreview.Id = 4;
			this.btPreview.Name = "btPreview";
			this.btPreview.Hint = "Toggle preview";
			this.btPreview.ButtonStyle = BarButtonStyle.Check;
			this.btPreview.ItemClick += this.btPreview_ItemClick;
			this.btSnippetManager.Enabled = true;
			this.btSnippetManager.Id = 5;
			this.btSnippetManager.Name = "btSnippetManager";
			this.btSnippetManager.Hint = "Open Snippets Manager";
			this.btSnippetManager.ItemClick += this.btSnippetManager_ItemClick;
			this.edChooseLanguage.Width = 100;
			this.edChooseLanguage.Name = "edChooseLanguage";
			this.edChooseLanguage.Hint = "Snippet provider";
			this.edChooseLanguage.PaintStyle = BarItemPaintStyle.Standard;
			base.Controls.AddRange(new Control[]
			{
				this.splitContainer,
				this.barDockControlLeft,
				this.barDockControlRight,
				this.barDockControlBottom,
				this.barDockControlTop
			});
			base.Name = "CodeSnippetsControl";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)this.barManager).EndInit();
			base.Size = new Size(262, 427);
			this.splitContainer.ResumeLayout(false);
			base.ResumeLayout(false);
		}

		/// <summary>
		/// Runs after InitializeComponent and replaces the literal texts set there with resource
		/// strings.
		/// </summary>
		private void LocalizeComponent()
		{
			this.lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
			this.btRefresh.Hint = ZalbeLiaRes.CodeSnippetsControl_btRefresh_Hint;
			this.btDelete.Hint = ZalbeLiaRes.CodeSnippetsControl_btDelete_Hint;
			this.btNewFolder.Hint = ZalbeLiaRes.CodeSnippetsControl_btNewFolder_Hint;
			this.btPreview.Hint = ZalbeLiaRes.CodeSnippetsControl_btPreview_Hint;
			this.btSnippetManager.Hint = ZalbeLiaRes.CodeSnippetsControl_btSnippetManager_Hint;
			this.edChooseLanguage.Hint = ZalbeLiaRes.CodeSnippetsControl_cbLanguageSelector_Hint;
		}

		private IContainer components;

		private HierarchyControl hierarchyControl;

		private BarDockControl barDockControlTop;

		private BarDockControl barDockControlBottom;

		private BarDockControl barDockControlLeft;

		private BarDockControl barDockControlRight;

		private DBar toolBar;

		private DBarButtonItem btRefresh;

		private DBarButtonItem btDelete;

		private DBarButtonItem btNewFolder;

		private DBarButtonItem btPreview;

		private DBarButtonItem btSnippetManager;

		private BitmapBarManager barManager;

		private DBarEditItem edChooseLanguage;

		private SplitContainerControl splitContainer;

		private UserControl previewControl;

		private LabelControl lblPreview;

		private ICodeEditor previewEditor;

		/// <summary>
		/// Clones owned by this control; the tree and the combo show these, never the service's own
		/// instances.
		/// </summary>
		private List<lpO> hierarchies = new List<lpO>();

		private readonly gDH popupProvider;

		/// <summary>
		/// Last node handled by the selection handler; used for change detection and passed to the
		/// snippet manager command.
		/// </summary>
		private INode selectedNode;

		private Tpo snippetService;

		/// <summary>
		/// Set only around SaveHierarchies to suppress the reload that the service's change event
		/// would cause.
		/// </summary>
		private bool isSaving;

		private bool disposed;

		/// <summary>
		/// Preview splitter position as a whole percentage of the split container height, persisted
		/// on Dispose.
		/// </summary>
		private int splitterDistanceRatio;

		/// <summary>
		/// Created lazily by CreateEditorSource for the current hierarchy and disposed on provider
		/// change or Dispose.
		/// </summary>
		private IZalbeLiaWindowHostHelper windowHostHelper;

		private object selectedObjects;
	}
}

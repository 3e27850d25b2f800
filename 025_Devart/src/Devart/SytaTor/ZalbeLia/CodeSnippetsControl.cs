/*
 * Shows code snippet hierarchies in a tree with a toolbar and a read-only preview editor in a
 * collapsible lower panel. The control keeps its own clones of the service's hierarchies. Node
 * edits on those clones are merged into the service, and merges the service reports are pulled
 * into the matching clone; the isMerging flag stops each direction from echoing back. With more
 * than one hierarchy, a language combo box is added that follows the active code editor's
 * language. Tree selection drives button state, the property browser and the preview, and the
 * command target methods route the NewFolder, InsertIntoDocument, TogglePreview and Refresh
 * commands.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.LanguageService;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
	internal sealed class CodeSnippetsControl : ToolWindowControl, IHierarchyCommandTarget
	{

		public CodeSnippetsControl()
		{
			// The cast needs the concrete CodeSnippetService; any other implementation of the
			// interface throws InvalidCastException here.
			snippetService = (CodeSnippetService)ServiceManager.GetService<ICodeSnippetService>();
			InitializeComponent();

			this.InitializeStrings();
			HelpKeyword = CommonHelpKeywords.CodeTemplates;

			InitializePreviewEditor();

			// The tree and the combo box work on these clones. Their changes reach the service
			// only through MergeHierarchies.
			foreach (CodeSnippetHierarchy hierarchy in snippetService.Hierarchies)
				hierarchies.Add((CodeSnippetHierarchy)hierarchy.Clone());

			bool showSnippetPreview = false;

			if (hierarchies.Count > 0)
			{
				CodeSnippetHierarchy hierarchy = hierarchies[0];

				// With several hierarchies, the starting one follows the active editor's language
				// and falls back to the first.
				if (hierarchies.Count > 1)
				{
					ShowLanguageSelector();
					hierarchy = GetCurrentHierarchy();
					cbLanguageSelector.EditValue = hierarchy;
				}

				hierarchyControl.AddHierarchy(hierarchy);

				// The designer creates the buttons disabled, so they are enabled only when the
				// hierarchy has a root collection on hand.
				if (hierarchy.RootSnippetCollection.Exists)
					btNewFolder.Enabled = btRefresh.Enabled = true;

				if (hierarchyControl.SelectedNodes.Count > 0)
					btDelete.Enabled = true;

				// Options come from the first shown hierarchy's provider. With no hierarchies, the
				// preview flag stays false and the splitter ratio stays 0.
				IOptionGroup optionGroup = ServiceManager.GetContainer(hierarchy.ProviderId).Resolve<IZalbeLiaFactory>().Options;
				showSnippetPreview = (bool)optionGroup.GetValue("ShowSnippetPreview");
				splitterDistanceRatio = (int)optionGroup.GetValue("CodeSnippetsSplitterDistanceRatio");
			}

			barManager.Images = ServiceManager.Images.ImageList;
			btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(StandardImageIndex.Refresh);
			btDelete.ImageIndex = ServiceManager.Images.GetImageIndex(StandardImageIndex.Delete);
			btNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(StandardImageIndex.NewFolder);
			btPreview.ImageIndex = ServiceManager.Images.GetImageIndex(StandardImageIndex.PreviewCodeSnippet);
			btSnippetManager.ImageIndex = ServiceManager.Images.GetImageIndex(StandardImageIndex.SnippetsManager);
			// The split container starts expanded, so the button starts down. TogglePreview(false)
			// then collapses the panel without writing the option back.
			btPreview.Down = true;
			lblPreview.SendToBack();

			if (!showSnippetPreview)
				TogglePreview(false);

			// Hooked last because SubscribeEvents checks hierarchies.Count and needs the combo box
			// to exist.
			SubscribeEvents(true);
		}

		private void ShowLanguageSelector()
		{
			// The items are the hierarchy objects themselves, so EditValue holds a
			// CodeSnippetHierarchy. CurrentHierarchy and barEditItem_EditValueChanged read it as
			// one. With the text editor disabled, only listed items can be chosen.
			RepositoryItemComboBox reppo = new RepositoryItemComboBox();
			reppo.TextEditStyle = DevExpress.XtraEditors.Controls.TextEditStyles.DisableTextEditor;
			reppo.Items.AddRange(hierarchies);
			barManager.Items.Add(cbLanguageSelector);
			barManager.RepositoryItems.Add(reppo);
			toolBar.LinksPersistInfo.Add(new LinkPersistInfo(cbLanguageSelector));
			cbLanguageSelector.Edit = reppo;
		}

		/// <summary>
		/// Reapplies the stored percentage after a resize, but only when it lands strictly between
		/// the two panel minimums. For example, ratio 60 at height 400 gives 240, which is inside
		/// 30..370, so it is applied.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			int distance = SplitterDistance;
			if (distance > splitContainer.Panel1.MinSize && distance < splitContainer.Height - splitContainer.Panel2.MinSize)
				splitContainer.SplitterPosition = distance;
			base.OnSizeChanged(e);
		}

		/// <summary>
		/// Both directions run from the same hierarchies list, so the clones must still be present
		/// when unsubscribing. On unsubscribe, the document and window services are fetched with
		/// TryGetService and skipped when null.
		/// </summary>
		private void SubscribeEvents(bool subscribe)
		{
			if (subscribe)
			{
				CodeSnippetPopupProvider.Instance.AddCommandTarget(this);
				snippetService.HierarchyMerged += new EventHandler<EventArgs<CodeSnippetHierarchy>>(this.Instance_HierarchyMerged);
				hierarchyControl.SelectionChanged += new EventHandler(this.hierarchyControl_SelectionChanged);

				if (hierarchies.Count > 1)
				{
					cbLanguageSelector.EditValueChanged += new EventHandler(this.barEditItem_EditValueChanged);
					ServiceManager.Documents.DocumentActivated += new DocumentEventHandler(this.Documents_DocumentActivated);
					ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(this.Windows_WindowActiveViewChanged);
				}
			}
			else
			{
				CodeSnippetPopupProvider.Instance.RemoveCommandTarget(this);
				snippetService.HierarchyMerged -= new EventHandler<EventArgs<CodeSnippetHierarchy>>(this.Instance_HierarchyMerged);

				if (hierarchies.Count > 1)
				{
					IDocumentService documentService = ServiceManager.TryGetService<IDocumentService>();
					if (documentService != null)
						documentService.DocumentActivated -= new DocumentEventHandler(this.Documents_DocumentActivated);

					IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
					if (windowService != null)
						windowService.WindowActiveViewChanged -= new DocumentWindowEventHandler(this.Windows_WindowActiveViewChanged);
				}
			}

			// Add, delete and move events only trigger a merge. A change event also redraws the
			// preview when the changed node is the selected one.
			foreach (CodeSnippetHierarchy hierarchy in hierarchies)
				if (subscribe)
				{
					hierarchy.NodeAdded += new EventHandler<NodeAddedEventArgs>(this.HierarchyChangedHandler);
					hierarchy.NodeDeleted += new EventHandler<NodeEventArgs>(this.HierarchyChangedHandler);
					hierarchy.NodeMoved += new EventHandler<NodeAddedEventArgs>(this.HierarchyChangedHandler);
					hierarchy.NodeChanged += new EventHandler<NodeEventArgs>(this.NodeChangedHandler);
				}
				else
				{
					hierarchy.NodeAdded -= new EventHandler<NodeAddedEventArgs>(this.HierarchyChangedHandler);
					hierarchy.NodeDeleted -= new EventHandler<NodeEventArgs>(this.HierarchyChangedHandler);
					hierarchy.NodeMoved -= new EventHandler<NodeAddedEventArgs>(this.HierarchyChangedHandler);
					hierarchy.NodeChanged -= new EventHandler<NodeEventArgs>(this.NodeChangedHandler);
				}
		}

		/// <summary>
		/// The editor stays read-only and hidden until a valid snippet is selected. UpdatePreview
		/// lifts ReadOnly only while it writes the text.
		/// </summary>
		private void InitializePreviewEditor()
		{
			previewEditor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Code);
			previewEditor.ReadOnly = true;
			previewEditor.SetProperty("AllowUndo", false);
			previewEditor.SetProperty("AllowOutlining", false);
			previewEditor.SetProperty("GutterVisible", false);
			previewEditor.SetProperty("AllowSplit", false);
			((Control)previewEditor).Dock = DockStyle.Fill;
			((Control)previewEditor).Parent = previewControl;
			((Control)previewEditor).Visible = false;
		}

		/// <summary>
		/// Saves the splitter ratio to the options and releases the preview adapter. The disposed
		/// flag makes later calls skip this block.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && !disposed)
			{
				this.SubscribeEvents(false);
				ZalbeLiaOptionGroup.CodeSnippetsSplitterDistanceRatio = splitterDistanceRatio;

				if (barManager != null)
				{
					barManager.Dispose();
					barManager = null;
				}

				if (components != null)
					components.Dispose();

				if (adapterHelper != null)
				{
					adapterHelper.Dispose();
					adapterHelper = null;
				}

				hierarchies.Clear();
				disposed = true;
			}
			base.Dispose(disposing);
		}

		#region Properties

		/// <summary>
		/// Returns the single hierarchy, or the combo box value when there are several (null if
		/// that value is not a hierarchy), or null when there are none.
		/// </summary>
		private CodeSnippetHierarchy CurrentHierarchy
		{
			get
			{
				if (hierarchies.Count == 1)
					return hierarchies[0];
				else if (hierarchies.Count > 0)
					return cbLanguageSelector.EditValue as CodeSnippetHierarchy;
				else
					return null;
			}
		}

		public override string ShortcutContext
		{
			get { return "CodeSnippets"; }
		}

		/// <summary>
		/// Converts between pixels and an integer percentage of the container height, truncating
		/// both ways. At height 427, setting 213 stores 21300/427 = 49, and reading back gives
		/// 49*427/100 = 209.
		/// </summary>
		private int SplitterDistance
		{
			get { return (splitterDistanceRatio * splitContainer.Height) / 100; }
			set { splitterDistanceRatio = (value * 100) / splitContainer.Height; }
		}

		#endregion

		/// <summary>
		/// Flips the collapsed state and syncs the check button. Opening the panel refills the
		/// preview. The option is written only when the toggle comes from the user, not from the
		/// constructor's startup collapse.
		/// </summary>
		private void TogglePreview(bool needChangeOption)
		{
			splitContainer.Collapsed = !splitContainer.Collapsed;
			bool preview = !splitContainer.Collapsed;
			btPreview.Down = preview;
			if (preview)
				UpdatePreview();

			if (needChangeOption)
				ZalbeLiaOptionGroup.ShowSnippetPreview = preview;
		}

		/// <summary>
		/// Applies the shared tool-window layout and the skin background color of the preview
		/// panel.
		/// </summary>
		private void SetupVisualStyles(IVisualStyleService visualService)
		{
			MiscUtils.SetToolWindowControlLayout(this, splitContainer);
			previewControl.BackColor = visualService.GetColor(SkinColors.Background);
		}

		/// <summary>
		/// Rebuilds the preview source for the current language. The moniker is a fixed identifier
		/// for this preview source. The adapter helper is created when missing; a language change
		/// releases it, so it is made again for the new language.
		/// </summary>
		private void UpdatePreviewLanguage()
		{
			try
			{
				IIocContainer container = ServiceManager.GetContainer(CurrentHierarchy.ProviderId);
				previewEditor.Source = container.ResolveLanguage().CreateSource();
				previewEditor.Source.Moniker = "{585697F3-7443-4b62-B302-798264C41CEE}";

				if (adapterHelper == null)
				{
					EnvironmentDescriptorStub descriptor = new EnvironmentDescriptorStub(previewEditor, CurrentHierarchy.ProviderId);
					adapterHelper = container.Resolve<IZalbeLiaWindowHostHelper>(previewEditor, descriptor, null);
					adapterHelper.CreateAdapter(null);
				}
			}
			catch (NotSupportedException ex)
			{
				// A language that cannot create a source leaves Source null. InsertSnippet then
				// retries on the next preview and inserts nothing while the adapter is missing.
				Tracer.WriteException(ex);
				previewEditor.Source = null;
			}
		}

		/// <summary>
		/// Builds the preview source lazily on first use, or after a language switch cleared it.
		/// Without an adapter, the call does nothing.
		/// </summary>
		private void InsertSnippet(CodeSnippet snippet)
		{
			if (snippet == null)
				return;
			if (previewEditor.Source == null)
				this.UpdatePreviewLanguage();
			if (adapterHelper != null && adapterHelper.Adapter != null)
				adapterHelper.Adapter.InsertSnippet(snippet);
		}

		private void UpdatePreview()
		{
			// ReadOnly is false only while this method runs, so a call that arrives during an
			// update returns early.
			if (splitContainer.Collapsed || !previewEditor.ReadOnly)
				return;
			previewEditor.ReadOnly = false;

			try
			{
				previewEditor.Text = "";
				CodeSnippetNode snippetNode = hierarchyControl.GetSelectedNode() as CodeSnippetNode;
				Control editorControl = (Control)previewEditor;

				if (snippetNode != null && snippetNode.Snippet != null)
				{
					// The label sits behind the editor (SendToBack in the constructor), so hiding
					// the editor reveals the invalid-snippet message or the default hint.
					if (snippetNode.Validate())
					{
						editorControl.SuspendLayout();
						this.InsertSnippet(snippetNode.Snippet);
						previewEditor.SetProperty("ScrollBars", System.Windows.Forms.ScrollBars.Both | System.Windows.Forms.ScrollBars.Vertical);
						editorControl.ResumeLayout();
						editorControl.Visible = true;
						// Scrolls the preview back to the top of the inserted snippet.
						previewEditor.CaretPosition = Point.Empty;
					}
					else
					{
						this.lblPreview.Text = string.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.InvalidSnippet, snippetNode.Snippet.Title);
						editorControl.Visible = false;
					}
				}
				else
				{
					lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
					editorControl.Visible = false;
				}
			}
			finally
			{
				previewEditor.ReadOnly = true;
			}
		}

		private CodeSnippetHierarchy FindHierarchy(Guid providerId)
		{
			foreach (CodeSnippetHierarchy hierarchy in hierarchies)
				if (hierarchy.ProviderId == providerId)
					return hierarchy;
			return null;
		}

		/// <summary>
		/// Takes the language id from the active code editor's database source and maps it to a
		/// hierarchy by provider id. Anything else falls back to the first hierarchy, so at least
		/// one hierarchy must exist.
		/// </summary>
		private CodeSnippetHierarchy GetCurrentHierarchy()
		{
			CodeSnippetHierarchy hierarchy = null;
			IDocument document = ServiceManager.Documents.ActiveDocument;
			ICodeEditor codeEditor = document != null ? document.Window.ActiveView.Control as ICodeEditor : null;

			if (codeEditor != null && codeEditor.Source is IDbSource)
				hierarchy = FindHierarchy(((IDbSource)codeEditor.Source).GetLanguageId(new Point(-1, -1)));

			return hierarchy ?? hierarchies[0];
		}

        /// <summary>
        /// Re-derives the toolbar state from the current hierarchy and selection. Every button is
        /// disabled when there is no current hierarchy.
        /// </summary>
        private void InitButtonState()
		{
			if (CurrentHierarchy == null)
			{
				btRefresh.Enabled = btNewFolder.Enabled = btDelete.Enabled = false;
				return;
			}

			// Refresh and New Folder are enabled only while a root collection exists.
			btRefresh.Enabled = btNewFolder.Enabled = CurrentHierarchy.RootSnippetCollection.Exists;
			btDelete.Enabled = hierarchyControl.SelectedNodes.Count > 0;
			btPreview.Down = !splitContainer.Collapsed;
		}

		/// <summary>
		/// isMerging is set for the whole service call, so node events and HierarchyMerged raised
		/// by this merge do not start another one. The finally block clears the flag even if the
		/// merge throws.
		/// </summary>
		private void MergeHierarchies(CodeSnippetHierarchy hierarchy, bool isTarget)
		{
			try
			{
				isMerging = true;
				snippetService.MergeHierarchies(hierarchy, isTarget);
			}
			finally
			{
				isMerging = false;
			}
		}

		/// <summary>
		/// Reloads the current hierarchy and pushes the result to the service as the source
		/// (isTarget false). Callers must make sure a current hierarchy exists.
		/// </summary>
		private void RefreshHierarchy()
		{
			CodeSnippetHierarchy hierarchy = CurrentHierarchy;
			hierarchy.StartRefresh(null);
			this.MergeHierarchies(hierarchy, false);
		}

		private void Documents_DocumentActivated(IDocument document)
		{
			cbLanguageSelector.EditValue = GetCurrentHierarchy();
		}

		private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView view, IDocumentView oldView)
		{
			cbLanguageSelector.EditValue = GetCurrentHierarchy();
		}

		/// <summary>
		/// Inserts only when the document implements ICodeSnippetTarget, then brings its window
		/// forward.
		/// </summary>
		private void InsertIntoDocument(CodeSnippetNode node)
		{
			IDocument document = GetActiveOrCreateNewSqlDocument();

			if (document != null)
			{
				ICodeSnippetTarget codeSnippetTarget = document as ICodeSnippetTarget;
				if (codeSnippetTarget != null)
				{
					codeSnippetTarget.InsertSnippet(node.Snippet);
					document.Window.Activate();
				}
			}
		}

		/// <summary>
		/// Reuses the active document only if it belongs to the current provider's editor factory
		/// and its active view is a writable code editor with a source. Otherwise it opens a new
		/// code document with its own window. The result may be null if creation fails.
		/// </summary>
		public IDocument GetActiveOrCreateNewSqlDocument()
		{
			IIocContainer container = ServiceManager.GetContainer(CurrentHierarchy.ProviderId);
			IDocument document = ServiceManager.Documents.ActiveDocument;
			IDatabaseProviderObjectFactory container_DbProviderObjectFactory = container.Resolve<IDatabaseProviderObjectFactory>();

			ICodeEditor activeEditor = null;
			if (document != null && document.EditorFactoryId == container_DbProviderObjectFactory.EditorFactoryId && document.Window != null && document.Window.ActiveView != null)
				activeEditor = document.Window.ActiveView.Control as ICodeEditor;

			if (activeEditor == null || activeEditor.ReadOnly || activeEditor.Source == null)
			{
				document = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Text"), "Code", container_DbProviderObjectFactory.EditorFactoryId, true, null, null, null);
				if (document != null)
					ServiceManager.Windows.CreateDocumentWindow(document);
			}

			return document;
		}


		/// <summary>
		/// Accepts either a T or an enumerable whose first element is the node, such as a selection
		/// passed as the command instance. Anything else yields default(T).
		/// </summary>
		private T CastNode<T>(object instance)
		{
			if (instance is T)
				return (T)instance;

			IEnumerable enumerable = instance as IEnumerable;
			if (enumerable != null)
			{
				IEnumerator enumerator = enumerable.GetEnumerator();
				enumerator.Reset();
				enumerator.MoveNext();
				return (T)enumerator.Current;
			}

			return default(T);
		}

		/// <summary>
		/// Routes shell commands to whichever child of the split container currently has focus.
		/// </summary>
		protected override ICommandTarget ActiveCommandTarget
		{
			get { return splitContainer.GetContainerControl().ActiveControl as ICommandTarget; }
		}

		#region Events

		#region hierarchy

		private void hierarchyControl_NodeDoubleClick(object sender, NodeEventArgs e)
		{
			CodeSnippetNode snippetNode = e.Node as CodeSnippetNode;
			if (snippetNode != null)
				InsertIntoDocument(snippetNode);
		}

		/// <summary>
		/// Merges raised by the service for other sources are pulled into this control's clone for
		/// the same provider, with this clone as the target.
		/// </summary>
		private void Instance_HierarchyMerged(object sender, EventArgs<CodeSnippetHierarchy> e)
		{
			if (!isMerging)
				this.MergeHierarchies(this.FindHierarchy(e.Value.ProviderId), true);
		}

		#endregion

		#region toolbar

		private void btRefresh_Click(object sender, ItemClickEventArgs e)
		{
			if (CurrentHierarchy != null)
				this.RefreshHierarchy();
			else
                this.InitButtonState();
		}

		/// <summary>
		/// Deletes only the first selected node, then re-checks whether Delete stays enabled.
		/// </summary>
		private void btDelete_Click(object sender, ItemClickEventArgs e)
		{
			INode node = hierarchyControl.SelectedNodes.Count > 0 ? hierarchyControl.SelectedNodes[0] : null;

			if (node != null)
			{
				hierarchyControl.DeleteNode(node);
				this.InitButtonState();
			}
		}

		/// <summary>
		/// Resolves the folder for the new item: a selected snippet uses its parent, a selected
		/// folder is used as is, and no selection uses the root collection.
		/// </summary>
		private void btNewFolder_Click(object sender, ItemClickEventArgs e)
		{
			if (CurrentHierarchy == null)
			{
				this.InitButtonState();
				return;
			}

			INode parentNode = null;

			if (hierarchyControl.SelectedNodes.Count > 0)
				parentNode = hierarchyControl.SelectedNodes[0];

			if (parentNode != null)
			{
				if (parentNode is CodeSnippetNode)
					parentNode = parentNode.ParentNode;
			}
			else
			{
				parentNode = CurrentHierarchy.RootSnippetCollection;
			}

			((CodeSnippetCollection)parentNode).AddNewFolder();
		}

		private void btPreview_ItemClick(object sender, ItemClickEventArgs e)
		{
			TogglePreview(true);
		}

		private void btSnippetManager_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Passes the last selected node so the manager can open at it.
			ServiceManager.Commands.InvokeCommand("SnippetManager", ShortcutContext, lastSelectedNode);
		}

		#endregion

		/// <summary>
		/// Comparing with lastSelectedNode skips repeated notifications for the same node, so the
		/// browser object, buttons and preview are refreshed once per real change.
		/// </summary>
		private void hierarchyControl_SelectionChanged(object sender, EventArgs e)
		{
			INode selectedNode = null;

			if (hierarchyControl.SelectedNodes.Count > 0)
				selectedNode = hierarchyControl.SelectedNodes[0];

			if (lastSelectedNode != selectedNode)
			{
				Window.SelectedObject = selectedNode != null ? selectedNode.BrowseObject : null;
				this.InitButtonState();
				this.UpdatePreview();
				lastSelectedNode = selectedNode;
			}
		}

		private void NodeChangedHandler(object sender, NodeEventArgs e)
		{
			if (e.Node == hierarchyControl.GetSelectedNode())
				this.UpdatePreview();
			this.OnHierarchyChanged(sender as CodeSnippetHierarchy);
		}

		/// <summary>
		/// On a language switch, the adapter is released and the source cleared. The next preview
		/// then rebuilds both for the new language through InsertSnippet and UpdatePreviewLanguage.
		/// </summary>
		private void barEditItem_EditValueChanged(object sender, EventArgs e)
		{
			if (adapterHelper != null)
			{
				adapterHelper.Dispose();
				adapterHelper = null;
			}
			previewEditor.Source = null;
			hierarchyControl.ClearHierarchies();
			hierarchyControl.AddHierarchy((IHierarchy)cbLanguageSelector.EditValue);
			this.InitButtonState();
			this.UpdatePreview();
		}

		private void HierarchyChangedHandler(object sender, Object e)
		{
			OnHierarchyChanged(sender as CodeSnippetHierarchy);
		}

		private void OnHierarchyChanged(CodeSnippetHierarchy hierarchy)
		{
			if (!isMerging)
				MergeHierarchies(hierarchy, false);
		}

		#region splitter

		/// <summary>
		/// Only moves made while the split container has focus are stored as the new ratio.
		/// </summary>
		private void splitContainer_SplitterMoved(object sender, EventArgs e)
		{
			if (splitContainer.Focused)
				SplitterDistance = splitContainer.SplitterPosition;
		}

		private void splitContainer_SplitGroupPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
		{
			btPreview.Down = !splitContainer.Collapsed;
		}

		#endregion

		#endregion

		#region Commands

		/// <summary>
		/// Commands apply only while the control is on screen and the tree has focus.
		/// </summary>
		public bool IsAvaliable
		{
			get { return this.IsOnScreen && hierarchyControl.Focused; }
		}

		/// <summary>
		/// NewFolder and InsertIntoDocument show only for a valid folder or snippet selection.
		/// Refresh stays visible but is disabled when there is no hierarchy or no root collection.
		/// </summary>
		public void UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			switch (command.Name)
			{
				case "NewFolder":
					CodeSnippetCollection collection = hierarchyControl.GetSelectedNode() as CodeSnippetCollection;
					command.Visible = command.Enabled = collection != null && collection.Validate();
					break;
				case "InsertIntoDocument":
					CodeSnippetNode snippetNode = hierarchyControl.GetSelectedNode() as CodeSnippetNode;
					command.Visible = command.Enabled = snippetNode != null && snippetNode.Validate();
					break;
				case "TogglePreview":
					command.Visible = command.Enabled = true;
					command.Checked = !splitContainer.Collapsed;
					break;
				case "Refresh":
					CodeSnippetHierarchy hierarchy = CurrentHierarchy;
					command.Enabled = hierarchy != null && hierarchy.RootSnippetCollection.Exists;
					command.Visible = true;
					break;
			}
		}

		/// <summary>
		/// Expects UpdateCommand to have enabled the command. NewFolder casts the selected node to
		/// a collection, and InsertIntoDocument takes its node from the command instance rather
		/// than the selection.
		/// </summary>
		public void InvokeCommand(ICommand command, ref CommandStatus status, object instance)
		{
			switch (command.Name)
			{
				case "NewFolder":
					((CodeSnippetCollection)hierarchyControl.GetSelectedNode()).AddNewFolder();
					break;
				case "InsertIntoDocument":
					InsertIntoDocument(CastNode<CodeSnippetNode>(instance));
					break;
				case "TogglePreview":
					TogglePreview(true);
					break;
				case "Refresh":
					this.RefreshHierarchy();
					break;
			}
		}
		#endregion

		#region Designer generated code

		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
			this.hierarchyControl = new Devart.SytaTor.UI.Tree.HierarchyControl();
			this.barManager = new DevExpress.XtraBars.BarManager();
			this.toolBar = new DevExpress.XtraBars.Bar();
			this.btRefresh = new DevExpress.XtraBars.BarButtonItem();
			this.btDelete = new DevExpress.XtraBars.BarButtonItem();
			this.btNewFolder = new DevExpress.XtraBars.BarButtonItem();
			this.btPreview = new DevExpress.XtraBars.BarButtonItem();
			this.btSnippetManager = new DevExpress.XtraBars.BarButtonItem();
			this.cbLanguageSelector = new DevExpress.XtraBars.BarEditItem();
			this.barAndDockingController = new Devart.Shell.Controls.StyledBarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.previewControl = new DevExpress.XtraEditors.PanelControl();
			this.lblPreview = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();
			// 
			// hierarchyControl
			// 
			this.hierarchyControl.AllowDefaultAction = false;
			this.hierarchyControl.AllowDrop = true;
			this.hierarchyControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			this.hierarchyControl.LabelEdit = true;
			this.hierarchyControl.Location = new System.Drawing.Point(0, 0);
			this.hierarchyControl.Name = "hierarchyControl";
			this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.SelectCurrent;
			this.hierarchyControl.TabIndex = 0;
			this.hierarchyControl.NodeDoubleClick += new System.EventHandler<Devart.Shell.NodeEventArgs>(this.hierarchyControl_NodeDoubleClick);
			// 
			// previewControl
			// 
			this.previewControl.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);
			this.previewControl.Controls.Add(this.lblPreview);
			this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.previewControl.Name = "previewControl";
			this.previewControl.TabIndex = 2;
			this.previewControl.TabStop = true;
			// 
			// splitContainer
			// 
			this.splitContainer.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Horizontal = false;
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
			this.splitContainer.Panel1.MinSize = 30;
			this.splitContainer.Panel2.Controls.Add(this.previewControl);
			this.splitContainer.Panel2.MinSize = 30;
			this.splitContainer.SplitterMoved += new System.EventHandler(this.splitContainer_SplitterMoved);
			this.splitContainer.SplitGroupPanelCollapsed += new DevExpress.XtraEditors.SplitGroupPanelCollapsedEventHandler(this.splitContainer_SplitGroupPanelCollapsed);
			this.splitContainer.TabIndex = 1;
			// 
			// lblPreview
			// 
			this.lblPreview.AutoSize = false;
			this.lblPreview.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
			this.lblPreview.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.lblPreview.Text = "Select code snippet to preview.";
			// 
			// barManager
			// 
			this.barManager.AllowCustomization = false;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.AllowQuickCustomization = false;
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
			this.barManager.Controller = this.barAndDockingController;
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btRefresh,
            this.btDelete,
            this.btNewFolder,
            this.btPreview,
            this.btSnippetManager});
			this.barManager.MaxItemId = 6;
			// 
			// toolBar
			// 
			this.toolBar.BarName = "toolBar";
			this.toolBar.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
			this.toolBar.DockCol = 0;
			this.toolBar.DockRow = 0;
			this.toolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.toolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDelete),
            new DevExpress.XtraBars.LinkPersistInfo(this.btNewFolder),
            new DevExpress.XtraBars.LinkPersistInfo(this.btPreview),
            new DevExpress.XtraBars.LinkPersistInfo(this.btSnippetManager)});
			this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DisableCustomization = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.UseWholeRow = true;
			// 
			// btRefresh
			// 
			this.btRefresh.Enabled = false;
			this.btRefresh.Id = 1;
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRefresh_Click);
			this.btRefresh.Hint = "Refresh";
			// 
			// btDelete
			// 
			this.btDelete.Enabled = false;
			this.btDelete.Id = 2;
			this.btDelete.Name = "btDelete";
			this.btDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btDelete_Click);
			this.btDelete.Hint = "Delete";
			// 
			// btNewFolder
			// 
			this.btNewFolder.Enabled = false;
			this.btNewFolder.Id = 3;
			this.btNewFolder.Name = "btNewFolder";
			this.btNewFolder.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btNewFolder_Click);
			this.btNewFolder.Hint = "New Folder";
			// 
			// btPreview
			// 
			this.btPreview.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btPreview.Enabled = true;
			this.btPreview.Id = 4;
			this.btPreview.Name = "btPreview";
			this.btPreview.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btPreview_ItemClick);
			this.btPreview.Hint = "Toggle preview";
			// 
			// btSnippetManager
			// 
			this.btSnippetManager.Enabled = true;
			this.btSnippetManager.Id = 5;
			this.btSnippetManager.Name = "btSnippetManager";
			this.btSnippetManager.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btSnippetManager_ItemClick);
			this.btSnippetManager.Hint = "Open Snippets Manager";
			// 
			// cbLanguageSelector
			// 
			this.cbLanguageSelector.Width = 100;
			this.cbLanguageSelector.Name = "edChooseLanguage";
			this.cbLanguageSelector.PaintStyle = DevExpress.XtraBars.BarItemPaintStyle.Standard;
			this.cbLanguageSelector.Hint = "Snippet provider";
			// 
			// CodeSnippetsControl
			// 
			this.Controls.Add(this.splitContainer);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "CodeSnippetsControl";
			this.Size = new System.Drawing.Size(262, 427);
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Replaces the designer's default texts with resource strings, so it must run after
		/// InitializeComponent.
		/// </summary>
		private void InitializeStrings()
		{
			this.lblPreview.Text = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
			this.btRefresh.Hint = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_btRefresh_Hint;
			this.btDelete.Hint = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_btDelete_Hint;
			this.btNewFolder.Hint = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_btNewFolder_Hint;
			this.btPreview.Hint = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_btPreview_Hint;
			this.btSnippetManager.Hint = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_btSnippetManager_Hint;
			this.cbLanguageSelector.Hint = Devart.SytaTor.ZalbeLiaRes.CodeSnippetsControl_cbLanguageSelector_Hint;
		}

		#endregion

		#region Private fields

		private System.ComponentModel.IContainer components;
		private DevExpress.XtraEditors.SplitContainerControl splitContainer;
		/// <summary>
		/// Clones of the service hierarchies, owned by this control and cleared on dispose.
		/// </summary>
		private List<CodeSnippetHierarchy> hierarchies = new List<CodeSnippetHierarchy>();
		/// <summary>
		/// Node from the previous selection change, used to skip duplicate notifications and passed
		/// to the snippet manager.
		/// </summary>
		private INode lastSelectedNode;
		private CodeSnippetService snippetService;
		private ICodeEditor previewEditor;
		private IZalbeLiaWindowHostHelper adapterHelper;
		/// <summary>
		/// True only while a merge with the service is running. It suppresses merges triggered by
		/// that merge's own events.
		/// </summary>
		private bool isMerging;
		private bool disposed;
		/// <summary>
		/// Splitter position as a whole percentage of the container height, loaded from and saved
		/// to the options.
		/// </summary>
		private int splitterDistanceRatio;
		private Devart.SytaTor.UI.Tree.HierarchyControl hierarchyControl;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.Bar toolBar;
		private DevExpress.XtraBars.BarButtonItem btRefresh;
		private DevExpress.XtraBars.BarButtonItem btDelete;
		private DevExpress.XtraBars.BarButtonItem btNewFolder;
		private DevExpress.XtraBars.BarButtonItem btPreview;
		private DevExpress.XtraBars.BarButtonItem btSnippetManager;
		private DevExpress.XtraBars.BarManager barManager;
		private Devart.Shell.Controls.StyledBarAndDockingController barAndDockingController;
		private DevExpress.XtraBars.BarEditItem cbLanguageSelector;
		private DevExpress.XtraEditors.PanelControl previewControl;
		private DevExpress.XtraEditors.LabelControl lblPreview;

		#endregion
	}
}

/*
 * Shows a tool window that lists code snippets as a tree, previews the selected snippet in a
 * read-only code editor and inserts snippets into documents. The constructor copies every snippet
 * hierarchy from the registry service, puts one of them into the tree and subscribes to service,
 * tree and document events. When more than one hierarchy exists, a toolbar combo box picks the
 * active one and follows the language of the active editor. Tree edits flow back to the service
 * through RefreshSelectedCachedHierarchy, guarded by isComboBoxChanging so that the resulting
 * service events are not handled again. Toolbar clicks and shell commands (UpdateCommand,
 * InvokeCommand) share the same refresh, preview and insert helpers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.LanguageService;
using App.Snippets.Tree;
using CodeSnippets2;
using SnippetRegistry;
using ZalbeLiaEnvironment;


namespace CodeSnippets
{
	/// <summary>
	/// Tool window control that hosts the snippet tree above a collapsible preview pane, exposes
	/// toolbar buttons and answers the shell commands NewFolder, Refresh, TogglePreview and
	/// InsertIntoDocument.
	/// </summary>
	internal sealed class CodeSnippetsControl : ToolWindowControl, CommandTargets.ICodeSnippetsView, ICommandTarget
	{
		private IContainer components;
        private HierarchyControl hierarchyControl;
		private BarDockControl barDockControlTop;
		private BarDockControl barDockControlBottom;
		private BarDockControl barDockControlRight;
		private BarDockControl barDockControlLeft;
		private Bar toolBar;
		private BarButtonItem btRefresh;
		private BarButtonItem btDelete;
		private BarButtonItem btNewFolder;
		private BarButtonItem btPreview;
		private BarButtonItem btSnippetManager;
		private BarManager barManager1;
		private BarAndDockingController barAndDockingController1;
		private BarEditItem edChooseLanguage;
		private SplitContainerControl splitContainer;
		private PanelControl previewControl;
		private LabelControl lblPreview;
		private ICodeEditor codeEdit;
		/// <summary>
		/// Last node handled by hierarchyControlSelectionChanged; it is compared with the new first
		/// selection so repeated notifications for the same node are ignored, and it is passed to
		/// the snippet manager command.
		/// </summary>
		private INode selectedNode;
		/// <summary>
		/// True while RefreshSelectedCachedHierarchy pushes a hierarchy to the service; the service
		/// and node event handlers check it and skip their own update during that call.
		/// </summary>
		private bool isComboBoxChanging;
		/// <summary>
		/// Set once the disposing branch of Dispose has run, so a second Dispose call does not
		/// unsubscribe or dispose members again.
		/// </summary>
		private bool isDisposed;
		/// <summary>
		/// Copies made with Clone of the service's hierarchies; the tree, the combo box and the
		/// event subscriptions all work on these copies rather than on the service's own objects.
		/// </summary>
		private List<SnippetHierarchy> cachedHierarchies = new List<SnippetHierarchy>();

		private SnippetRegistryService snippetService;
		/// <summary>
		/// Created lazily by InvokeRefreshDropdown for the current provider; disposed and cleared
		/// when the language changes or the control is disposed.
		/// </summary>
		private IZalbeLiaWindowHostHelper adapterHelper;
		/// <summary>
		/// Height of the upper tree panel as a whole percentage of the split container height, read
		/// from the provider options and written back on Dispose.
		/// </summary>
		private int splitterDistanceRatio;

		public CodeSnippetsControl()
		{
			// The cast assumes the registered ICodeSnippetService is a SnippetRegistryService,
			// because Hierarchies, HierarchyChanged and UpdateHierarchy come from that class.
			snippetService = (SnippetRegistryService)ServiceManager.GetService<ICodeSnippetService>();
			InitializeComponent();
			// Runs after InitializeComponent so the localized hints and label text replace the
			// designer defaults.
			InitializeLocalization();
            HelpKeyword = Devart.Shell.Common.CommonHelpKeywords.CodeTemplates;
            InitializeControls();

			// Cloning must happen before SubscribeToEvents, which attaches node handlers to every
			// entry of cachedHierarchies.
			foreach(SnippetHierarchy hier in snippetService.Hierarchies)
				cachedHierarchies.Add((SnippetHierarchy)hier.Clone());

            SnippetHierarchy selectedHierarchy = null;
            bool isPreviewShowed = false;
            // With no hierarchies the tree stays empty, the buttons keep their designer-disabled
            // state, isPreviewShowed stays false and the ratio stays 0.
            if (cachedHierarchies.Count > 0)
            {
                selectedHierarchy = cachedHierarchies[0];
                // The combo box exists only when there is a choice; with a single hierarchy
                // GetSelectedHierarchy returns it directly without reading edChooseLanguage.
                if (cachedHierarchies.Count > 1)
                {
                    CreateComboBox();
                    // Starts on the hierarchy whose provider matches the active editor's language,
                    // or on the first one if none matches.
                    selectedHierarchy = InternalGetSelectedHierarchy();
                    edChooseLanguage.EditValue = selectedHierarchy;
                }

                hierarchyControl.AddHierarchy(selectedHierarchy);

                // Refresh and New Folder need an existing root folder on disk; Delete needs a
                // selected node.
                if (selectedHierarchy.GetRootFolder().Exists)
                    btNewFolder.Enabled = btRefresh.Enabled = true;
                if (hierarchyControl.SelectedNodes.Count > 0)
                    btDelete.Enabled = true;

                // Preview visibility and splitter ratio are read from the option group of the
                // selected hierarchy's provider.
                IOptionGroup options = ServiceManager.GetContainer(selectedHierarchy.ProviderId).Resolve<IZalbeLiaFactory>().Options;
                isPreviewShowed = (bool)options.GetValue("ShowSnippetPreview");
                splitterDistanceRatio = (int)options.GetValue("CodeSnippetsSplitterDistanceRatio");
            }

            barManager1.Images = ServiceManager.Images.ImageList;
            btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(53);
            btDelete.ImageIndex = ServiceManager.Images.GetImageIndex(9);
            btNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(41);
            btPreview.ImageIndex = ServiceManager.Images.GetImageIndex(803);
            btSnippetManager.ImageIndex = ServiceManager.Images.GetImageIndex(800);
            // The split container starts expanded, so the button starts pressed to match it.
            btPreview.Down = true;
            // Keeps the label beneath the preview editor inside previewControl.
            lblPreview.SendToBack();

			// Passing false collapses the pane without writing ShowSnippetPreview back to the
			// options.
			if (!isPreviewShowed)
				InvokeTogglePreview(false); 
			
            SubscribeToEvents(true);
        }

        /// <summary>
        /// Builds the selector at runtime, since the designer code does not link edChooseLanguage
        /// to any bar. The items are the cached hierarchies themselves, so EditValue is always a
        /// SnippetHierarchy, and DisableTextEditor allows picking from the list only.
        /// </summary>
        private void CreateComboBox()
        {
            RepositoryItemComboBox comboEdit = new RepositoryItemComboBox();
            comboEdit.TextEditStyle = TextEditStyles.DisableTextEditor;
            comboEdit.Items.AddRange(cachedHierarchies);
            barManager1.Items.Add(this.edChooseLanguage);
            this.barManager1.RepositoryItems.Add(comboEdit);
            this.toolBar.LinksPersistInfo.Add(new LinkPersistInfo(this.edChooseLanguage));
            edChooseLanguage.Edit = comboEdit;
        }

        /// <summary>
        /// Re-applies the stored percentage to the new height, but only when the resulting position
        /// leaves both panels above their 30-pixel MinSize. Example: ratio 40 and height 500 give
        /// 200, which lies between 30 and 470, so the splitter moves to 200.
        /// </summary>
        protected override void OnSizeChanged(EventArgs e)
        {
            int distance = SplitterDistance;
            if (distance > splitContainer.Panel1.MinSize && distance < splitContainer.Height - splitContainer.Panel2.MinSize)
                splitContainer.SplitterPosition = distance;
            base.OnSizeChanged(e);
        }

        /// <summary>
        /// Pass true once from the constructor and false from Dispose; both paths must cover the
        /// same hierarchies, so cachedHierarchies is cleared only after unsubscribing.
        /// </summary>
        private void SubscribeToEvents(bool subscribe)
        {
            if (subscribe)
            {
                MessageBrokerHost.GetInstance().Register(this);
                snippetService.HierarchyChanged += ServiceHierarchyChanged;
                hierarchyControl.SelectionChanged += hierarchyControlSelectionChanged;
                // Combo and active-document handlers are needed only when a combo box was created.
                if (cachedHierarchies.Count > 1)
                {
                    edChooseLanguage.EditValueChanged += edChooseLanguage_EditValueChanged;
                    ServiceManager.Documents.DocumentActivated += DocumentActivated;
                    ServiceManager.Windows.WindowActiveViewChanged += ActiveViewChanged;
                }
            }
            else
            {
                MessageBrokerHost.GetInstance().Unregister(this);
                snippetService.HierarchyChanged -= ServiceHierarchyChanged;
                if (cachedHierarchies.Count > 1)
                {
                    // TryGetService is used here so that a document or window service that is no
                    // longer available is skipped instead of failing during disposal.
                    IDocumentService documents = ServiceManager.TryGetService<IDocumentService>();
                    if (documents != null)
                        documents.DocumentActivated -= DocumentActivated;
                    IWindowService windows = ServiceManager.TryGetService<IWindowService>();
                    if (windows != null)
                        windows.WindowActiveViewChanged -= ActiveViewChanged;
                }
            }

            foreach (SnippetHierarchy hierarchy in cachedHierarchies)
            {
                if (subscribe)
                {
                    // Add, delete and move all resync the hierarchy with the service; a content
                    // change also refreshes the preview through HierarchyChanged.
                    hierarchy.NodeAdded += RefreshHierarchyHandler;
                    hierarchy.NodeDeleted += RefreshHierarchyHandler;
                    hierarchy.NodeMoved += RefreshHierarchyHandler;
                    hierarchy.NodeChanged += HierarchyChanged;
                }
                else
                {
                    hierarchy.NodeAdded -= RefreshHierarchyHandler;
                    hierarchy.NodeDeleted -= RefreshHierarchyHandler;
                    hierarchy.NodeMoved -= RefreshHierarchyHandler;
                    hierarchy.NodeChanged -= HierarchyChanged;
                }
            }
        }

        /// <summary>
        /// The preview editor is read-only with undo, outlining, gutter and split turned off, and
        /// stays hidden until ShowPreview displays a valid snippet, so the label behind it shows
        /// instead.
        /// </summary>
        private void InitializeControls()
        {
            //Code editor for preview
            codeEdit = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(TextEditorType.Source);
            codeEdit.ReadOnly = true;
            codeEdit.SetProperty("AllowUndo", false);
            codeEdit.SetProperty("AllowOutlining", false);
            codeEdit.SetProperty("GutterVisible", false);
            codeEdit.SetProperty("AllowSplit", false);
            (codeEdit as Control).Dock = DockStyle.Fill;
            (codeEdit as Control).Parent = previewControl;
            (codeEdit as Control).Visible = false;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && !isDisposed)
            {
                SubscribeToEvents(false);
				// Persists the current splitter percentage before the option source is torn down.
				ZalbeLiaOptionGroup.CodeSnippetsSplitterDistanceRatio = splitterDistanceRatio;
                if (barManager1 != null)
                {
                    barManager1.Dispose();
                    barManager1 = null;
                }
                if (components != null)
                   components.Dispose();
                if (adapterHelper != null)
                {
                    adapterHelper.Dispose();
                    adapterHelper = null;
                }
                cachedHierarchies.Clear();
                isDisposed = true;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Returns the only hierarchy when there is one, the combo value when there are several,
        /// and null when there are none.
        /// </summary>
        private SnippetHierarchy GetSelectedHierarchy()
        {
            if (cachedHierarchies.Count == 1)
                return cachedHierarchies[0];
            if (cachedHierarchies.Count > 0)
                return edChooseLanguage.EditValue as SnippetHierarchy;
            return null;
        }

        public override string ShortcutContext
        {
            get { return "CodeSnippets"; }
        }
        /// <summary>
        /// Converts between pixels and the stored percentage with integer math. Example: setting
        /// 199 with height 500 stores 199*100/500 = 39, and reading back gives 39*500/100 = 195, so
        /// small rounding drift is expected.
        /// </summary>
        private int SplitterDistance
        {
            get { return this.splitterDistanceRatio * splitContainer.Height / 100; }
            set { this.splitterDistanceRatio = value * 100 / splitContainer.Height; }
        }

        /// <summary>
        /// Changes the visibility of the Preview pane.
        /// </summary>
        private void InvokeTogglePreview(bool change)
        {
            // Flips the current state instead of setting it, so each call toggles; the constructor
            // relies on this to collapse an initially expanded pane.
            splitContainer.Collapsed = !splitContainer.Collapsed;
			bool isPreviewShown = !splitContainer.Collapsed;
            btPreview.Down = isPreviewShown;
            if (isPreviewShown)
                ShowPreview();
            // Only user-triggered toggles (change true) are saved as the ShowSnippetPreview
            // option.
            if (change)
                ZalbeLiaOptionGroup.ShowSnippetPreview = isPreviewShown;
        }

        /// <summary>
        /// Applies current layout.
        /// </summary>
        private void ApplyLayout(IVisualStyleService visualStyle)
        {
            MiscUtils.SetToolWindowControlLayout(this, this.splitContainer);
            this.previewControl.BackColor = visualStyle.GetColor(SkinColors.AnotherBackground);
        }

        /// <summary>
        /// This builds a fresh source in the selected provider's language for the preview editor.
        /// The window host helper and its adapter are created once per selected language and are
        /// kept across later sources of that language.
        /// </summary>
        private void InvokeRefreshDropdown()
        {
            try
            {
                // A new source is created on each call, but the window host helper and its adapter
                // are created only while adapterHelper is null.
                IIocContainer container = ServiceManager.GetContainer(GetSelectedHierarchy().ProviderId);
                codeEdit.Source = container.ResolveLanguage().CreateSource();
                codeEdit.Source.Moniker = "{585697F3-7443-4b62-B302-798264C41CEE}";
                if (this.adapterHelper == null)
                {
                    ZalbeLiaEnvironment2 connection = new ZalbeLiaEnvironment2(codeEdit, GetSelectedHierarchy().ProviderId);
                    this.adapterHelper = container.Resolve<IZalbeLiaWindowHostHelper>(new object[] { codeEdit, connection, null });
                    this.adapterHelper.CreateAdapter(null);
                }
            }
            catch (NotSupportedException e)
            {
                Tracer.WriteException(e);
                codeEdit.Source = null;
            }
        }

	    /// <summary>
	    /// Null snippets are ignored; the editor source is built on first use, and the snippet is
	    /// inserted only once an adapter exists.
	    /// </summary>
	    private void InsertSnippetIntoPreview(CodeSnippet snippet)
		{
			if (snippet == null)
				return;

			if (codeEdit.Source == null)
				InvokeRefreshDropdown();

            if (adapterHelper != null && adapterHelper.Adapter != null)
                adapterHelper.Adapter.InsertSnippet(snippet);
        }

        /// <summary>
        /// Displays the selected snippet in the Preview pane.
        /// </summary>
        private void ShowPreview()
        {
            // ReadOnly is false only while this method is running, so the check also stops a
            // nested call from re-entering during the insert.
            if (splitContainer.Collapsed || !codeEdit.ReadOnly)
                return;

            // The editor must be writable for Text to be cleared and the snippet inserted; the
            // finally block restores ReadOnly even if insertion throws.
            codeEdit.ReadOnly = false;
            try
            {
                codeEdit.Text = "";
                SnippetNode node = hierarchyControl.GetSelectedNode() as SnippetNode;
                Control ctrl = codeEdit as Control;
                if (node != null && node.Snippet != null)
                {
                    // Invalid snippets show a formatted message with the snippet title instead of
                    // the editor; a folder or empty selection shows the default hint text.
                    if (node.IsValid())
                    {
                        ctrl.SuspendLayout();
                        InsertSnippetIntoPreview(node.Snippet);
                        codeEdit.SetProperty("ScrollBars", Devart.Shell.ScrollBars.Both);
                        ctrl.ResumeLayout();
                        ctrl.Visible = true;
                        codeEdit.CaretPosition = Point.Empty;
                    }
                    else
                    {
                        lblPreview.Text = string.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.InvalidSnippet, node.Snippet.Title);
                        ctrl.Visible = false;
                    }
                }
                else
                {
                    lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
                    ctrl.Visible = false;
                }
            }
            finally
            {
                codeEdit.ReadOnly = true;
            }
        }

        /// <summary>
        /// Linear search by provider id; returns null when no cached hierarchy has that provider.
        /// </summary>
        private SnippetHierarchy GetCachedHierarchy(Guid providerId)
        {
            foreach (SnippetHierarchy hierarchy in cachedHierarchies)
                if (hierarchy.ProviderId == providerId)
                    return hierarchy;
            return null;
        }

        /// <summary>
        /// Requires at least one cached hierarchy because it falls back to cachedHierarchies[0].
        /// The active document's view must be an ICodeEditor with a source; its language Id is then
        /// matched against the hierarchies' ProviderId values.
        /// </summary>
        private SnippetHierarchy InternalGetSelectedHierarchy()
        {
            SnippetHierarchy activeHierarchy = null;
            IDocument document = ServiceManager.Documents.ActiveDocument;
            ICodeEditor editor = document != null ? document.Window.ActiveView.Control as ICodeEditor : null;
            if (editor != null && editor.Source != null)
                activeHierarchy = GetCachedHierarchy(editor.Source.Language.Id);
            return activeHierarchy ?? cachedHierarchies[0];
        }

        /// <summary>
        /// Recomputes toolbar button states from the current hierarchy, selection and preview
        /// state; with no hierarchy every editing button is disabled.
        /// </summary>
        private void RefreshCommandExecute()
        {
            if (GetSelectedHierarchy() == null)
            {
                btNewFolder.Enabled = btDelete.Enabled = btRefresh.Enabled = false;
                return;
            }
            // Refresh and New Folder are enabled only while the root folder exists.
            btNewFolder.Enabled = btRefresh.Enabled = GetSelectedHierarchy().GetRootFolder().Exists;
            btDelete.Enabled = hierarchyControl.SelectedNodes.Count > 0;
			btPreview.Down = !splitContainer.Collapsed;
        }

        /// <summary>
        /// The flag is set around UpdateHierarchy so the HierarchyChanged and node events it raises
        /// are not fed back into another update; finally clears it even when the update throws.
        /// </summary>
        private void RefreshSelectedCachedHierarchy(SnippetHierarchy hierarchy, bool completeRefresh)
        {
            try
            {
                isComboBoxChanging = true;
                snippetService.UpdateHierarchy(hierarchy, completeRefresh);
            }
            finally
            {
                isComboBoxChanging = false;
            }
        }

        /// <summary>
        /// Starts a refresh on the hierarchy copy, then pushes it to the service as a partial
        /// update (completeRefresh false).
        /// </summary>
        private void RefreshHierarchy()
        {
            SnippetHierarchy hierarchy = GetSelectedHierarchy();
            hierarchy.StartRefresh(null);
            RefreshSelectedCachedHierarchy(hierarchy, false);
        }

        /// <summary>
        /// Keeps the combo box following the language of the newly active document; setting
        /// EditValue triggers edChooseLanguage_EditValueChanged.
        /// </summary>
        private void DocumentActivated(IDocument document)
        {
            edChooseLanguage.EditValue = InternalGetSelectedHierarchy();
        }

        private void ActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
        {
            edChooseLanguage.EditValue = InternalGetSelectedHierarchy();
        }

        /// <summary>
        /// Inserts into a document only when it implements ICodeSnippetTarget, then activates its
        /// window so focus moves to the inserted text.
        /// </summary>
        private void InsertIntoActiveDocument(SnippetNode node)
        {
            IDocument document = GetOrCreateTargetDocument();
            if (document != null)
            {
                ICodeSnippetTarget snippet = document as ICodeSnippetTarget;
                if (snippet != null)
                {
                    snippet.InsertSnippet(node.Snippet);
                    document.Window.Activate();
                }
            }
        }

        /// <summary>
        /// Reuses the active document only when it comes from the selected provider's editor
        /// factory and its active view is an editable code editor with a source; otherwise it
        /// creates a new Code document with a generated moniker and opens a window for it. May
        /// return null if creation fails.
        /// </summary>
        public IDocument GetOrCreateTargetDocument()
        {
            IIocContainer container = ServiceManager.GetContainer(GetSelectedHierarchy().ProviderId);
            IDocument doc = ServiceManager.Documents.ActiveDocument;

            IDatabaseProviderObjectFactory factory = container.Resolve<IDatabaseProviderObjectFactory>();
            ICodeEditor editor = null;
            if (doc != null && (doc.EditorFactoryId == factory.EditorFactoryId) && (doc.Window != null) && (doc.Window.ActiveView != null))
            {
                editor = doc.Window.ActiveView.Control as ICodeEditor;
            }
            if (editor == null || editor.ReadOnly || editor.Source == null)
            {
                doc = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Text"), "Code", factory.EditorFactoryId, true, null, null, null);
                if (doc != null)
                {
                    ServiceManager.Windows.CreateDocumentWindow(doc);
                }
            }
            return doc;
        }

        /// <summary>
        /// Accepts either the object itself or a collection; for a collection the first element is
        /// cast to T. Anything else yields default(T), which is null for node types.
        /// </summary>
        private T CastSelectedObject<T>(object selectedObject)
        {
            if (selectedObject is T)
                return (T)selectedObject;
            IEnumerable collection = selectedObject as IEnumerable;
            if (collection != null)
            {
                IEnumerator enumerator = collection.GetEnumerator();
                enumerator.Reset();
                enumerator.MoveNext();
                return (T)enumerator.Current;
            }
            return default(T);
        }

        protected override ICommandTarget ActiveCommandTarget
        {
            // Commands are routed to whichever child control currently has focus inside the split
            // container.
            get { return splitContainer.GetContainerControl().ActiveControl as ICommandTarget; }
        }

        private void nodeDoubleClick(object sender, NodeEventArgs e)
        {
            SnippetNode node = e.Node as SnippetNode;
            if (node != null)
                InsertIntoActiveDocument(node);
        }

        /// <summary>
        /// Service-side changes trigger a complete refresh of the matching cached copy, unless this
        /// control is itself the one updating the service.
        /// </summary>
        private void ServiceHierarchyChanged(object sender, EventArgs<SnippetHierarchy> e)
        {
            if (!isComboBoxChanging)
                RefreshSelectedCachedHierarchy(GetCachedHierarchy(e.Value.ProviderId), true);
        }

        /// <summary>
        /// Without a hierarchy the click only updates button states.
        /// </summary>
        private void refreshItemClick(object sender, ItemClickEventArgs e)
        {
            if (GetSelectedHierarchy() != null)
                RefreshHierarchy();
            else
                RefreshCommandExecute();
        }

        /// <summary>
        /// Deletes the first selected node, then recomputes the button states for the new
        /// selection.
        /// </summary>
        private void deleteItemClick(object sender, ItemClickEventArgs e)
        {
            INode selected = hierarchyControl.SelectedNodes.Count > 0 ? hierarchyControl.SelectedNodes[0] : null;
            if (selected != null)
            {
                hierarchyControl.DeleteNode(selected);
                RefreshCommandExecute();
            }
        }

        /// <summary>
        /// A snippet node is replaced by its parent folder so the new folder goes beside it; with
        /// nothing selected the root folder of the current hierarchy is used.
        /// </summary>
        private void newFolderItemClick(object sender, ItemClickEventArgs e)
        {
            if (GetSelectedHierarchy() == null)
            {
                RefreshCommandExecute();
                return;
            }

            INode selected = null;
            if (hierarchyControl.SelectedNodes.Count > 0)
                selected = hierarchyControl.SelectedNodes[0];

            if (selected != null)
            {
                if (selected is SnippetNode)
                    selected = selected.ParentNode;
            }
            else
                selected = GetSelectedHierarchy().GetRootFolder();

            ((SnippetFolderNode)selected).AddNewFolder();
        }

        private void TogglePreviewClick(object sender, ItemClickEventArgs e)
        {
            InvokeTogglePreview(true);
        }

		private void snippetManagerItemClick(object sender, ItemClickEventArgs e)
		{
            // selectedNode is passed as the command parameter so the manager can open at the
            // current tree selection.
            ServiceManager.Commands.InvokeCommand("SnippetManager", "CodeSnippets", selectedNode);
		}

        /// <summary>
        /// Acts only when the first selected node actually changes. The window's SelectedObject
        /// receives the node's BrowseObject for the property display, and selectedNode is updated
        /// last so the comparison uses the previous node until the refresh and preview are done.
        /// </summary>
        private void hierarchyControlSelectionChanged(object sender, EventArgs e)
        {
            INode newNode = null;
            if (hierarchyControl.SelectedNodes.Count > 0)
                newNode = hierarchyControl.SelectedNodes[0];
            if (selectedNode != newNode)
            {
                ((ISelectedObjectsContainer)Window).SelectedObject = newNode == null ? null : newNode.BrowseObject;
                RefreshCommandExecute();
                ShowPreview();
                selectedNode = newNode;
            }
        }

        /// <summary>
        /// The preview is redrawn only when the changed node is the one selected; the hierarchy is
        /// resynced in every case.
        /// </summary>
        private void HierarchyChanged(object sender, NodeEventArgs e)
        {
			if (e.Node == hierarchyControl.GetSelectedNode())
				ShowPreview();
			RefreshHierarchyHandler(sender as SnippetHierarchy);
        }

        /// <summary>
        /// Switching provider rebuilds the tree with the new hierarchy. The adapter is bound to the
        /// previous provider's editor connection, so it is disposed and the source cleared, letting
        /// the next preview create both for the new language.
        /// </summary>
        void edChooseLanguage_EditValueChanged(object sender, EventArgs e)
        {
            hierarchyControl.ClearHierarchies();
            if (adapterHelper != null)
            {
                adapterHelper.Dispose();
                adapterHelper = null;
            }
            codeEdit.Source = null;
            hierarchyControl.AddHierarchy((SnippetHierarchy)edChooseLanguage.EditValue);
            RefreshCommandExecute();
        }

        /// <summary>
        /// Adapter with a loose signature so one handler can serve the add, delete and move events.
        /// </summary>
        private void RefreshHierarchyHandler(object sender, object e)
        {
            RefreshHierarchyHandler(sender as SnippetHierarchy);
        }

        private void RefreshHierarchyHandler(SnippetHierarchy hierarchy)
        {
            if (!isComboBoxChanging)
                RefreshSelectedCachedHierarchy(hierarchy, false);
        }

        /// <summary>
        /// Only moves made while the split container has focus are recorded as the new ratio; other
        /// position changes leave splitterDistanceRatio as it is.
        /// </summary>
        private void splitContainer_SplitterMoved(object sender, EventArgs e)
        {
            if (splitContainer.Focused)
                SplitterDistance = splitContainer.SplitterPosition;
        }

        /// <summary>
        /// Keeps the toggle button in step when the pane is collapsed or expanded from the splitter
        /// itself.
        /// </summary>
        private void splitContainer_Collapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
        {
            btPreview.Down = !splitContainer.Collapsed;
        }

        public bool IsAvaliable
        {
            // True only while the window is on screen and the snippet tree has keyboard focus.
            get { return IsOnScreen && hierarchyControl.Focused; }
        }

        /// <summary>
        /// Sets visibility and enabled state for each supported command; names not listed leave the
        /// command unchanged. NewFolder needs a selected folder that exists on disk, and
        /// InsertIntoDocument needs a selected valid snippet.
        /// </summary>
        public void UpdateCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            switch (command.Name)
            {
                case "NewFolder":
                    SnippetFolderNode folderNode = hierarchyControl.GetSelectedNode() as SnippetFolderNode;
                    command.Visible = command.Enabled = (folderNode != null && folderNode.CheckFolderExists());
                    break;
                case "Refresh":
                    SnippetHierarchy cachedHierarchy = GetSelectedHierarchy();
                    command.Enabled = cachedHierarchy != null && cachedHierarchy.GetRootFolder().Exists;
                    command.Visible = true;
                    break;
                case "TogglePreview":
                    command.Visible = command.Enabled = true;
                    command.Checked = !splitContainer.Collapsed;
                    break;
                case "InsertIntoDocument":
                    SnippetNode node = hierarchyControl.GetSelectedNode() as SnippetNode;
                    command.Visible = command.Enabled = (node != null && node.IsValid());
                    break;
            }
        }

        /// <summary>
        /// Runs the supported commands; InsertIntoDocument takes its node from the command
        /// parameter rather than from the tree selection.
        /// </summary>
        public void InvokeCommand(ICommand command, ref CommandStatus status, object parameter)
        {
            switch (command.Name)
            {
                case "Refresh":
                    RefreshHierarchy();
                    break;
                case "TogglePreview":
                    InvokeTogglePreview(true);
                    break;
                case "InsertIntoDocument":
                    SnippetNode selectionNode = CastSelectedObject<SnippetNode>(parameter);
                    InsertIntoActiveDocument(selectionNode);
                    break;
                case "NewFolder":
                    ((SnippetFolderNode)hierarchyControl.GetSelectedNode()).AddNewFolder();
                    break;
            }
        }

        #region Component Designer generated code

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
			this.components = new System.ComponentModel.Container();
			this.splitContainer = new DevExpress.XtraEditors.SplitContainerControl();
			this.hierarchyControl = new Devart.Shell.Controls.HierarchyControl();
			this.barManager1 = new DevExpress.XtraBars.BarManager();
			this.toolBar = new DevExpress.XtraBars.Bar();
			this.btRefresh = new DevExpress.XtraBars.BarButtonItem();
			this.btDelete = new DevExpress.XtraBars.BarButtonItem();
			this.btNewFolder = new DevExpress.XtraBars.BarButtonItem();
			this.btPreview = new DevExpress.XtraBars.BarButtonItem();
			this.btSnippetManager = new DevExpress.XtraBars.BarButtonItem();
			this.edChooseLanguage = new DevExpress.XtraBars.BarEditItem();
			this.barAndDockingController1 = new DevExpress.XtraBars.BarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.previewControl = new DevExpress.XtraEditors.PanelControl();
			this.lblPreview = new DevExpress.XtraEditors.LabelControl();
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).BeginInit();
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
			this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.One;
			this.hierarchyControl.LabelEdit = true;
			this.hierarchyControl.Location = new System.Drawing.Point(0, 0);
			this.hierarchyControl.Name = "hierarchyControl";
			this.hierarchyControl.TabIndex = 0;
			this.hierarchyControl.NodeDoubleClick += new System.EventHandler<Devart.Shell.NodeEventArgs>(this.nodeDoubleClick);
			// 
			// splitContainer
			// 
			this.splitContainer.CollapsePanel = DevExpress.XtraEditors.SplitCollapsePanel.Panel2;
			this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainer.Horizontal = false;
			this.splitContainer.Name = "splitContainer";
			// 
			// splitContainer.Panel1
			// 
			this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
			this.splitContainer.Panel1.MinSize = 30;
			// 
			// splitContainer.Panel2
			// 
			this.splitContainer.Panel2.Controls.Add(this.previewControl);
			this.splitContainer.Panel2.MinSize = 30;
			this.splitContainer.SplitterMoved += new System.EventHandler(this.splitContainer_SplitterMoved);
			this.splitContainer.SplitGroupPanelCollapsed += new DevExpress.XtraEditors.SplitGroupPanelCollapsedEventHandler(this.splitContainer_Collapsed);
			this.splitContainer.TabIndex = 1;
			// 
			// barManager1
			// 
			this.barManager1.AllowQuickCustomization = false;
			this.barManager1.AllowCustomization = false;
			this.barManager1.AllowShowToolbarsPopup = false;
			this.barManager1.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
            this.toolBar});
			this.barManager1.Controller = this.barAndDockingController1;
			this.barManager1.DockControls.Add(this.barDockControlTop);
			this.barManager1.DockControls.Add(this.barDockControlBottom);
			this.barManager1.DockControls.Add(this.barDockControlLeft);
			this.barManager1.DockControls.Add(this.barDockControlRight);
			this.barManager1.Form = this;
			this.barManager1.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btRefresh,
            this.btDelete,
            this.btNewFolder,
            this.btPreview,
            this.btSnippetManager});
			this.barManager1.MaxItemId = 6;
			this.barManager1.MenuAnimationType = DevExpress.XtraBars.AnimationType.None;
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
			this.btRefresh.Hint = "Refresh";
			this.btRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.refreshItemClick);
			// 
			// btDelete
			// 
			this.btDelete.Enabled = false;
			this.btDelete.Id = 2;
			this.btDelete.Name = "btDelete";
			this.btDelete.Hint = "Delete";
			this.btDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.deleteItemClick);
			// 
			// btNewFolder
			// 
			this.btNewFolder.Enabled = false;
			this.btNewFolder.Id = 3;
			this.btNewFolder.Name = "btNewFolder";
			this.btNewFolder.Hint = "New Folder";
			this.btNewFolder.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.newFolderItemClick);
			// 
			// btPreview
			// 
			this.btPreview.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
			this.btPreview.Enabled = true;
			this.btPreview.Id = 4;
			this.btPreview.Name = "btPreview";
			this.btPreview.Hint = "Toggle preview";
			this.btPreview.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.TogglePreviewClick);
			// 
			// btSnippetManager
			// 
			this.btSnippetManager.Enabled = true;
			this.btSnippetManager.Id = 5;
			this.btSnippetManager.Name = "btSnippetManager";
			this.btSnippetManager.Hint = "Open Snippets Manager";
			this.btSnippetManager.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.snippetManagerItemClick);
			// 
			// edChooseLanguage
			// 
			this.edChooseLanguage.Width = 100;
			this.edChooseLanguage.Name = "edChooseLanguage";
			this.edChooseLanguage.Hint = "Snippet provider";
			this.edChooseLanguage.PaintStyle = BarItemPaintStyle.Standard;
			// 
			// barAndDockingController1
			// 
			this.barAndDockingController1.PropertiesBar.AllowLinkLighting = false;
			this.barAndDockingController1.PropertiesBar.ScaleIcons = false;
			// 
			// previewControl
			// 
			this.previewControl.Name = "previewControl";
			this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.previewControl.TabIndex = 2;
			this.previewControl.TabStop = true;
			this.previewControl.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, System.Drawing.SystemColors.Control);

			this.previewControl.Controls.Add(this.lblPreview);
			// 
			// lblPreview
			// 
			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.lblPreview.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lblPreview.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			this.lblPreview.AutoSize = false;
			this.lblPreview.Text = "Select code snippet to preview.";
			// 
			// CodeSnippetsControl
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
															  this.splitContainer,
															  this.barDockControlLeft,
															  this.barDockControlBottom,
															  this.barDockControlRight,
															  this.barDockControlTop});
			this.Name = "CodeSnippetsControl";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(this.barManager1)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController1)).EndInit();
			this.Size = new System.Drawing.Size(262, 427);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		/// <summary>
		/// Replaces the designer's literal label text and hints with resource strings, including
		/// the hint for the language selector created later by CreateComboBox.
		/// </summary>
		private void InitializeLocalization()
		{
			this.lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
			this.btRefresh.Hint = ZalbeLiaRes.CodeSnippetsControl_btRefresh_Hint;
			this.btDelete.Hint = ZalbeLiaRes.CodeSnippetsControl_btDelete_Hint;
			this.btNewFolder.Hint = ZalbeLiaRes.CodeSnippetsControl_btNewFolder_Hint;
			this.btPreview.Hint = ZalbeLiaRes.CodeSnippetsControl_btPreview_Hint;
            this.btSnippetManager.Hint = ZalbeLiaRes.CodeSnippetsControl_btSnippetManager_Hint;
			this.edChooseLanguage.Hint = ZalbeLiaRes.CodeSnippetsControl_cbLanguageSelector_Hint;
		}
		#endregion
    }
}

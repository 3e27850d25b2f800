/*
 * Shows code snippets as a tree in a tool window, with a read-only preview editor below a
 * horizontal splitter and a toolbar for refresh, delete, new folder, preview toggle and opening
 * the snippet manager. The constructor clones the snippet service's hierarchies and shows one of
 * them. When there is more than one, it picks the hierarchy that matches the active document's
 * language, and a combo box lets the user switch. Selection changes drive UpdateCommandBar and
 * UpdatePreview. The preview inserts the selected snippet through an adapter that
 * UpdateSnippetManager builds lazily for the active provider. Node events and the service's
 * SnippetsChanged all lead to UpdateTree, which the updateRequired flag keeps from running inside
 * itself.
 */
#region Using directives

using System;
using Crownwood.DotNetMagic.Controls;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;

using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Repository;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.DeclarationRepository.Scope;
using Devart.SytaTor;
using System.Globalization;
using Devart.SytaTor.ScriptSupport;
using DevExpress.XtraEditors.Controls;
using Devart.Shell.LanguageService;
using Devart.Shell.TextEditor.Interfaces;
using NodeEventArgs = Crownwood.DotNetMagic.Controls.NodeEventArgs;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

#endregion

namespace Devart.SytaTor.ZalbeLia
{
  #region CodeSnippetsControl

  /// <summary>
  /// Tool window control that also acts as a command target: UpdateCommand and InvokeCommand handle
  /// the AddFolder, InsertIntoDocument, TogglePreview and Refresh commands routed by CommandManager
  /// once the constructor subscribes.
  /// </summary>
  internal sealed class CodeSnippetsControl : ToolWindowControl, ISnippetsListControl, ICommandTarget
  {
    #region Fields

    private IContainer components;
    private HierarchyControl hierarchyControl;
    private SplitContainer splitContainer;
    private BarDockControl barDockControlLeft;
    private BarDockControl barDockControlRight;
    private BarDockControl barDockControlBottom;
    private BarDockControl barDockControlTop;
    private Control previewControl;
    private LabelControl lblPreview;
    private Bar barTools;
    private BarButtonItem btRefresh;
    private BarButtonItem btDelete;
    private BarButtonItem btNewFolder;
    private BarButtonItem btPreview;
    private BarButtonItem btSnippetManager;
    private BarManager barManager;
    private BarAndDockingController barAndDockingController;
    private BarEditItem cbLanguageSelector;
    private ICodeEditor editorPreview;
    /// <summary>
    /// Clones of the service's hierarchies. The tree, the combo box items and the node-event
    /// subscriptions all use these copies, and lookups by ProviderId map service hierarchies onto
    /// them.
    /// </summary>
    private List<ZalbeLiaHierarchy> hierarchies = new List<ZalbeLiaHierarchy>();

    /// <summary>
    /// The first selected node as last handled by OnHierarchyControlSelectionChanged. It is passed
    /// as the argument when the snippet manager command is invoked.
    /// </summary>
    private INode currentNode;
    private ISnippetService service;
    /// <summary>
    /// True only while UpdateTree is inside service.LoadSnippets. Node and snippet events raised
    /// during the load are then ignored instead of starting a nested reload.
    /// </summary>
    private bool updateRequired;
    private bool disposed;
    /// <summary>
    /// Splitter position as a percentage of splitContainer's height, not in pixels. It is read from
    /// options in the constructor and written back to options in Dispose.
    /// </summary>
    private int splitterDistance;
    /// <summary>
    /// Created lazily by UpdateSnippetManager. It is disposed and reset to null in HierarchyChanged
    /// and Dispose so that the next preview builds a new one for the current provider.
    /// </summary>
    private IZalbeLiaWindowHostHelper adapterHelperProvider;

    #endregion


    #region Constructor & Destructor
    /// <summary>
    /// Order matters: InitializeComponent creates the items that InitLanguage and CreateEditor
    /// touch. SubscribeDocumentEvents runs last, after the tree and combo box already hold their
    /// initial values.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public CodeSnippetsControl() {
      // The registered ICodeSnippetService is cast to ISnippetService. An implementation without
      // that interface fails here with InvalidCastException.
      service = (ISnippetService)ServiceManager.GetService<ICodeSnippetService>();
      InitializeComponent();
      InitLanguage();
      base.HelpKeyword = CommonHelpKeywords.CodeTemplates;
      CreateEditor();
      foreach (ZalbeLiaHierarchy hierarchy in service.Hierarchies) {
        hierarchies.Add((ZalbeLiaHierarchy)hierarchy.Clone());
      }
      bool showPreview = false;
      // With no hierarchies the tree stays empty, the buttons keep their disabled state,
      // showPreview stays false and splitterDistance stays 0.
      if (hierarchies.Count > 0) {
        ZalbeLiaHierarchy hierarchyForAdd = hierarchies[0];
        // The combo box is built only for two or more hierarchies. With exactly one,
        // ActiveHierarchy returns it directly and never reads the combo box.
        if (hierarchies.Count > 1) {
          AddComboBoxToBarManager();
          hierarchyForAdd = GetHierarchyFromContext();
          // This assignment runs before HierarchyChanged is attached, so it does not rebuild
          // anything. The tree is filled by the AddHierarchy call below instead.
          cbLanguageSelector.EditValue = hierarchyForAdd;
        }
        hierarchyControl.AddHierarchy(hierarchyForAdd);
        // Refresh and New Folder stay disabled, as set in InitializeComponent, unless the root
        // exists on disk.
        if (hierarchyForAdd.GetRoot().Exists) {
          btRefresh.Enabled = btNewFolder.Enabled = true;
        }
        if (hierarchyControl.SelectedNodes.Count > 0) {
          btDelete.Enabled = true;
        }

        // Options are resolved from the IoC container of the chosen hierarchy's provider. The
        // splitter option is a percentage, not a pixel count.
        IOptionGroup languageSpecificOptions = Devart.Shell.IocContainerExtentions.Resolve<IZalbeLiaFactory>(ServiceManager.GetContainer(hierarchyForAdd.ProviderId)).Options;
        showPreview = (bool)languageSpecificOptions.GetValue("ShowSnippetPreview");
        splitterDistance = (int)languageSpecificOptions.GetValue("CodeSnippetsSplitterDistanceRatio");
      }

      barManager.Images = ServiceManager.Images.ImageList;
      btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(53);
      btDelete.ImageIndex = ServiceManager.Images.GetImageIndex(9);
      btNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(41);
      btPreview.ImageIndex = ServiceManager.Images.GetImageIndex(803);
      btSnippetManager.ImageIndex = ServiceManager.Images.GetImageIndex(800);
      // The preview starts expanded with its button down. ShowPreview toggles, so calling it below
      // collapses the panel and raises the button. It passes false so the stored option is not
      // overwritten.
      btPreview.Down = true;
      lblPreview.SendToBack();

      if (showPreview == false) {
        ShowPreview(false);
      }
      SubscribeDocumentEvents(true);
    }
    #endregion

    #region AddComboBoxToBarManager
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void AddComboBoxToBarManager() {
      // HideTextEditor makes the combo box pick-only, so EditValue can only become one of the
      // listed hierarchies.
      RepositoryItemComboBox repositoryItemComboBox = new RepositoryItemComboBox {
        TextEditStyle = TextEditStyles.HideTextEditor
      };
      // The items are the hierarchy objects themselves. EditValue therefore holds a
      // ZalbeLiaHierarchy, which ActiveHierarchy and HierarchyChanged cast back.
      repositoryItemComboBox.Items.AddRange(hierarchies);
      barManager.Items.Add(cbLanguageSelector);
      barManager.RepositoryItems.Add(repositoryItemComboBox);
      barTools.LinksPersistInfo.Add(new LinkPersistInfo(cbLanguageSelector));
      cbLanguageSelector.Edit = repositoryItemComboBox;
    }
    #endregion

    #region OnSizeChanged
    /// <summary>
    /// Converts the stored percentage to pixels and applies it only when it lies strictly between
    /// both panel minimums. For example, 40% of a 400-pixel height gives 160, and 30 &lt; 160 &lt;
    /// 370, so it is applied. A stored 0 gives 0, which is not above 30, so the current position is
    /// kept.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void OnSizeChanged(EventArgs e) {
      int splitterDistance = SplitterDistanceInPixels;
      if (splitterDistance > this.splitContainer.Panel1MinSize &&
          splitterDistance < this.splitContainer.Height - this.splitContainer.Panel2MinSize) {
        this.splitContainer.SplitterDistance = splitterDistance;
      }
      base.OnSizeChanged(e);
    }
    #endregion

    #region SubscribeDocumentEvents
        /// <summary>
        /// The same flag attaches or detaches. The provider-related events are handled only when
        /// there are two or more hierarchies, so both branches test the same count. When detaching,
        /// document and window services are looked up with TryGetService and skipped if absent.
        /// Dispose calls this before clearing the hierarchies; otherwise the final loop would find
        /// nothing to detach.
        /// </summary>
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SubscribeDocumentEvents(bool subscribe) {

      if (subscribe) {
        CommandManager.Instance.Subscribe(this);
        service.SnippetsChanged += OnSnippetsChanged;
        hierarchyControl.SelectionChanged += OnHierarchyControlSelectionChanged;
        if (hierarchies.Count > 1) {
          cbLanguageSelector.EditValueChanged += HierarchyChanged;
          ServiceManager.Documents.DocumentActivated += OnDocumentActivated;
          ServiceManager.Windows.WindowActiveViewChanged += OnWindowActiveViewChanged;
        }
      } else {
        CommandManager.Instance.Unsubscribe(this);
        service.SnippetsChanged -= OnSnippetsChanged;
        if (hierarchies.Count > 1) {
          IDocumentService ds = ServiceManager.TryGetService<IDocumentService>();
          if (ds != null) {
            ds.DocumentActivated -= OnDocumentActivated;
          }
          IWindowService ws = ServiceManager.TryGetService<IWindowService>();
          if (ws != null) {
            ws.WindowActiveViewChanged -= OnWindowActiveViewChanged;
          }
        }
      }

      foreach (ZalbeLiaHierarchy hierarchy in hierarchies) {
        if (subscribe) {
          hierarchy.NodeAdded += OnNodeChangeEvent;
          hierarchy.NodeDeleted += OnNodeChangeEvent;
          hierarchy.NodeMoved += OnNodeChangeEvent;
          hierarchy.NodeChanged += OnNodeChanged;
        } else {
          hierarchy.NodeAdded -= OnNodeChangeEvent;
          hierarchy.NodeDeleted -= OnNodeChangeEvent;
          hierarchy.NodeMoved -= OnNodeChangeEvent;
          hierarchy.NodeChanged -= OnNodeChanged;
        }
      }
    }
    #endregion

    #region CreateEditor
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void CreateEditor() {
      // The preview editor is read-only without undo, outlining, gutter or split. It stays hidden
      // until UpdatePreview has a valid snippet to show, and lblPreview shows through in the
      // meantime.
      editorPreview = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(Shell.TextEditorType.Code);
      editorPreview.ReadOnly = true;
      editorPreview.SetProperty("AllowUndo", false);
      editorPreview.SetProperty("AllowOutlining", false);
      editorPreview.SetProperty("GutterVisible", false);
      editorPreview.SetProperty("AllowSplit", false);

      editorPreview.Dock = DockStyle.Fill;
      editorPreview.Parent = previewControl;
      editorPreview.Visible = false;
    }
    #endregion

    #region Dispose
    /// <summary>
    /// The disposed flag makes a second call skip the cleanup. The splitter percentage is saved to
    /// options before the bar manager and components are released.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    protected override void Dispose(bool disposing) {
      if (disposing && !disposed) {
        SubscribeDocumentEvents(false);
        ZalbeLiaOptionGroup.CodeSnippetsSplitterDistanceRatio = splitterDistance;
        if (barManager != null) {
          barManager.Dispose();
          barManager = null;
        }
        if (components != null) {
          components.Dispose();
        }
        if (adapterHelperProvider != null) {
          adapterHelperProvider.Dispose();
          adapterHelperProvider = null;
        }

        hierarchies.Clear();
        disposed = true;
      }
      base.Dispose(disposing);
    }
    #endregion

    #region Properties
    /// <summary>
    /// Returns the only hierarchy when there is one and the combo box selection when there are
    /// several. Returns null when there are none, which UpdateCommandBar and the button handlers
    /// check for.
    /// </summary>
    private ZalbeLiaHierarchy ActiveHierarchy {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get {
        if (hierarchies.Count == 1) {
          return hierarchies[0];
        }
        return hierarchies.Count > 0 ? cbLanguageSelector.EditValue as ZalbeLiaHierarchy : null;
      }
    }
    #endregion

    #region ShortcutContext
    public override string ShortcutContext {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return "CodeSnippets"; }
    }
    #endregion

    #region SplitterDistanceInPixels
    /// <summary>
    /// Percentage to pixels with integer math: a stored 25 and a height of 427 give 25 * 427 / 100
    /// = 106.
    /// </summary>
    private int SplitterDistanceInPixels {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return splitterDistance * splitContainer.Height / 100; }
    }
    #endregion


    #region SplitterDistanceInPercent
    /// <summary>
    /// Pixels to percentage, truncated: 160 pixels of a 400-pixel height store 160 * 100 / 400 =
    /// 40.
    /// </summary>
    private int SplitterDistanceInPercent {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      set { splitterDistance = value * 100 / splitContainer.Height; }
    }
    #endregion


    #region Event Handlers

    #region btPreview_ItemClick
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btPreview_ItemClick(object sender, ItemClickEventArgs e) {
      ShowPreview(true);
    }
    #endregion

    #region ShowPreview
    /// <summary>
    /// Flips Panel2Collapsed and keeps the button state in step with it. The preview is redrawn
    /// only when it becomes visible. Only user-initiated toggles pass save=true to persist the
    /// state.
    /// </summary>
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void ShowPreview(bool save) {
      splitContainer.Panel2Collapsed = !splitContainer.Panel2Collapsed;
      bool visible = !splitContainer.Panel2Collapsed;
      btPreview.Down = visible;
      if (visible) {
        UpdatePreview();
      }
      if (save) {
        ZalbeLiaOptionGroup.ShowSnippetPreview = visible;
      }
    }
    #endregion

    #region OnStyleChanged
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnStyleChanged(IVisualStyleService service) {
      MiscUtils.SetToolWindowControlLayout(this, splitContainer);
      previewControl.BackColor = service.GetColor(SkinColors.Border);
    }
    #endregion

    #region UpdateSnippetManager
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateSnippetManager() {
      try {
        // Binds a fresh language source for the active hierarchy to the preview editor. The host
        // helper and its adapter are created once for each hierarchy chosen.
        IIocContainer container = ServiceManager.GetContainer(ActiveHierarchy.ProviderId);
        editorPreview.Source = Devart.Shell.IocContainerExtentions.Resolve<IDbLanguageService>(container).CreateSource();
        editorPreview.Source.Moniker = "{585697F3-7443-4b62-B302-798264C41CEE}";
        if (adapterHelperProvider == null) {
          CodeFragmentScriptingHostProvider transform =
            new CodeFragmentScriptingHostProvider(editorPreview, ActiveHierarchy.ProviderId);
          adapterHelperProvider = Devart.Shell.IocContainerExtentions.Resolve<IZalbeLiaWindowHostHelper>(container, editorPreview, transform, null);
          adapterHelperProvider.CreateAdapter(null);
        }
      } catch (NotSupportedException ex) {
        // A language service that cannot create a source only loses the preview: the exception is
        // traced and the source cleared, so InsertCodeSnippet finds no adapter or an earlier one.
        Tracer.WriteException(ex);
        editorPreview.Source = null;
      }
    }
    #endregion

    #region InsertCodeSnippet
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InsertCodeSnippet(CodeSnippet snippet) {
      if (snippet == null) {
        return;
      }
      if (editorPreview.Source == null) {
        UpdateSnippetManager();
      }
      // adapterHelperProvider stays null when the language service does not support the preview.
      if (adapterHelperProvider != null && adapterHelperProvider.Adapter != null) {
        adapterHelperProvider.Adapter.InsertSnippet(snippet);
      }
    }
    #endregion

    #region UpdatePreview
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdatePreview() {
      if (splitContainer.Panel2Collapsed || editorPreview.ReadOnly == false) {
        return;
      }
      editorPreview.ReadOnly = false;
      try {
        editorPreview.Text = "";
        if (editorPreview.Source != null) {
          editorPreview.Source.Lexer.Text = "";
        }
        SnippetTreeNode snippetNode = hierarchyControl.GetSelectedNode() as SnippetTreeNode;
        if (snippetNode != null && snippetNode.Snippet != null) {
          if (snippetNode.IsValid()) {
            editorPreview.Visible = true;
            InsertCodeSnippet(snippetNode.Snippet);
            editorPreview.CaretPosition = Point.Empty;
          } else {
            lblPreview.Text = String.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.InvalidSnippet, snippetNode.Snippet.Title);
            editorPreview.Visible = false;
          }
        } else {
          lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
          editorPreview.Visible = false;
        }
      } finally {
        editorPreview.ReadOnly = true;
      }
    }
    #endregion

    #region GetHierarchyFromContext
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private ZalbeLiaHierarchy GetHierarchy(Guid providerId) {
      foreach (ZalbeLiaHierarchy hierarchy in hierarchies) {
        if (hierarchy.ProviderId == providerId) {
          return hierarchy;
        }
      }
      return null;
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private ZalbeLiaHierarchy GetHierarchyFromContext() {
      ZalbeLiaHierarchy hierarchy = null;
      IDocument activeDocument = ServiceManager.Documents.ActiveDocument;
      ICodeEditor editor = activeDocument != null ? activeDocument.Window.ActiveView.Control as ICodeEditor : null;
      if (editor != null && editor.Source != null) {
        hierarchy = GetHierarchy(editor.Source.LanguageService.Id);
      }
      return hierarchy ?? hierarchies[0];
    }
    #endregion

    #region UpdateCommandBar
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateCommandBar() {
      if (ActiveHierarchy == null) {
        btDelete.Enabled = btNewFolder.Enabled = btRefresh.Enabled = false;
        return;
      }
      btNewFolder.Enabled = btRefresh.Enabled = ActiveHierarchy.GetRoot().Exists;
      btDelete.Enabled = hierarchyControl.SelectedNodes.Count > 0;
      btPreview.Down = splitContainer.Panel2Collapsed == false;
    }
    #endregion

    #region UpdateTree
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void UpdateTree(ZalbeLiaHierarchy hierarchy, bool isChanged) {
      try {
        updateRequired = true;
        service.LoadSnippets(hierarchy, isChanged);
      } finally {
        updateRequired = false;
      }
    }
    #endregion

    #region Refresh
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void Refresh() {
      ZalbeLiaHierarchy hierarchy = ActiveHierarchy;
      hierarchy.StartRefresh(null);
      UpdateTree(hierarchy, false);
    }
    #endregion

    #region OnDocumentActivated
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnDocumentActivated(IDocument document) {
      cbLanguageSelector.EditValue = GetHierarchyFromContext();
    }
    #endregion

    #region OnWindowActiveViewChanged
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnWindowActiveViewChanged(IDocumentWindow sender, IDocumentView newActiveView, IDocumentView oldActiveView) {
      cbLanguageSelector.EditValue = GetHierarchyFromContext();
    }
    #endregion

    #region OpenDocument
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OpenDocument(SnippetTreeNode node) {
      IDocument document = GetTargetDocument();
      if (document != null) {
        ICodeSnippetTarget target = document as ICodeSnippetTarget;
        if (target != null) {
          target.InsertSnippet(node.Snippet);
          document.Window.Activate();
        }
      }
    }
    #endregion

    #region GetTargetDocument
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public IDocument GetTargetDocument() {
      IIocContainer container = ServiceManager.GetContainer(ActiveHierarchy.ProviderId);
      IDocument document = ServiceManager.Documents.ActiveDocument;
      IDatabaseProviderObjectFactory sourceFactory = Devart.Shell.IocContainerExtentions.Resolve<IDatabaseProviderObjectFactory>(container);
      ICodeEditor editor = null;
      //get the editor from the document only if the document editor factory is the same
      //due to the fact that different database providers have completely different
      //formatting rules
      if (document != null && document.EditorFactoryId == sourceFactory.EditorFactoryId && document.Window != null && document.Window.ActiveView != null) {
        editor = document.Window.ActiveView.Control as ICodeEditor;
      }
      //create a new document if the editor is not found, is read-only or has no source
      if (editor == null || editor.ReadOnly || editor.Source == null) {
        document = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Text"), "Code",
                   Devart.Shell.IocContainerExtentions.Resolve<IDatabaseProviderObjectFactory>(container).EditorFactoryId, true,
                   null, null, null);
        if (document != null) {
          ServiceManager.Windows.CreateDocumentWindow(document);
        }
      }
      return document;
    }
    #endregion

    #region GetArg
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private T GetArg<T>(object arg) {
      if (arg is T) {
        return (T)arg;
      }
      IEnumerable list = arg as IEnumerable;
      if (list != null) {
        IEnumerator enumerator = list.GetEnumerator();
        enumerator.Reset();
        enumerator.MoveNext();
        return (T)enumerator.Current;
      }
      return default(T);
    }
    #endregion

    /// <summary>
    /// Forwards commands to whichever control inside the splitter currently holds focus, if it is a
    /// command target.
    /// </summary>
    protected override ICommandTarget ActiveCommandTarget {
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return splitContainer.ActiveControl as ICommandTarget; }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnHierarchyControlNodeDoubleClick(object sender, NodeEventArgs e) {
      SnippetTreeNode snippetNode = e.Node as SnippetTreeNode;
      if (snippetNode != null) {
        OpenDocument(snippetNode);
      }
    }


    #region OnSnippetsChanged
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnSnippetsChanged(object sender, EventArgs<ZalbeLiaHierarchy> e) {
      if (updateRequired == false) {
        UpdateTree(GetHierarchy(e.Value.ProviderId), true);
      }
    }
    #endregion

    #region btRefresh_ItemClick
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btRefresh_ItemClick(object sender, ItemClickEventArgs e) {
      if (ActiveHierarchy != null) {
        Refresh();
      } else {
        UpdateCommandBar();
      }
    }
    #endregion

    #region btDelete_ItemClick
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btDelete_ItemClick(object sender, ItemClickEventArgs e) {
      INode node = hierarchyControl.SelectedNodes.Count > 0 ? hierarchyControl.SelectedNodes[0] : null;
      if (node != null) {
        hierarchyControl.DeleteNode(node);
        UpdateCommandBar();
      }
    }
    #endregion

    #region btNewFolder_ItemClick
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void btNewFolder_ItemClick(object sender, ItemClickEventArgs e) {
      if (ActiveHierarchy == null) {
        UpdateCommandBar();
        return;
      }
      INode addTo = null;
      if (hierarchyControl.SelectedNodes.Count > 0) {
        addTo = hierarchyControl.SelectedNodes[0];
      }
      if (addTo != null) {
        if (addTo is SnippetTreeNode) {
          // pass current folder if folder is selected
          // or parent folder if snippet selected.
          addTo = addTo.ParentNode;
        }
      } else {
        addTo = ActiveHierarchy.GetRoot();
      }
      ((FolderTreeNode)addTo).AddNewFolder();
    }
    #endregion

    #region Event Handlers
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SnippetManagerBarButtonClick(object sender, ItemClickEventArgs e) {
      ServiceManager.Commands.InvokeCommand("SnippetManager", "CodeSnippets", currentNode);
    }
    #endregion


    #region OnHierarchyControlSelectionChanged
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnHierarchyControlSelectionChanged(object sender, EventArgs e) {
      INode selectedNode = null;
      if (hierarchyControl.SelectedNodes.Count > 0) {
        selectedNode = hierarchyControl.SelectedNodes[0];
      }
      if (currentNode != selectedNode) {
        ((ISelectedObjectsContainer)Window).SelectedObject = (selectedNode == null) ? null : selectedNode.BrowseObject;
        UpdateCommandBar();
        UpdatePreview();
        currentNode = selectedNode;
      }
    }
    #endregion

    #region NodeEventHandler
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnNodeChanged(object sender, NodeEventArgs e) {
      if (e.Node == hierarchyControl.GetSelectedNode()) {
        UpdatePreview();
      }
      SubscribeSnippetHierarchyEventHandler(sender as ZalbeLiaHierarchy);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void HierarchyChanged(object sender, EventArgs e) {
      if (adapterHelperProvider != null) {
        adapterHelperProvider.Dispose();
        adapterHelperProvider = null;
      }
      editorPreview.Source = null;
      hierarchyControl.ClearHierarchies();
      hierarchyControl.AddHierarchy((IHierarchy)cbLanguageSelector.EditValue);
      UpdateCommandBar();
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void OnNodeChangeEvent(object sender, object e) {
      SubscribeSnippetHierarchyEventHandler(sender as ZalbeLiaHierarchy);
    }
    
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void SubscribeSnippetHierarchyEventHandler(ZalbeLiaHierarchy hierarchy) {
      if (updateRequired == false) {
        UpdateTree(hierarchy, false);
      }
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void split_SplitterMoved(object sender, SplitterEventArgs e) {

      if (splitContainer.Focused) {
        SplitterDistanceInPercent = splitContainer.SplitterDistance;
      }
    }
    #endregion
    #endregion

    #region Public Methods and Properties

    #region IsAvaliable
    public bool IsAvaliable {
      // True only when the window is on screen and the tree itself has focus.
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
      get { return IsOnScreen && hierarchyControl.Focused; }
    }
    #endregion

    #region UpdateCommand
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void UpdateCommand(ICommand command, ref CommandStatus status, object arg) {
      switch (command.Name) {
        case "AddFolder":
          FolderTreeNode folder = hierarchyControl.GetSelectedNode() as FolderTreeNode;
          command.Visible = command.Enabled = (folder != null && folder.IsValidParent);
          break;
        case "InsertIntoDocument":
          SnippetTreeNode snippet = hierarchyControl.GetSelectedNode() as SnippetTreeNode;
          command.Visible = command.Enabled = (snippet != null && snippet.IsValid());
          break;
        case "TogglePreview":
          command.Visible = command.Enabled = true;
          command.Checked = !splitContainer.Panel2Collapsed;
          break;
        case "Refresh":
          ZalbeLiaHierarchy hierarchy = ActiveHierarchy;
          command.Enabled = hierarchy != null && hierarchy.GetRoot().Exists;
          command.Visible = true;
          break;
      }
    }
    #endregion

    #region InvokeCommand
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    public void InvokeCommand(ICommand command, ref CommandStatus status, object arg) {
      switch (command.Name) {
        case "AddFolder":
          ((FolderTreeNode)hierarchyControl.GetSelectedNode()).AddNewFolder();
          break;
        case "InsertIntoDocument":
          OpenDocument(GetArg<SnippetTreeNode>(arg));
          break;
        case "TogglePreview":
          ShowPreview(true);
          break;
        case "Refresh":
          Refresh();
          break;
      }
    }
    #endregion
    #endregion


    #region IComponentInitializer Members
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this.splitContainer = new System.Windows.Forms.SplitContainer();
      this.hierarchyControl = new Devart.Shell.Controls.HierarchyControl();
      this.barManager = new DevExpress.XtraBars.BarManager();
      this.barTools = new DevExpress.XtraBars.Bar();
      this.btRefresh = new DevExpress.XtraBars.BarButtonItem();
      this.btDelete = new DevExpress.XtraBars.BarButtonItem();
      this.btNewFolder = new DevExpress.XtraBars.BarButtonItem();
      this.btPreview = new DevExpress.XtraBars.BarButtonItem();
      this.btSnippetManager = new DevExpress.XtraBars.BarButtonItem();
      this.cbLanguageSelector = new DevExpress.XtraBars.BarEditItem();
      this.barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
      this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
      this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
      this.previewControl = new System.Windows.Forms.Control();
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
      this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.ShiftMultiple;
      this.hierarchyControl.LabelEdit = true;
      this.hierarchyControl.Location = new System.Drawing.Point(0, 0);
      this.hierarchyControl.Name = "hierarchyControl";
      this.hierarchyControl.TabIndex = 0;
      this.hierarchyControl.NodeDoubleClick += OnHierarchyControlNodeDoubleClick;
      // 
      // previewControl
      // 
      this.previewControl.Name = "previewControl";
      this.previewControl.Dock = System.Windows.Forms.DockStyle.Fill;
      this.previewControl.TabIndex = 2;
      this.previewControl.TabStop = true;
      this.previewControl.BackColor = DevExpress.LookAndFeel.LookAndFeelHelper.GetSystemColor(DevExpress.LookAndFeel.UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
      this.previewControl.Controls.Add(lblPreview);
      // 
      // splitContainer
      // 
      this.splitContainer.Name = "splitContainer";
      this.splitContainer.Dock = System.Windows.Forms.DockStyle.Fill;
      this.splitContainer.Orientation = System.Windows.Forms.Orientation.Horizontal;
      this.splitContainer.Panel1MinSize = 30;
      this.splitContainer.Panel2MinSize = 30;
      this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
      this.splitContainer.Panel2.Controls.Add(previewControl);
      this.splitContainer.SplitterWidth = 5;
      this.splitContainer.BackColor = System.Drawing.SystemColors.Control;
      this.splitContainer.TabIndex = 1;
      this.splitContainer.SplitterMoved += split_SplitterMoved;
      // 
      // lblPreview
      // 
      this.lblPreview.Name = "lblPreview";
      this.lblPreview.Dock = System.Windows.Forms.DockStyle.Fill;
      this.lblPreview.Appearance.TextOptions.VAlignment = DevExpress.Utils.VertAlignment.Center;
      this.lblPreview.Appearance.TextOptions.HAlignment = DevExpress.Utils.HorzAlignment.Center;
      this.lblPreview.AutoSize = false;
      this.lblPreview.Text = "Select code snippet to preview.";
      // 
      // barManager
      // 
      this.barManager.AllowQuickCustomization = false;
      this.barManager.AllowCustomization = false;
      this.barManager.AllowShowToolbarsPopup = false;
      this.barManager.Bars.Add(this.barTools);
      this.barManager.Controller = this.barAndDockingController;
      this.barManager.DockControls.Add(this.barDockControlLeft);
      this.barManager.DockControls.Add(this.barDockControlRight);
      this.barManager.DockControls.Add(this.barDockControlBottom);
      this.barManager.DockControls.Add(this.barDockControlTop);
      this.barManager.Form = this;
      this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
            this.btRefresh,
            this.btDelete,
            this.btNewFolder,
            this.btPreview,
            this.btSnippetManager});
      this.barManager.MaxItemId = 6;
      this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;
      // 
      // barTools
      // 
      this.barTools.BarName = "toolBar";
      this.barTools.CanDockStyle = DevExpress.XtraBars.BarCanDockStyle.Top;
      this.barTools.DockCol = 0;
      this.barTools.DockRow = 0;
      this.barTools.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
      this.barTools.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
            new DevExpress.XtraBars.LinkPersistInfo(this.btRefresh),
            new DevExpress.XtraBars.LinkPersistInfo(this.btDelete),
            new DevExpress.XtraBars.LinkPersistInfo(this.btNewFolder),
            new DevExpress.XtraBars.LinkPersistInfo(this.btPreview),
            new DevExpress.XtraBars.LinkPersistInfo(this.btSnippetManager)});
      this.barTools.OptionsBar.AllowQuickCustomization = false;
      this.barTools.OptionsBar.DisableClose = true;
      this.barTools.OptionsBar.DisableCustomization = true;
      this.barTools.OptionsBar.DrawDragBorder = false;
      this.barTools.OptionsBar.UseWholeRow = true;
      // 
      // btRefresh
      // 
      this.btRefresh.Enabled = false;
      this.btRefresh.Id = 1;
      this.btRefresh.Name = "btRefresh";
      this.btRefresh.Hint = "Refresh";
      this.btRefresh.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btRefresh_ItemClick);
      // 
      // btDelete
      // 
      this.btDelete.Enabled = false;
      this.btDelete.Id = 2;
      this.btDelete.Name = "btDelete";
      this.btDelete.Hint = "Delete";
      this.btDelete.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btDelete_ItemClick);
      // 
      // btNewFolder
      // 
      this.btNewFolder.Enabled = false;
      this.btNewFolder.Id = 3;
      this.btNewFolder.Name = "btNewFolder";
      this.btNewFolder.Hint = "New Folder";
      this.btNewFolder.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btNewFolder_ItemClick);
      // 
      // btPreview
      // 
      this.btPreview.Enabled = true;
      this.btPreview.Id = 4;
      this.btPreview.Name = "btPreview";
      this.btPreview.Hint = "Toggle preview";
      this.btPreview.ButtonStyle = DevExpress.XtraBars.BarButtonStyle.Check;
      this.btPreview.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btPreview_ItemClick);
      // 
      // btSnippetManager
      // 
      this.btSnippetManager.Enabled = true;
      this.btSnippetManager.Id = 5;
      this.btSnippetManager.Name = "btSnippetManager";
      this.btSnippetManager.Hint = "Open Snippets Manager";
      this.btSnippetManager.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.SnippetManagerBarButtonClick);

      // 
      // cbLanguageSelector
      // 
      this.cbLanguageSelector.Width = 100;
      this.cbLanguageSelector.Name = "edChooseLanguage";
      this.cbLanguageSelector.Hint = "Snippet provider";
      this.cbLanguageSelector.PaintStyle = BarItemPaintStyle.Standard;
      // 
      // barAndDockingController
      // 
      this.barAndDockingController.PropertiesBar.AllowLinkLighting = false;
      this.barAndDockingController.PropertiesBar.ScaleIcons = false;
      // 
      // CodeSnippetsControl
      // 
      this.Controls.AddRange(new System.Windows.Forms.Control[] {
            this.splitContainer,
            this.barDockControlBottom,
            this.barDockControlTop,
            this.barDockControlRight,
            this.barDockControlLeft});
      this.Name = "CodeSnippetsControl";
      this.splitContainer.Panel1.ResumeLayout(false);
      this.splitContainer.Panel2.ResumeLayout(false);
      ((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
      this.Size = new System.Drawing.Size(262, 427);
      this.splitContainer.ResumeLayout(false);
      this.ResumeLayout(false);
    }

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
    private void InitLanguage() {
      lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
      btRefresh.Hint = ZalbeLiaRes.CodeSnippetsControl_btRefresh_Hint;
      btDelete.Hint = ZalbeLiaRes.CodeSnippetsControl_btDelete_Hint;
      btNewFolder.Hint = ZalbeLiaRes.CodeSnippetsControl_btNewFolder_Hint;
      btPreview.Hint = ZalbeLiaRes.CodeSnippetsControl_btPreview_Hint;
      btSnippetManager.Hint = ZalbeLiaRes.CodeSnippetsControl_btSnippetManager_Hint;
      cbLanguageSelector.Hint = ZalbeLiaRes.CodeSnippetsControl_cbLanguageSelector_Hint;
    }
    #endregion
  }
  #endregion
}

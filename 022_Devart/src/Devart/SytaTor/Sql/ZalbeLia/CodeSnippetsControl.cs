/*
 * Shows a tool window of code snippet folders with a read-only preview pane, and inserts snippets
 * into SQL documents. The constructor clones the snippet service's hierarchies, picks one (by the
 * active editor when there are several, shown through a toolbar combo), and subscribes to service,
 * window and hierarchy events. Selecting a node updates the button states and the preview, which
 * feeds the snippet through a language-specific host helper. Hierarchy changes are sent back to
 * the service's RefreshSnippets, with isProgrammaticalChanges blocking the events that this
 * refresh raises. The preview toggle and the splitter ratio are read from the option group at
 * start-up and written back when toggled or disposed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Globalization;

using Crownwood.DotNetMagic.Controls;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Container;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Document;
using Devart.Shell.Controls;
using Devart.Shell.Core.Interfaces.PropertyBrowser;
using Devart.Shell.LanguageService;
using Devart.Shell.UI;
using Devart.Shell.UI.XtraBars;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels.Controllers;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using NodeEventArgs = Crownwood.DotNetMagic.Controls.NodeEventArgs;
using Devart.SytaTor.ZalbeLia.Core.Features.CodeSnippets;

namespace Devart.SytaTor.Sql.ZalbeLia
{
   [ToolWindow(Id = "4F1C24DB-B716-4A32-A7D9-43284312524D",
                Name = "CodeSnippetsCaption",
                Resource = typeof(ZalbeLiaSR),
                ImageId = 909,
                Feature = "CodeSnippets")]
   internal sealed partial class CodeSnippetsControl : ToolWindowControl, IPropertyBrowserItemsSource, ICodeSnippetsControl, ICommandTarget
   {
      private HierarchyControl hierarchyControl;
      BarDockControl barDockControlRight;
      BarDockControl barDockControlBottom;
      BarDockControl barDockControlLeft;
      BarDockControl barDockControlTop;
      private DBar toolBar;
      private BarButtonItem btRefresh;
      private BarButtonItem btDelete;
      private BarButtonItem btNewFolder;
      private BarButtonItem btPreview;
      private BarButtonItem btSnippetManager;
      private BarManager barManager;
      private StyledBarAndDockingController styledBarAndDockingController;
      private BarEditItem edChooseLanguage;
      private SplitContainerControl splitContainer;
      private UserControl previewControl;
      private LabelControl lblPreview;
      /// <summary>
      /// Preview editor. It stays read-only except inside UpdatePreview, which uses that flag as
      /// its re-entry guard.
      /// </summary>
      private ICodeEditor codeEditor;
      /// <summary>
      /// Node that was selected at the last handled selection change. OnSelectionChanged compares
      /// against it to skip repeats, and the snippet manager command receives it.
      /// </summary>
      private INode currentSelectedNode;
      private CodeSnippetService codeSnippetService;
      private IZalbeLiaWindowHostHelper zalbeLiaWindowHostHelper;
      /// <summary>
      /// True while RefreshHierarchy runs, so that events raised by the service's own refresh do
      /// not start another refresh.
      /// </summary>
      private bool isProgrammaticalChanges;
      private bool isDisposed;
      /// <summary>
      /// Splitter position as a percentage of the split container height, not in pixels. See
      /// SplitterPosition.
      /// </summary>
      private int splitterPosition;
      /// <summary>
      /// Clones of the service's hierarchies. Event handlers and the tree are attached to these
      /// clones, not to the service's instances.
      /// </summary>
      private List<ExpandableSnippetHierarchy> hierarchies = new List<ExpandableSnippetHierarchy>();

      /// <summary>
      /// Initializes a new instance of the CodeSnippetsControl class.
      /// </summary>
      public CodeSnippetsControl()
      {
         codeSnippetService = (CodeSnippetService)ServiceManager.GetService<ICodeSnippetService>();

         InitializeComponent();
         InitializeResource();

         HelpKeyword = CommonHelpKeywords.CodeTemplates;

         InitPreview();
         foreach (ExpandableSnippetHierarchy h in codeSnippetService.Hierarchies)
         {
            // Each hierarchy is cloned before the control uses it. Unsubscribing therefore touches
            // only these objects.
            hierarchies.Add((ExpandableSnippetHierarchy)h.Clone());
         }

         bool preview = false;
         ExpandableSnippetHierarchy currentHierarchy = null;
         if (hierarchies.Count > 0)
         {
            currentHierarchy = hierarchies[0];
            // The language combo is built only when there is more than one hierarchy. With a
            // single hierarchy the toolbar never gets the combo, and ActiveHierarchy returns
            // hierarchies[0].
            if (hierarchies.Count > 1)
            {
               InitializeProvidersCombo(hierarchies);
               currentHierarchy = GetActiveEditorSnippetHierarchy();
               edChooseLanguage.EditValue = currentHierarchy;
            }

            hierarchyControl.AddHierarchy(currentHierarchy);

            // Refresh and New Folder need an existing user folder. Delete is enabled only if the
            // tree already has a selection after loading.
            if (currentHierarchy.GetUserFolder().Exists)
            {
               btNewFolder.Enabled = btRefresh.Enabled = true;
            }

            if (hierarchyControl.SelectedNodes.Count > 0)
            {
               btDelete.Enabled = true;
            }

            IOptionGroup group = ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions");
            preview = (bool)group.GetValue("ShowSnippetPreview");
            // The stored value is a percentage, which OnSizeChanged converts to pixels through
            // SplitterPosition. With no hierarchies, preview stays false and the ratio stays 0.
            splitterPosition = (int)group.GetValue("CodeSnippetsSplitterDistanceRatio");
         }

         barManager.Images = ServiceManager.Images.ImageList;

         btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43); // refresh image
         btDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);  // delete node image
         btNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(33); // add node image
         btPreview.ImageIndex = ServiceManager.Images.GetImageIndex(603); // preview
         btSnippetManager.ImageIndex = ServiceManager.Images.GetImageIndex(600); // snippet manager image

         // The button starts pressed to match an expanded preview. TogglePreview then flips
         // Collapsed and Down together when the option says hide, and false keeps it from
         // rewriting that option.
         btPreview.Down = true;

         lblPreview.SendToBack();
         if (!preview)
         {
            TogglePreview(false);
         }

         SubscribeSnippetsEvents(true);
      }

      public object SelectedObjects { get; private set; }

      private void InitializeProvidersCombo(List<ExpandableSnippetHierarchy> hierarchies)
      {
         // Text editing is disabled, so the user can only pick an item. Because the items are the
         // hierarchy objects themselves, EditValue holds an ExpandableSnippetHierarchy, which
         // ActiveHierarchy reads back.
         RepositoryItemComboBox repositoryComboBox = new RepositoryItemComboBox
                                                        {
                                                           TextEditStyle = TextEditStyles.DisableTextEditor
                                                        };
         repositoryComboBox.Items.AddRange(hierarchies);

         barManager.Items.Add(edChooseLanguage);
         barManager.RepositoryItems.Add(repositoryComboBox);

         toolBar.LinksPersistInfo.Add(new LinkPersistInfo(edChooseLanguage));
         edChooseLanguage.Edit = repositoryComboBox;
      }

      protected override void OnSizeChanged(EventArgs e)
      {
         // Converts the stored ratio to pixels for the new height. Example: height 427 and ratio
         // 50 give 213, which lies between Panel1.MinSize 30 and 427 - 30 = 397, so it is applied.
         // Out-of-range values leave the splitter where it is.
         int splitterPosition = this.SplitterPosition;
         if ((splitterPosition > splitContainer.Panel1.MinSize) &&
             (splitterPosition < splitContainer.Height - splitContainer.Panel2.MinSize))
         {
            splitContainer.SplitterPosition = splitterPosition;
         }

         base.OnSizeChanged(e);
      }

      private void SubscribeSnippetsEvents(bool bSubscribe)
      {
         if (bSubscribe)
         {
            // The combo and the active-window tracking are wired only when several hierarchies
            // exist, because only then is there a choice to follow.
            CodeSnippetsControlManager.Instance.Register(this);
            codeSnippetService.CodeSnippetAdded += OnCodeSnippetAdded;
            hierarchyControl.SelectionChanged += OnSelectionChanged;

            if (hierarchies.Count > 1)
            {
               edChooseLanguage.EditValueChanged += OnEditValueChanged;
               ServiceManager.Windows.WindowActiveViewChanged += OnWindowActiveViewChanged;
               ServiceManager.Windows.WindowActivated += OnWindowActivated;
            }
         }
         else
         {
            CodeSnippetsControlManager.Instance.Unregister(this);
            codeSnippetService.CodeSnippetAdded -= OnCodeSnippetAdded;
            if (hierarchies.Count > 1)
            {
               // TryGetService is used here. When it returns null, the window event handlers are
               // simply left attached.
               IWindowService service = ServiceManager.TryGetService<IWindowService>();
               if (service != null)
               {
                  service.WindowActiveViewChanged -= OnWindowActiveViewChanged;
                  service.WindowActivated -= OnWindowActivated;
               }
            }
         }

         foreach (ExpandableSnippetHierarchy hierarchy in hierarchies)
         {
            if (bSubscribe)
            {
               // Added, deleted and moved nodes all go to hierarchy_NodeAdded, which refreshes the
               // hierarchy. NodeChanged also refreshes the preview for the selected node.
               hierarchy.NodeAdded += hierarchy_NodeAdded;
               hierarchy.NodeDeleted += hierarchy_NodeAdded;
               hierarchy.NodeMoved += hierarchy_NodeAdded;
               hierarchy.NodeChanged += hierarchy_NodeChanged;
            }
            else
            {
               hierarchy.NodeAdded -= hierarchy_NodeAdded;
               hierarchy.NodeDeleted -= hierarchy_NodeAdded;
               hierarchy.NodeMoved -= hierarchy_NodeAdded;
               hierarchy.NodeChanged -= hierarchy_NodeChanged;
            }
         }
      }

      private void InitPreview()
      {
         // Creates the preview editor as a hidden, read-only code editor with undo, outlining,
         // splitting, gutter and border turned off. It is docked inside previewControl, over
         // lblPreview.
         codeEditor = (ICodeEditor)ServiceManager.TextEditors.CreateEditor(
             TextEditorType.Code,
             null);

         codeEditor.ReadOnly = true;
         ((IPropertyProvider)codeEditor).SetProperty("AllowUndo", false);
         ((IPropertyProvider)codeEditor).SetProperty("AllowOutlining", false);
         ((IPropertyProvider)codeEditor).SetProperty("AllowSplitHorz", false);
         ((IPropertyProvider)codeEditor).SetProperty("AllowSplitVert", false);
         ((IPropertyProvider)codeEditor).SetProperty("GutterVisible", false);
         ((IPropertyProvider)codeEditor).SetProperty("BorderVisible", false);
         ((Control)codeEditor).Dock = DockStyle.Fill;
         ((Control)codeEditor).Parent = this.previewControl;
         ((Control)codeEditor).Visible = false;
      }

      protected override void Dispose(bool disposing)
      {
         // The isDisposed flag makes a second Dispose call skip the cleanup. The splitter ratio,
         // as a percentage, is saved to the options here.
         if (disposing && !isDisposed)
         {
            SubscribeSnippetsEvents(false);
            ZalbeLiaOptionGroup.CodeSnippetsSplitterDistanceRatio = splitterPosition;
            if (barManager != null)
            {
               barManager.Dispose();
               barManager = null;
            }

            if (components != null)
            {
               components.Dispose();
            }
            if (zalbeLiaWindowHostHelper != null)
            {
               ((IDisposable)zalbeLiaWindowHostHelper).Dispose();
               zalbeLiaWindowHostHelper = null;
            }
            // Only the local list of clones is cleared. The service's hierarchies are left as they
            // are.
            hierarchies.Clear();
            isDisposed = true;
         }

         base.Dispose(disposing);
      }

      private ExpandableSnippetHierarchy ActiveHierarchy
      {
         get
         {
            // Returns the single hierarchy when there is one, and the combo's value when there are
            // several. It may be null if the combo holds no hierarchy, and it is null when the
            // list is empty.
            if (hierarchies.Count == 1)
            {
               return hierarchies[0];
            }

            if (hierarchies.Count > 0)
            {
               return edChooseLanguage.EditValue as ExpandableSnippetHierarchy;
            }

            return null;
         }
      }

      public override string ShortcutContext
      {
         get { return "CodeSnippets"; }
      }

      private int SplitterPosition
      {
         // Converts between pixels and the stored percentage with integer arithmetic. Example:
         // with height 400, a ratio of 30 reads as 120 px, and setting 125 px stores 125 * 100 /
         // 400 = 31.
         get { return splitterPosition * splitContainer.Height / 100; }
         set { splitterPosition = value * 100 / splitContainer.Height; }
      }

      private void TogglePreview(bool needChangeOption)
      {
         // Flips the panel state, then syncs the button to it. The preview is rebuilt only when it
         // becomes visible, and the option is persisted only for user-initiated toggles (true).
         splitContainer.Collapsed = !splitContainer.Collapsed;
         bool show = !splitContainer.Collapsed;
         btPreview.Down = show;
         if (show)
         {
            UpdatePreview();
         }

         if (needChangeOption)
         {
            ZalbeLiaOptionGroup.ShowSnippetPreview = show;
         }
      }

      /// <summary>
      /// This prepares the language source for the preview editor. The window host helper is
      /// created once for each language chosen. If NotSupportedException is thrown, EditorSource
      /// is left null, so the next InsertSnippet call tries again.
      /// </summary>
      private void InitDocument()
      {
         try
         {
            // The IoC container and the host helper are chosen by the active hierarchy's language
            // provider id. OnEditValueChanged disposes the helper and clears EditorSource when the
            // language changes, so the next call rebuilds both.
            IIocContainer container = ServiceManager.GetContainer(ActiveHierarchy.GetLanguageProviderId());
            ServiceManager.GetService<ILanguageService>().CreateEditorSource(codeEditor);
            ((IIdentifiedByMoniker)codeEditor.EditorSource).Moniker = "{585697F3-7443-4b62-B302-798264C41CEE}";
            if (zalbeLiaWindowHostHelper == null)
            {
               var wrapper = new SqlQueryControlParams(codeEditor, ActiveHierarchy.GetLanguageProviderId());
               zalbeLiaWindowHostHelper = container.Resolve<IZalbeLiaWindowHostHelper>(codeEditor, wrapper, null);
               zalbeLiaWindowHostHelper.CreateAdapter(null);
            }
         }
         catch (NotSupportedException ex)
         {
            Tracer.WriteException(ex);
            codeEditor.EditorSource = null;
         }
      }

      private void InsertSnippet(CodeSnippet snippet)
      {
         if (snippet == null)
         {
            return;
         }

         // A missing editor source means either that the language was just switched or that a
         // previous InitDocument failed, so it is rebuilt before inserting.
         if (codeEditor.EditorSource == null)
         {
            InitDocument();
         }

         // The snippet reaches the preview only through the helper's adapter. If initialization
         // failed, nothing is inserted and the editor stays empty.
         if (zalbeLiaWindowHostHelper != null && zalbeLiaWindowHostHelper.Adapter != null)
         {
            zalbeLiaWindowHostHelper.Adapter.InsertSnippet(snippet);
         }
      }

      private void UpdatePreview()
      {
         // Skips the work while the preview is collapsed. A non-read-only editor means an update
         // is already in progress, so nested calls (for example from node events raised during
         // insertion) return here.
         if (splitContainer.Collapsed || !codeEditor.ReadOnly)
         {
            return;
         }

         // The editor is made writable only for this rebuild. The finally block restores read-only
         // even if insertion throws, which also re-arms the guard above.
         codeEditor.ReadOnly = false;

         try
         {
            codeEditor.Text = "";
            ExpandableSnippetNode node = hierarchyControl.GetSelectedNode() as ExpandableSnippetNode;
            Control control = (Control)codeEditor;
            if (node != null && node.Snippet != null)
            {
               // A valid snippet shows the editor with the caret at the start. An invalid snippet,
               // or no snippet node at all, hides the editor and shows lblPreview with either the
               // snippet's title in the invalid message or the default hint.
               if (node.CheckValid())
               {
                  control.SuspendLayout();
                  InsertSnippet(node.Snippet);
                  ((IPropertyProvider)codeEditor).SetProperty("ScrollBars", Devart.Shell.ScrollBars.Both | Devart.Shell.ScrollBars.ScrollableControl);
                  control.ResumeLayout();

                  control.Visible = true;
                  codeEditor.CaretPosition = Point.Empty;
               }
               else
               {
                  lblPreview.Text = string.Format(CultureInfo.InvariantCulture,
                                                  ZalbeLiaSR.InvalidSnippet,
                                                  node.Snippet.Title);
                  control.Visible = false;
               }
            }
            else
            {
               lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
               control.Visible = false;
            }
         }
         finally
         {
            codeEditor.ReadOnly = true;
         }
      }

      private ExpandableSnippetHierarchy GetHierarchyFromProvider(Guid languageId)
      {
         foreach (ExpandableSnippetHierarchy h in hierarchies)
         {
            // Matches by language provider id and returns the first match in list order, or null
            // when none matches.
            if (h.GetLanguageProviderId() == languageId)
            {
               return h;
            }
         }

         return null;
      }

      private ExpandableSnippetHierarchy GetActiveEditorSnippetHierarchy()
      {
         ExpandableSnippetHierarchy hierarchy = null;
         IDocument window = ServiceManager.Documents.ActiveDocument;
         // Uses the active document's factory id only when its active view is a code editor with
         // an editor source. Otherwise it falls back to hierarchies[0], which needs a non-empty
         // list; callers reach this only with more than one hierarchy.
         ICodeEditor sourceEditor = window != null ? window.Window.ActiveView.Control as ICodeEditor : null;

         if (sourceEditor != null &&
             sourceEditor.EditorSource != null)
         {
            hierarchy = GetHierarchyFromProvider(window.DocumentFactoryId);
         }

         return hierarchy ?? hierarchies[0];
      }

      private void UpdateState()
      {
         if (ActiveHierarchy == null)
         {
            btRefresh.Enabled = btDelete.Enabled = btNewFolder.Enabled = false;
            return;
         }

         // Refresh and New Folder follow the user folder's existence. Delete follows whether
         // anything is selected, and the preview button is resynced to the panel state.
         btRefresh.Enabled = btNewFolder.Enabled = ActiveHierarchy.GetUserFolder().Exists;

         btDelete.Enabled = hierarchyControl.SelectedNodes.Count > 0;
         btPreview.Down = !splitContainer.Collapsed;
      }

      private void RefreshHierarchy(ExpandableSnippetHierarchy hierarchy, bool isFromOutside)
      {
         isProgrammaticalChanges = true;
         // The flag is cleared in finally, so an exception from the service does not leave later
         // change events suppressed.
         try
         {
            codeSnippetService.RefreshSnippets(hierarchy, isFromOutside);
         }
         finally
         {
            isProgrammaticalChanges = false;
         }
      }

      private void RefreshActiveHierarchy()
      {
         ExpandableSnippetHierarchy activeHierarchy = ActiveHierarchy;
         // StartRefresh is called on the hierarchy before the service refresh. The false argument
         // marks the refresh as started from this control rather than from outside.
         activeHierarchy.StartRefresh(null);

         RefreshHierarchy(activeHierarchy, false);
      }

      private void OnWindowActivated(IWindow window)
      {
         // Only document windows retarget the combo. Setting EditValue raises OnEditValueChanged,
         // which swaps the tree to the matching hierarchy.
         if (window is IDocumentWindow)
         {
            edChooseLanguage.EditValue = GetActiveEditorSnippetHierarchy();
         }
      }

      private void OnWindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
      {
         edChooseLanguage.EditValue = GetActiveEditorSnippetHierarchy();
      }

      /// <summary>
      /// Inserts snippet to the document.
      /// </summary>
      /// <param name="node">Clicked node.</param>
      private void InsertIntoDocument(ExpandableSnippetNode node)
      {
         // GetDocument may return the active document or a newly created one. The snippet is
         // inserted only if that document implements ICodeSnippetTarget, and its window is then
         // shown.
         IDocument doc = GetDocument();
         if (doc != null)
         {
            ICodeSnippetTarget target = doc as ICodeSnippetTarget;
            if (target != null)
            {
               target.InsertSnippet(node.Snippet);
               doc.Window.Show();
            }
         }
      }

      public IDocument GetDocument()
      {
         // Reuses the active document only if its factory id matches the provider's SQL document
         // factory and its active view is a writable code editor with an editor source. In every
         // other case a new SQL document with a Code view is created and opened. It returns null
         // only if creation returns null.
         IIocContainer container = ServiceManager.GetContainer(ActiveHierarchy.GetLanguageProviderId());
         IDocument document = null;
         IDocumentWindow activeWindow = ServiceManager.Windows.ActiveDocumentWindow as IDocumentWindow;
         if (activeWindow != null)
         {
            document = activeWindow.Document;
         }

         IDatabaseProvider databaseProvider = container.Resolve<IDatabaseProvider>();
         ICodeEditor editor = null;
         if (document != null &&
             document.DocumentFactoryId == databaseProvider.SqlDocumentFactoryId &&
             document.Window != null &&
             document.Window.ActiveView != null)
         {
            editor = document.Window.ActiveView.Control as ICodeEditor;
         }

         if (editor == null || editor.ReadOnly || editor.EditorSource == null)
         {
            document = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Text"),
                                                               databaseProvider.SqlDocumentFactoryId,
                                                               new DocumentData { View = "Code" });
            if (document != null)
            {
               ServiceManager.Windows.CreateDocumentWindow(document);
            }
         }

         return document;
      }

      /// <summary>
      /// Accepts either the item itself or a collection and takes the first element of the
      /// collection, because command parameters can be a selection. Any other value yields
      /// default(T).
      /// </summary>
      private T GetItem<T>(object value)
      {
         if (value is T)
         {
            return (T)value;
         }

         IEnumerable items = value as IEnumerable;
         if (items != null)
         {
            IEnumerator enumerator = items.GetEnumerator();
            enumerator.Reset();
            enumerator.MoveNext();
            return (T)enumerator.Current;
         }

         return default(T);
      }

      protected override ICommandTarget ActiveCommandTarget
      {
         // Commands are routed to whichever control inside the split container is active: the tree
         // or the preview editor.
         get { return splitContainer.GetContainerControl().ActiveControl as ICommandTarget; }
      }

      private void OnNodeDoubleClick(object sender, NodeEventArgs e)
      {
         ExpandableSnippetNode node = e.Node as ExpandableSnippetNode;
         if (node != null)
         {
            InsertIntoDocument(node);
         }
      }

      private void OnCodeSnippetAdded(object sender, EventArgs<ExpandableSnippetHierarchy> e)
      {
         if (!isProgrammaticalChanges)
         {
            // The event carries the service's hierarchy, so it is mapped to this control's clone
            // through the language provider id before refreshing.
            RefreshHierarchy(GetHierarchyFromProvider(e.Value.GetLanguageProviderId()), true);
         }
      }

      private void OnRefreshClick(object sender, ItemClickEventArgs e)
      {
         if (ActiveHierarchy != null)
         {
            RefreshActiveHierarchy();
         }
         else
         {
            UpdateState();
         }
      }

      private void OnDeleteClick(object sender, ItemClickEventArgs e)
      {
         // Only the first selected node is deleted, even though the tree allows multi-select.
         INode selectedNode = (hierarchyControl.SelectedNodes.Count > 0) ? hierarchyControl.SelectedNodes[0] : null;
         if (selectedNode != null)
         {
            hierarchyControl.DeleteNode(selectedNode);
            UpdateState();
         }
      }

      private void OnNewFolderClick(object sender, ItemClickEventArgs e)
      {
         if (ActiveHierarchy == null)
         {
            UpdateState();
            return;
         }

         INode selectedNode = null;
         if (hierarchyControl.SelectedNodes.Count > 0)
         {
            selectedNode = hierarchyControl.SelectedNodes[0];
         }

         // A selected snippet redirects to its parent folder, and no selection falls back to the
         // user folder. The result is then cast to a folder, so it has to be one.
         if (selectedNode != null)
         {
            if (selectedNode is ExpandableSnippetNode)
            {
               selectedNode = selectedNode.ParentNode;
            }
         }
         else
         {
            selectedNode = ActiveHierarchy.GetUserFolder();
         }

         ((ExpandableSnippetsFolder)selectedNode).AddNewFolder();
      }

      private void OnTogglePreviewClick(object sender, ItemClickEventArgs e)
      {
         TogglePreview(true);
      }

      private void OnSnippetManagerClick(object sender, ItemClickEventArgs e)
      {
         // Passes currentSelectedNode, the node recorded at the last handled selection change,
         // which may be null.
         ServiceManager.Commands.InvokeCommand("SnippetManager",
                                               "CodeSnippets",
                                               currentSelectedNode);
      }

      private void OnSelectionChanged(object sender, EventArgs e)
      {
         INode selectedNode = null;
         if (hierarchyControl.SelectedNodes.Count > 0)
         {
            selectedNode = hierarchyControl.SelectedNodes[0];
         }

         // Acts only on a real change of the first selected node. SelectedObjects feeds the
         // property browser with the node's BrowseObject, and currentSelectedNode is updated last.
         if (currentSelectedNode != selectedNode)
         {
            SelectedObjects = (selectedNode != null) ? selectedNode.BrowseObject : null;
            UpdateState();
            UpdatePreview();

            currentSelectedNode = selectedNode;
         }
      }

      private void hierarchy_NodeChanged(object sender, NodeEventArgs args)
      {
         // The preview is rebuilt only when the changed node is the one selected. The hierarchy is
         // refreshed in every case unless a refresh is already running.
         if (args.Node == hierarchyControl.GetSelectedNode())
         {
            UpdatePreview();
         }

         HierarchyNodesChanged(sender as ExpandableSnippetHierarchy);
      }

      private void OnEditValueChanged(object sender, EventArgs e)
      {
         // Switching language invalidates the host helper and the editor source, so the next
         // preview runs InitDocument for the new provider. The tree is then replaced with the
         // chosen hierarchy.
         if (zalbeLiaWindowHostHelper != null)
         {
            ((IDisposable)zalbeLiaWindowHostHelper).Dispose();
            zalbeLiaWindowHostHelper = null;
         }
         codeEditor.EditorSource = null;
         hierarchyControl.ClearHierarchies();
         hierarchyControl.AddHierarchy(edChooseLanguage.EditValue as ExpandableSnippetHierarchy);
         UpdateState();
      }

      private void hierarchy_NodeAdded(object sender, object e)
      {
         HierarchyNodesChanged(sender as ExpandableSnippetHierarchy);
      }

      private void HierarchyNodesChanged(ExpandableSnippetHierarchy hierarchy)
      {
         if (!isProgrammaticalChanges)
         {
            RefreshHierarchy(hierarchy, false);
         }
      }

      private void OnSplitterMoved(object sender, EventArgs e)
      {
         // Only moves made while the split container has focus update the stored ratio.
         if (splitContainer.Focused)
         {
            SplitterPosition = splitContainer.SplitterPosition;
         }
      }

      private void OnPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
      {
         btPreview.Down = !splitContainer.Collapsed;
      }

      private void OnParentPaint(object sender, PaintEventArgs e)
      {
         using (Pen p = new Pen(ServiceManager.VisualStyle.GetColor(SkinColors.GridLineColor)))
         {
            // Draws grid-coloured lines along the top and bottom rows of the clip rectangle.
            // Example: clip Y 0 and height 427 give lines at y = 0 and y = 426.
            e.Graphics.DrawLine(p, new Point(0, e.ClipRectangle.Y), new Point(e.ClipRectangle.Width, e.ClipRectangle.Y));
            e.Graphics.DrawLine(p, new Point(0, e.ClipRectangle.Y + e.ClipRectangle.Height - 1), 
                                   new Point(e.ClipRectangle.Width, e.ClipRectangle.Y + e.ClipRectangle.Height - 1));
         }
      }

      public bool IsAvaliable
      {
         // True only when the window is on screen and the tree has focus.
         get { return IsOnScreen && hierarchyControl.Focused; }
      }

      public void UpdateCommand(ICommand command, ref CommandStatus status, object parameter)
      {
         // Unknown command names leave the command untouched. Refresh stays visible but is enabled
         // only when the active hierarchy has an existing user folder.
         switch (command.Name)
         {
            case "NewFolder":
               ExpandableSnippetsFolder folder = hierarchyControl.GetSelectedNode() as ExpandableSnippetsFolder;
               command.Visible = command.Enabled = folder != null && folder.CanAddNewFolder();
               break;
            case "InsertIntoDocument":
               ExpandableSnippetNode node = hierarchyControl.GetSelectedNode() as ExpandableSnippetNode;
               command.Visible = command.Enabled = node != null && node.CheckValid();
               break;
            case "TogglePreview":
               command.Visible = command.Enabled = true;
               command.Checked = !splitContainer.Collapsed;
               break;
            case "Refresh":
               ExpandableSnippetHierarchy hierarchy = ActiveHierarchy;
               command.Enabled = hierarchy != null && hierarchy.GetUserFolder().Exists;
               command.Visible = true;
               break;
         }
      }

      public void InvokeCommand(ICommand command, ref CommandStatus status, object parameter)
      {
         switch (command.Name)
         {
            // These branches carry no checks of their own. They rely on UpdateCommand having
            // enabled NewFolder only for a selected folder that can add one, and Refresh only when
            // an active hierarchy exists.
            case "NewFolder":
               ((ExpandableSnippetsFolder)hierarchyControl.GetSelectedNode()).AddNewFolder();
               break;
            case "InsertIntoDocument":
               InsertIntoDocument(GetItem<ExpandableSnippetNode>(parameter));
               break;
            case "TogglePreview":
               TogglePreview(true);
               break;
            case "Refresh":
               RefreshActiveHierarchy();
               break;
         }
      }
   }
}

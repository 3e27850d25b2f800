/*
 * Shows one code snippet hierarchy at a time as an editable tree, with a toolbar and a collapsible
 * read-only preview editor below it. The constructor clones the snippet service's hierarchies,
 * picks one to show (by the active document's language when several exist), then wires events
 * through Subscribe, which Dispose reverses. Node events from the tree's hierarchy are handed to
 * the service's MergeHierarchies, and merges the service reports are applied to the matching local
 * copy; m_isUpdating keeps these two paths from triggering each other. Selection changes update
 * the toolbar and the preview, which is filled through a host helper resolved from the selected
 * provider's container. Double-click or the InsertIntoDocument command inserts a snippet into a
 * suitable editor, opening a new document when the active one cannot take it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.TextEditor.Interfaces;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using Arguments = DevExpress.XtraBars.ItemClickEventArgs;
using Control = System.Windows.Forms.Control;
using EventArgs = System.EventArgs;
using ScrollBars = Devart.Shell.ScrollBars;

namespace Devart.SytaTor.ZalbeLia
{
	[ToolWindow(Id = "4F1C24DB-B716-4A32-A7D9-43284312524D", ImageId = 909, Name = "CodeSnippetsCaption", Resource = typeof(ZalbeLiaSR), Feature = "CodeSnippets")]
	internal sealed class CodeSnippetsControl : ToolWindowControl, IHierarchyCommandTarget, ICommandTarget
	{
		#region Fields
		/// <summary>
		/// Filled with Clone() results of the service's hierarchies, not the service's own objects;
		/// every event handler and the tree work on these entries.
		/// </summary>
		private List<CodeSnippetHierarchy> m_Hierarchies = new List<CodeSnippetHierarchy>();
		private IContainer components;
		private HierarchyControl hierarchyControl;
		private BarDockControl barDockControl1;
		private BarDockControl barDockControl2;
		private BarDockControl barDockControl3;
		private BarDockControl barDockControl4;
		private Bar toolBar;
		private BarButtonItem btRefresh;
		private BarButtonItem btDelete;
		private BarButtonItem btNewFolder;
		private BarButtonItem btPreview;
		private BarButtonItem btSnippetManager;
		private BarManager barManager;
		private StyledBarAndDockingController barAndDockingController;
		private BarEditItem edChooseLanguage;
		private SplitContainerControl splitContainer;
		private PanelControl previewControl;
		private LabelControl lblPreview;
		/// <summary>
		/// Created in InitPreview. It is read-only except while UpdatePreview rewrites it, so its
		/// ReadOnly flag also tells UpdatePreview whether an update is already running.
		/// </summary>
		private ICodeEditor previewEditor;
		/// <summary>
		/// Last selection seen by hierarchyControl_SelectionChanged; it is also the argument passed
		/// to the SnippetManager command.
		/// </summary>
		private INode node0;
		private CodeSnippetService _codeSnippetService;
		/// <summary>
		/// Created lazily by UpdateAdapterManager and disposed when the provider changes or the
		/// control is disposed.
		/// </summary>
		private IZalbeLiaWindowHostHelper m_adapterManager;
		/// <summary>
		/// True only inside MergeHierarchy, so node and merge events raised by a merge do not start
		/// another one.
		/// </summary>
		private bool m_isUpdating = false;
		private bool m_isDisposed;
		/// <summary>
		/// Splitter position as a whole percentage of the split container's height, read from
		/// options and written back in Dispose.
		/// </summary>
		private int m_SplitterDistanceRatio;
		#endregion

		#region Constructor
		[MethodImpl(MethodImplOptions.NoInlining)]
		public CodeSnippetsControl()
		{
			_codeSnippetService = (CodeSnippetService)ServiceManager.GetService<ICodeSnippetService>();
			// Must run before LocalizeControl and InitPreview, which use the controls it creates.
			this.InitializeComponent();
			LocalizeControl();
			this.HelpKeyword = CommonHelpKeywords.CodeTemplates;

			InitPreview();

			foreach (CodeSnippetHierarchy hierarchy in _codeSnippetService.Hierarchies)
				m_Hierarchies.Add((CodeSnippetHierarchy)hierarchy.Clone());

			bool showPreview = false;
			if (m_Hierarchies.Count > 0)
			{
				CodeSnippetHierarchy hierarchy = m_Hierarchies[0];
				// The language selector is attached only when there is a choice; with one
				// hierarchy GetSelectedHierarchy ignores edChooseLanguage.
				if (m_Hierarchies.Count > 1)
				{
					InitializeLanguageSelectorControl();
					hierarchy = GetInitialHierarchy();
					// Set before Subscribe, so EditValueChanged is not yet handled; the hierarchy
					// is added to the tree directly on the next line instead.
					edChooseLanguage.EditValue = hierarchy;
				}

				hierarchyControl.AddHierarchy(hierarchy);
				if (hierarchy.RootSnippetCollection.Exists)
					btNewFolder.Enabled = btRefresh.Enabled = true;
				if (hierarchyControl.SelectedNodes.Count > 0)
					btDelete.Enabled = true;

				// Options come from the chosen provider's container. With no hierarchies
				// showPreview stays false and the ratio stays 0.
				IOptionGroup optionGroup = ServiceManager.GetContainer(hierarchy.ProviderId).Resolve<IZalbeLiaFactory>().Options;
				showPreview = (bool)optionGroup.GetValue("ShowSnippetPreview");
				m_SplitterDistanceRatio = (int)optionGroup.GetValue("CodeSnippetsSplitterDistanceRatio");
			}

			barManager.Images = ServiceManager.Images.ImageList;
			btRefresh.ImageIndex = ServiceManager.Images.GetImageIndex(43);
			btDelete.ImageIndex = ServiceManager.Images.GetImageIndex(8);
			btNewFolder.ImageIndex = ServiceManager.Images.GetImageIndex(33);
			btPreview.ImageIndex = ServiceManager.Images.GetImageIndex(603);
			btSnippetManager.ImageIndex = ServiceManager.Images.GetImageIndex(600);

			// The preview starts expanded with the button down; TogglePreview(false) then
			// collapses it when the option is off, without writing the option back.
			btPreview.Down = true;
			lblPreview.SendToBack();

			if (!showPreview)
				TogglePreview(false);

			// Subscribing last keeps handlers from running during setup.
			Subscribe(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeLanguageSelectorControl()
		{
			// HideTextEditor turns the combo into a pick-only list with no typing.
			RepositoryItemComboBox repository = new RepositoryItemComboBox();
			repository.TextEditStyle = TextEditStyles.HideTextEditor;
			repository.Items.AddRange(this.m_Hierarchies);
			barManager.Items.Add(edChooseLanguage);
			barManager.RepositoryItems.Add(repository);
			// Appended after the five buttons, so the selector ends up at the right end of the
			// toolbar.
			toolBar.LinksPersistInfo.Add(new LinkPersistInfo(edChooseLanguage));
			edChooseLanguage.Edit = repository;
		}

		/// <summary>
		/// Builds a vertical split with the tree in Panel1 and the preview panel in Panel2, the
		/// panel that collapses, plus a top toolbar whose refresh, delete and new-folder buttons
		/// start disabled. The English texts set here are replaced by LocalizeControl;
		/// edChooseLanguage is created but joins the bar only through
		/// InitializeLanguageSelectorControl.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.splitContainer = new SplitContainerControl();
			this.hierarchyControl = new HierarchyControl();
			this.barManager = new BarManager();
			this.toolBar = new Bar();
			this.btRefresh = new BarButtonItem();
			this.btDelete = new BarButtonItem();
			this.btNewFolder = new BarButtonItem();
			this.btPreview = new BarButtonItem();
			this.btSnippetManager = new BarButtonItem();
			this.edChooseLanguage = new BarEditItem();
			this.barAndDockingController = new StyledBarAndDockingController(this.components);
			this.barDockControl1 = new BarDockControl();
			this.barDockControl2 = new BarDockControl();
			this.barDockControl3 = new BarDockControl();
			this.barDockControl4 = new BarDockControl();
			this.previewControl = new PanelControl();
			this.lblPreview = new LabelControl();
			((ISupportInitialize)this.barManager).BeginInit();
			((ISupportInitialize)this.barAndDockingController).BeginInit();
			this.splitContainer.Panel1.SuspendLayout();
			this.splitContainer.Panel2.SuspendLayout();
			this.splitContainer.SuspendLayout();
			this.SuspendLayout();

			this.hierarchyControl.AllowDefaultAction = false;
			this.hierarchyControl.AllowDrop = true;
			this.hierarchyControl.Dock = DockStyle.Fill;
			this.hierarchyControl.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			this.hierarchyControl.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
			this.hierarchyControl.LabelEdit = true;
			this.hierarchyControl.Location = new Point(0, 0);
			this.hierarchyControl.Name = "hierarchyControl";
			this.hierarchyControl.TabIndex = 0;
			this.hierarchyControl.NodeDoubleClick += new EventHandler<NodeEventArgs>(lbTests_DoubleClick);

			this.previewControl.Name = "previewControl";
			this.previewControl.Dock = DockStyle.Fill;
			this.previewControl.TabIndex = 2;
			this.previewControl.TabStop = true;
			this.previewControl.BackColor = LookAndFeelHelper.GetSystemColor(UserLookAndFeel.Default.ActiveLookAndFeel, SystemColors.Control);
			this.previewControl.Controls.Add(this.lblPreview);

			this.splitContainer.CollapsePanel = SplitCollapsePanel.Panel2;
			this.splitContainer.Dock = DockStyle.Fill;
			this.splitContainer.Horizontal = false;
			this.splitContainer.Name = "splitContainer";
			this.splitContainer.Panel1.MinSize = 30;
			this.splitContainer.Panel2.MinSize = 30;
			this.splitContainer.Panel1.Controls.Add(this.hierarchyControl);
			this.splitContainer.Panel2.Controls.Add(this.previewControl);
			this.splitContainer.SplitterMoved += new EventHandler(splitContainer_SplitterMoved);
			this.splitContainer.SplitGroupPanelCollapsed += new SplitGroupPanelCollapsedEventHandler(splitContainer_SplitGroupPanelCollapsed);
			this.splitContainer.TabIndex = 1;

			this.lblPreview.Name = "lblPreview";
			this.lblPreview.Padding = new System.Windows.Forms.Padding(8, 0, 0, 0);
			this.lblPreview.Appearance.TextOptions.VAlignment = VertAlignment.Center;
			this.lblPreview.Appearance.TextOptions.HAlignment = HorzAlignment.Center;
			this.lblPreview.AutoSize = false;
			this.lblPreview.Text = "Select code snippet to preview.";

			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.Add(this.toolBar);
			this.barManager.Controller = this.barAndDockingController;
			this.barManager.DockControls.Add(this.barDockControl1);
			this.barManager.DockControls.Add(this.barDockControl2);
			this.barManager.DockControls.Add(this.barDockControl3);
			this.barManager.DockControls.Add(this.barDockControl4);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new BarItem[] { this.btRefresh, this.btDelete, this.btNewFolder, this.btPreview, this.btSnippetManager });
			this.barManager.MaxItemId = 6;
			this.barManager.MenuAnimationType = AnimationType.None;

			this.toolBar.BarName = "toolBar";
			this.toolBar.CanDockStyle = BarCanDockStyle.Top;
			this.toolBar.DockCol = 0;
			this.toolBar.DockRow = 0;
			this.toolBar.DockStyle = BarDockStyle.Top;
			this.toolBar.LinksPersistInfo.AddRange(new LinkPersistInfo[] {
				new LinkPersistInfo(this.btRefresh),
				new LinkPersistInfo(this.btDelete),
				new LinkPersistInfo(this.btNewFolder),
				new LinkPersistInfo(this.btPreview),
				new LinkPersistInfo(this.btSnippetManager)});
			this.toolBar.OptionsBar.AllowQuickCustomization = false;
			this.toolBar.OptionsBar.DisableClose = true;
			this.toolBar.OptionsBar.DisableCustomization = true;
			this.toolBar.OptionsBar.DrawDragBorder = false;
			this.toolBar.OptionsBar.UseWholeRow = true;

			this.btRefresh.Enabled = false;
			this.btRefresh.Id = 1;
			this.btRefresh.Name = "btRefresh";
			this.btRefresh.Hint = "Refresh";
			this.btRefresh.ItemClick += new ItemClickEventHandler(btRefresh_ItemClick);

			this.btDelete.Enabled = false;
			this.btDelete.Id = 2;
			this.btDelete.Name = "btDelete";
			this.btDelete.Hint = "Delete";
			this.btDelete.ItemClick += new ItemClickEventHandler(btDelete_ItemClick);

			this.btNewFolder.Enabled = false;
			this.btNewFolder.Id = 3;
			this.btNewFolder.Name = "btNewFolder";
			this.btNewFolder.Hint = "New Folder";
			this.btNewFolder.ItemClick += new ItemClickEventHandler(btNewFolder_ItemClick);

			this.btPreview.Enabled = true;
			this.btPreview.Id = 4;
			this.btPreview.Name = "btPreview";
			this.btPreview.Hint = "Toggle preview";
			this.btPreview.ButtonStyle = BarButtonStyle.Check;
			this.btPreview.ItemClick += new ItemClickEventHandler(btPreview_ItemClick);

			this.btSnippetManager.Enabled = true;
			this.btSnippetManager.Id = 5;
			this.btSnippetManager.Name = "btSnippetManager";
			this.btSnippetManager.Hint = "Open Snippets Manager";
			this.btSnippetManager.ItemClick += new ItemClickEventHandler(btSnippetManager_ItemClick);

			this.edChooseLanguage.Width = 100;
			this.edChooseLanguage.Name = "edChooseLanguage";
			this.edChooseLanguage.Hint = "Snippet provider";
			this.edChooseLanguage.PaintStyle = BarItemPaintStyle.Standard;

			this.Controls.AddRange(new Control[] { this.splitContainer, this.barDockControl3, this.barDockControl4, this.barDockControl2, this.barDockControl1 });
			this.Name = "CodeSnippetsControl";
			this.splitContainer.Panel1.ResumeLayout(false);
			this.splitContainer.Panel2.ResumeLayout(false);
			((ISupportInitialize)this.barManager).EndInit();
			((ISupportInitialize)this.barAndDockingController).EndInit();
			this.Size = new Size(262, 427);
			this.splitContainer.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Swaps the default texts and hints for resource strings.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void LocalizeControl()
		{
			lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
			btRefresh.Hint = ZalbeLiaRes.CodeSnippetsControl_btRefresh_Hint;
			btDelete.Hint = ZalbeLiaRes.CodeSnippetsControl_btDelete_Hint;
			btNewFolder.Hint = ZalbeLiaRes.CodeSnippetsControl_btNewFolder_Hint;
			btPreview.Hint = ZalbeLiaRes.CodeSnippetsControl_btPreview_Hint;
			btSnippetManager.Hint = ZalbeLiaRes.CodeSnippetsControl_btSnippetManager_Hint;
			edChooseLanguage.Hint = ZalbeLiaRes.CodeSnippetsControl_cbLanguageSelector_Hint;
		}
		#endregion

		#region Event handlers
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnSizeChanged(EventArgs e)
		{
			// Turns the stored ratio back into pixels and applies it only when strictly between
			// both panel minimums. Example: ratio 60 at height 400 gives 240, accepted since 30 <
			// 240 < 370; at height 50 it gives 30, which is not above 30, so the position is left
			// alone.
			int newPosition = SplitterDistance;
			if (newPosition > splitContainer.Panel1.MinSize && newPosition < splitContainer.Height - splitContainer.Panel2.MinSize)
				splitContainer.SplitterPosition = newPosition;

			base.OnSizeChanged(e);
		}
		#endregion

		#region Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Subscribe(bool subscribe)
		{
			// Each subscription here is undone in the else branch, except the tree's
			// SelectionChanged.
			if (subscribe)
			{
				CodeSnippetPopupProvider.Instance.AddCommandTarget(this);
				_codeSnippetService.HierarchyMerged += new EventHandler<EventArgs<CodeSnippetHierarchy>>(_codeSnippetService_HierarchyMerged);
				hierarchyControl.SelectionChanged += new EventHandler(hierarchyControl_SelectionChanged);
				// Document and view tracking only matters when the selector exists, since it just
				// re-picks the selector's value.
				if (m_Hierarchies.Count > 1)
				{
					edChooseLanguage.EditValueChanged += new EventHandler(edChooseLanguage_EditValueChanged);
					ServiceManager.Documents.DocumentActivated += new DocumentEventHandler(Documents_DocumentActivated);
					ServiceManager.Windows.WindowActiveViewChanged += new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);
				}
			}
			else
			{
				CodeSnippetPopupProvider.Instance.RemoveCommandTarget(this);
				_codeSnippetService.HierarchyMerged -= new EventHandler<EventArgs<CodeSnippetHierarchy>>(_codeSnippetService_HierarchyMerged);
				if (m_Hierarchies.Count > 1)
				{
					// On unsubscribe the services are looked up with TryGetService and skipped
					// when null.
					IDocumentService documentService = ServiceManager.TryGetService<IDocumentService>();
					if (documentService != null)
						documentService.DocumentActivated -= new DocumentEventHandler(Documents_DocumentActivated);
					IWindowService windowService = ServiceManager.TryGetService<IWindowService>();
					if (windowService != null)
						windowService.WindowActiveViewChanged -= new DocumentWindowEventHandler(Windows_WindowActiveViewChanged);
				}
			}

			// Add, delete and move all go to the same handler, which merges the whole hierarchy; a
			// change also refreshes the preview first.
			foreach (CodeSnippetHierarchy hierarchy in m_Hierarchies)
			{
				if (subscribe)
				{
					hierarchy.NodeAdded += new EventHandler<NodeAddedEventArgs>(CodeSnippetHierarchy_NodeAdded);
					hierarchy.NodeDeleted += new EventHandler<NodeEventArgs>(CodeSnippetHierarchy_NodeAdded);
					hierarchy.NodeMoved += new EventHandler<NodeAddedEventArgs>(CodeSnippetHierarchy_NodeAdded);
					hierarchy.NodeChanged += new EventHandler<NodeEventArgs>(CodeSnippetHierarchy_NodeChanged);
				}
				else
				{
					hierarchy.NodeAdded -= new EventHandler<NodeAddedEventArgs>(CodeSnippetHierarchy_NodeAdded);
					hierarchy.NodeDeleted -= new EventHandler<NodeEventArgs>(CodeSnippetHierarchy_NodeAdded);
					hierarchy.NodeMoved -= new EventHandler<NodeAddedEventArgs>(CodeSnippetHierarchy_NodeAdded);
					hierarchy.NodeChanged -= new EventHandler<NodeEventArgs>(CodeSnippetHierarchy_NodeChanged);
				}
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InitPreview()
		{
			// The editor stays hidden until a valid snippet is selected; undo, outlining, gutter
			// and split are turned off for display-only use.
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

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// m_isDisposed makes a second Dispose(true) skip the cleanup.
				if (!m_isDisposed)
				{
					// Handlers are removed first so nothing reacts while the rest is torn down.
					Subscribe(false);
					// Persists the last ratio set by user drags through the option group.
					ZalbeLiaOptionGroup.CodeSnippetsSplitterDistanceRatio = m_SplitterDistanceRatio;
					if (barManager != null)
					{
						barManager.Dispose();
						barManager = null;
					}
					if (components != null)
						components.Dispose();
					if (m_adapterManager != null)
					{
						m_adapterManager.Dispose();
						m_adapterManager = null;
					}
					m_Hierarchies.Clear();
					m_isDisposed = true;
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// One hierarchy gives that one, several give the selector's value (null if it is not a
		/// hierarchy), none gives null.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CodeSnippetHierarchy GetSelectedHierarchy()
		{
			if (m_Hierarchies.Count == 1)
				return m_Hierarchies[0];
			if (m_Hierarchies.Count > 0)
				return edChooseLanguage.EditValue as CodeSnippetHierarchy;

			return null;
		}
		#endregion

		#region Properties
		/// <summary>
		/// The focused control inside the split container when it implements ICommandTarget,
		/// otherwise null.
		/// </summary>
		protected override ICommandTarget ActiveCommandTarget
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return splitContainer.GetContainerControl().ActiveControl as ICommandTarget; }
		}

		public override string ShortcutContext
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return "CodeSnippets"; }
		}

		/// <summary>
		/// Integer percentage math loses precision: at height 400, setting 250 stores 250*100/400 =
		/// 62, and reading back gives 62*400/100 = 248.
		/// </summary>
		private int SplitterDistance
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return m_SplitterDistanceRatio * splitContainer.Height / 100; }
			[MethodImpl(MethodImplOptions.NoInlining)]
			set { m_SplitterDistanceRatio = value * 100 / splitContainer.Height; }
		}
		#endregion

		#region Methods
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void TogglePreview(bool changeOptionSettings)
		{
			// The argument only decides whether the new state is saved as the ShowSnippetPreview
			// option.
			splitContainer.Collapsed = !splitContainer.Collapsed;
			bool preview = !splitContainer.Collapsed;
			btPreview.Down = preview;
			// UpdatePreview does nothing while collapsed, so the content is refreshed on
			// expanding.
			if (preview)
				UpdatePreview();
			if (changeOptionSettings)
				ZalbeLiaOptionGroup.ShowSnippetPreview = preview;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void SetupLayout(IVisualStyleService visualOptionGroup)
		{
			// Applies the shared tool-window layout and takes the preview background from the menu
			// bar skin color.
			MiscUtils.SetToolWindowControlLayout(this, splitContainer);
			previewControl.BackColor = visualOptionGroup.GetColor(SkinColors.MenuBar);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateAdapterManager()
		{
			try
			{
				// The preview editor gets a fresh source for the selected provider's language each
				// time this runs; the host helper is created once per selected provider and then
				// reused.
				IIocContainer container = ServiceManager.GetContainer(GetSelectedHierarchy().ProviderId);

				// A new source in the provider's language is created on every call, while the
				// helper below is kept.
				previewEditor.Source = container.ResolveDbLanguage().CreateSource();
				previewEditor.Source.Moniker = "{585697F3-7443-4b62-B302-798264C41CEE}";
				if (m_adapterManager == null)
				{
					// The helper wraps the preview editor and a stub environment descriptor for
					// the provider; CreateAdapter(null) builds the adapter that UpdatePreview
					// inserts through.
					EnvironmentDescriptorStub env = new EnvironmentDescriptorStub(previewEditor, GetSelectedHierarchy().ProviderId);
					m_adapterManager = container.Resolve<IZalbeLiaWindowHostHelper>(previewEditor, env, null);
					m_adapterManager.CreateAdapter(null);
				}
			}
			catch (NotSupportedException ex)
			{
				// With Source reset to null, the next UpdatePreview calls this method again.
				Tracer.WriteException(ex);
				previewEditor.Source = null;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdatePreview(CodeSnippet selected)
		{
			// A null snippet leaves the editor as it is.
			if (selected == null)
				return;

			// A null source means the adapter has not been set up for the selected provider yet,
			// or the last attempt failed.
			if (previewEditor.Source == null)
				UpdateAdapterManager();

			// If no adapter could be built, the preview stays empty.
			if (m_adapterManager != null && m_adapterManager.Adapter != null)
				m_adapterManager.Adapter.InsertSnippet(selected);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdatePreview()
		{
			// Leaves when collapsed, and when ReadOnly is already false, which means an update is
			// in progress.
			if (splitContainer.Collapsed || !previewEditor.ReadOnly)
				return;
			
			// The editor is made writable so Text and the insertion can change it; the finally
			// block restores read-only even if insertion throws.
			previewEditor.ReadOnly = false;
			try
			{
				previewEditor.Text = "";
				CodeSnippetNode selected = hierarchyControl.GetSelectedNode() as CodeSnippetNode;
				Control control = (Control)previewEditor;
				if (selected != null && selected.Snippet != null)
				{
					// An invalid snippet hides the editor, exposing lblPreview (sent to the back
					// at construction) with a message formatted from the snippet's title.
					if (selected.Validate())
					{
						control.SuspendLayout();

						UpdatePreview(selected.Snippet);
						// Vertical scrolling only for the preview.
						previewEditor.SetProperty("ScrollBars", ScrollBars.None | ScrollBars.Vertical);
						control.ResumeLayout();
						control.Visible = true;
						// Moves the caret to the start so the preview shows from the top.
						previewEditor.CaretPosition = Point.Empty;
					}
					else
					{
						lblPreview.Text = string.Format(CultureInfo.InvariantCulture, ZalbeLiaSR.InvalidSnippet, selected.Snippet.Title);
						control.Visible = false;
					}
				}
				else
				{
					// With no snippet selected (nothing, or a folder), the default prompt is shown
					// instead.
					lblPreview.Text = ZalbeLiaRes.CodeSnippetsControl_lblPreview_Text;
					control.Visible = false;
				}
			}
			finally
			{
				previewEditor.ReadOnly = true;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private CodeSnippetHierarchy FindHierarchy(Guid providerId)
		{
			// Linear search; the first hierarchy whose provider id matches is returned, or null.
			foreach (CodeSnippetHierarchy hierarchy in m_Hierarchies)
			{
				if (hierarchy.ProviderId == providerId)
					return hierarchy;
			}

			return null;
		}
		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private CodeSnippetHierarchy GetInitialHierarchy()
		{
			CodeSnippetHierarchy hierarchy = null;

			// The active code editor's language id is matched against provider ids. The fallback
			// indexes m_Hierarchies[0], and the callers shown here run only when there are at
			// least two hierarchies.
			IDocument document = ServiceManager.Documents.ActiveDocument;
			ICodeEditor editor = document != null ? document.Window.ActiveView.Control as ICodeEditor : null;
			if (editor != null && editor.Source != null)
				hierarchy = FindHierarchy(editor.Source.Language.Id);

			return hierarchy ?? m_Hierarchies[0];
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void UpdateCommands()
		{
			// All three buttons are disabled when no hierarchy is selected; the preview button
			// state is synced only in the other branch.
			if (GetSelectedHierarchy() == null)
				btNewFolder.Enabled = btDelete.Enabled = btRefresh.Enabled = false;
			else
			{
				// Refresh and new folder are enabled only while the root collection exists.
				btNewFolder.Enabled = btRefresh.Enabled = GetSelectedHierarchy().RootSnippetCollection.Exists;
				// Delete needs at least one selected node.
				btDelete.Enabled = hierarchyControl.SelectedNodes.Count > 0;
				btPreview.Down = !splitContainer.Collapsed;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void MergeHierarchy(CodeSnippetHierarchy hierarchy, bool ask)
		{
			try
			{
				// Set before the call and cleared in finally, so merge-time events are ignored and
				// the flag is never left set after an exception.
				m_isUpdating = true;
				_codeSnippetService.MergeHierarchies(hierarchy, ask);
			}
			finally
			{
				m_isUpdating = false;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void RefreshSelectedHierarchy()
		{
			CodeSnippetHierarchy hierarchy = GetSelectedHierarchy();
			// Starts the refresh, then merges without asking the user.
			hierarchy.StartRefresh(null);
			MergeHierarchy(hierarchy, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Documents_DocumentActivated(IDocument document)
		{
			// Setting EditValue goes through edChooseLanguage_EditValueChanged, which rebuilds the
			// tree for the new provider.
			edChooseLanguage.EditValue = GetInitialHierarchy();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void Windows_WindowActiveViewChanged(IDocumentWindow window, IDocumentView oldView, IDocumentView newView)
		{
			edChooseLanguage.EditValue = GetInitialHierarchy();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void InsertCodeSnippet(CodeSnippetNode snippetNode)
		{
			// The document must implement ICodeSnippetTarget, otherwise nothing is inserted; its
			// window is activated afterwards to move focus to it.
			IDocument document = GetActiveOrCreateNewSqlDocument();
			
			if (document != null)
			{
				ICodeSnippetTarget target = document as ICodeSnippetTarget;
				if (target != null)
				{
					target.InsertSnippet(snippetNode.Snippet);
					document.Window.Activate();
				}
			}
		}

		/// <summary>
		/// Creates new SQL document if the is no active one and return the active or newly created document.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public IDocument GetActiveOrCreateNewSqlDocument()
		{
			IIocContainer container = ServiceManager.GetContainer(GetSelectedHierarchy().ProviderId);

			IDocument document = ServiceManager.Documents.ActiveDocument;
			IDatabaseProviderObjectFactory dbFactory = container.Resolve<IDatabaseProviderObjectFactory>();
			ICodeEditor codeEditor = null;
			// The active document is reused only when it was made by the provider's editor factory
			// and its active view is a writable code editor with a source.
			if (document != null && document.EditorFactoryId == dbFactory.EditorFactoryId && document.Window != null && document.Window.ActiveView != null)
				codeEditor = document.Window.ActiveView.Control as ICodeEditor;

			if (codeEditor == null || codeEditor.ReadOnly || codeEditor.Source == null)
			{

				document = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(string.Empty, "Text"),
																   "Code",
																   dbFactory.EditorFactoryId,
																   true);
				if (document != null)
					ServiceManager.Windows.CreateDocumentWindow(document);
			}

			return document;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private T GetFirstItem<T>(object value)
		{
			// Returns value itself when it is a T; otherwise the first element of an enumerable
			// cast to T, e.g. an array holding one CodeSnippetNode gives that node; anything else
			// gives default(T).
			if (value is T)
				return (T)value;

			IEnumerable enumerable = value as IEnumerable;
			if (enumerable != null)
			{
				IEnumerator enumerator = enumerable.GetEnumerator();
				enumerator.Reset();
				enumerator.MoveNext();
				return (T)enumerator.Current;
			}

			return default(T);
		}
		#endregion

		#region Event handlers
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void lbTests_DoubleClick(object sender, NodeEventArgs e)
		{
			// Double-clicking a folder does nothing.
			CodeSnippetNode snippetNode = e.Node as CodeSnippetNode;
			if (snippetNode != null)
				InsertCodeSnippet(snippetNode);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void _codeSnippetService_HierarchyMerged(object sender, EventArgs<CodeSnippetHierarchy> e)
		{
			// Merges the service reports for its own calls are ignored; others are applied to the
			// local copy with the same provider id, with ask set to true.
			if (!m_isUpdating)
				MergeHierarchy(FindHierarchy(e.Value.ProviderId), true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btRefresh_ItemClick(object sender, Arguments e)
		{
			// Without a hierarchy it only disables the buttons.
			if (GetSelectedHierarchy() != null)
				RefreshSelectedHierarchy();
			else
				UpdateCommands();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btDelete_ItemClick(object sender, Arguments e)
		{
			// With multiple selection only the first selected node is deleted.
			INode selectedNode = hierarchyControl.SelectedNodes.Count > 0 ? hierarchyControl.SelectedNodes[0] : null;
			if (selectedNode != null)
			{
				hierarchyControl.DeleteNode(selectedNode);
				UpdateCommands();
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btNewFolder_ItemClick(object sender, Arguments e)
		{
			// The folder goes into the selected folder, into the parent of a selected snippet, or
			// into the root when nothing is selected.
			if (GetSelectedHierarchy() == null)
			{
				UpdateCommands();
				return;
			}
			INode node = null;
			if (hierarchyControl.SelectedNodes.Count > 0)
				node = hierarchyControl.SelectedNodes[0];
			if (node != null)
			{
				if (node is CodeSnippetNode)
					node = node.ParentNode;
			}
			else
				node = GetSelectedHierarchy().RootSnippetCollection;
			((CodeSnippetCollection)node).AddNewFolder();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btPreview_ItemClick(object sender, Arguments e)
		{
			TogglePreview(true);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void btSnippetManager_ItemClick(object sender, Arguments e)
		{
			// Passes the last selected node (possibly null) to the manager command.
			ServiceManager.Commands.InvokeCommand("SnippetManager", "CodeSnippets", node0);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void hierarchyControl_SelectionChanged(object sender, EventArgs e)
		{
			INode selectedNode = null;
			if (hierarchyControl.SelectedNodes.Count > 0)
				selectedNode = hierarchyControl.SelectedNodes[0];
			// Events that keep the same first selected node do nothing; otherwise the node's
			// BrowseObject is shown as the window's selected object.
			if (node0 != selectedNode)
			{
				((ISelectedObjectsContainer)Window).SelectedObject = selectedNode != null ? selectedNode.BrowseObject : null;
				UpdateCommands();
				UpdatePreview();
				node0 = selectedNode;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeSnippetHierarchy_NodeChanged(object sender, NodeEventArgs e)
		{
			// The preview is refreshed only when the changed node is the one selected; the change
			// is then merged like any other.
			if (e.Node == hierarchyControl.GetSelectedNode())
				UpdatePreview();
			CodeSnippetHierarchy_NodeAdded(sender as CodeSnippetHierarchy);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void edChooseLanguage_EditValueChanged(object sender, EventArgs e)
		{
			// A provider switch disposes the helper and clears the source, so the next preview
			// builds an adapter for the new language; the tree is rebuilt with only the new
			// hierarchy.
			if (m_adapterManager != null)
			{
				m_adapterManager.Dispose();
				m_adapterManager = null;
			}
			previewEditor.Source = null;
			hierarchyControl.ClearHierarchies();
			hierarchyControl.AddHierarchy((CodeSnippetHierarchy)edChooseLanguage.EditValue);
			UpdateCommands();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeSnippetHierarchy_NodeAdded(object sender, object e)
		{
			// Adapts the differing event signatures to the single merge path.
			CodeSnippetHierarchy_NodeAdded(sender as CodeSnippetHierarchy);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void CodeSnippetHierarchy_NodeAdded(CodeSnippetHierarchy hierarchy)
		{
			if (!m_isUpdating)
				MergeHierarchy(hierarchy, false);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void splitContainer_SplitterMoved(object sender, EventArgs e)
		{
			// Only positions changed while the split container has focus are recorded, so the
			// pixel position OnSizeChanged applies does not overwrite the ratio.
			if (splitContainer.Focused)
				SplitterDistance = splitContainer.SplitterPosition;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void splitContainer_SplitGroupPanelCollapsed(object sender, SplitGroupPanelCollapsedEventArgs e)
		{
			// Keeps the toggle button in step when the panel collapses by other means.
			btPreview.Down = !splitContainer.Collapsed;
		}
		#endregion

		#region ICommandTarget Members

		public bool IsAvaliable
		{
			// Commands apply only while the window is on screen and the tree has focus.
			[MethodImpl(MethodImplOptions.NoInlining)]
			get { return this.IsOnScreen && hierarchyControl.Focused; }
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void UpdateCommand(ICommand command, ref CommandStatus status, object instance)
		{
			// Names not listed keep their current state.
			switch (command.Name)
			{
				case "NewFolder":
					// NewFolder is offered only for a selected, valid folder.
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
					CodeSnippetHierarchy hierarchy = GetSelectedHierarchy();
					// Refresh stays visible but is enabled only when the root collection exists.
					command.Enabled = hierarchy != null && hierarchy.RootSnippetCollection.Exists;
					command.Visible = true;
					break;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void InvokeCommand(ICommand command, ref CommandStatus status, object instance)
		{
			switch (command.Name)
			{
				case "NewFolder":
					// The cast relies on UpdateCommand having enabled NewFolder only when a folder
					// is selected.
					CodeSnippetCollection collection = (CodeSnippetCollection)hierarchyControl.GetSelectedNode();
					collection.AddNewFolder();
					break;
				case "InsertIntoDocument":
					// The snippet comes from the command's instance, not from the tree selection.
					CodeSnippetNode snippetNode = GetFirstItem<CodeSnippetNode>(instance);
					InsertCodeSnippet(snippetNode);
					break;
				case "TogglePreview":
					TogglePreview(true);
					break;
				case "Refresh":
					RefreshSelectedHierarchy();
					break;
			}
		}
		#endregion
	}
}

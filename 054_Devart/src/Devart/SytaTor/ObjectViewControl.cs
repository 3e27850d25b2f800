/*
 * Shows the current project's object hierarchy in a tree and lets the user filter it with a search
 * phrase typed or picked in a toolbar combo box. The constructor subscribes to project-service
 * events, and ViewProject hooks node and repository events on the shown project and builds its
 * view hierarchy; DetachProject unhooks them. Search puts a search-result hierarchy in the tree in
 * place of the project hierarchy, and ShowObjectView puts the project hierarchy back. Refreshes
 * that arrive while the window is hidden or showing results set projectRefreshNeeded, which
 * OnVisibleChanged or ShowObjectView later replay through RefreshHierarchy, keeping expanded and
 * selected nodes. Past phrases fill the combo box below a fixed clear-search entry at index 0 and
 * are kept in the current user's registry.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SytaTor.Utils;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.SytaTor.Controls;
using Microsoft.Win32;
using DevExpress.XtraBars;
using DevExpress.XtraEditors.Repository;
using HierarchyControl = Devart.SytaTor.UI.Tree.HierarchyControl;
using NodeEventHandler = System.EventHandler<Devart.Shell.NodeEventArgs>;
using ImageList = Devart.Shell.ImageConsts;
using LineBoxVisibility = Crownwood.DotNetMagic.Controls.LineBoxVisibility;

namespace Devart.SytaTor
{
	public class ObjectViewControl : ToolWindowControl
	{
		/// <summary>
		/// Caps the combo box item count, the clear-search entry included; UpdateItemList trims to
		/// it.
		/// </summary>
		private const int MaxCount = 20;
		private System.ComponentModel.IContainer components;
		private DevExpress.XtraBars.BarManager barManager;
		private DevExpress.XtraBars.BarDockControl barDockControlTop;
		private DevExpress.XtraBars.BarDockControl barDockControlBottom;
		private DevExpress.XtraBars.BarDockControl barDockControlLeft;
		private DevExpress.XtraBars.BarDockControl barDockControlRight;
		private DevExpress.XtraBars.BarEditItem cbSearch;
		private DevExpress.XtraEditors.Repository.RepositoryItemComboBox riSearch;
		private DevExpress.XtraBars.BarButtonItem btStartSearch;
		private DevExpress.XtraBars.BarButtonItem btClearSearch;
		private DevExpress.XtraBars.BarButtonItem btNavigateBackward;
		private DevExpress.XtraBars.BarButtonItem btNavigateForward;
		private DevExpress.XtraBars.Bar codeExplorerToolBar;
		private HierarchyControl tvMainView;
		private DevExpress.XtraBars.BarAndDockingController barAndDockingController;

		/// <summary>
		/// Shown as the combo box null text when no phrase is entered.
		/// </summary>
		private readonly string instructionText;
		/// <summary>
		/// Always item 0 of the combo box; choosing it returns from search results to the full
		/// view.
		/// </summary>
		private readonly string clearSearchItemText;
		private MruList mruList = new MruList();

		/// <summary>
		/// View hierarchy of the attached project, or null when no project is shown.
		/// </summary>
		private IProjectView currentHierarchy;
		/// <summary>
		/// Set when a refresh had to be deferred; cleared once RefreshHierarchy runs on the project
		/// view.
		/// </summary>
		private bool projectRefreshNeeded = false;
		/// <summary>
		/// Non-null only while search results are in the tree instead of currentHierarchy.
		/// </summary>
		private IHierarchy searchHierarchy = null;
		/// <summary>
		/// Handlers are kept in fields so the same instances can be unsubscribed in DetachProject.
		/// </summary>
		private NodeEventHandler nodeDeleted;
		private NodeEventHandler nodeChanged;
		private EventHandler repositoryUpdatedHandler;

		/// <summary>
		/// Lets Repository_Updated queue RefreshView onto the marshaling control's thread.
		/// </summary>
		private delegate void RefreshViewDelegate();

		public static System.Windows.Forms.Control ObjectViewControlCreator()
		{
			return new ObjectViewControl();
		}

		public ObjectViewControl()
		{
			// The id is handed back to Tracer.Leave at the end of the constructor.
			int id = Tracer.Enter("ObjectViewControl");
			instructionText = ProjectsSR.ObjectView_StartSearchItemText;
			clearSearchItemText = ProjectsSR.ObjectView_ClearSearchItemText;
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			InitializeTexts();
			HelpKeyword = HelpKeywords.ObjectView;
						VisualStyle visualStyle = ServiceManager.VisualStyle.Style;
			barAndDockingController.PaintStyleName = ControlsHelper.GetDevExpressStyle(visualStyle);
			barAndDockingController.LookAndFeel.UseDefaultLookAndFeel = false;
			barAndDockingController.LookAndFeel.Style = DevExpress.LookAndFeel.LookAndFeelStyle.Style3D;

			MiscUtils.SetToolWindowControlLayout(this, tvMainView);
			barManager.Images = ServiceManager.Images.ImageList; 
			btStartSearch.ImageIndex = ServiceManager.Images.GetImageIndex(ImageList.Find);
			btClearSearch.ImageIndex = ServiceManager.Images.GetImageIndex(ImageList.ClearAll);
			btNavigateBackward.ImageIndex = ServiceManager.Images.GetImageIndex(ImageList.LeftArrow);
			btNavigateForward.ImageIndex = ServiceManager.Images.GetImageIndex(ImageList.RightArrow);
			nodeDeleted = new NodeEventHandler(ProjectView_NodeDeleted);
			nodeChanged = new NodeEventHandler(ProjectView_NodeChanged);
			repositoryUpdatedHandler = new EventHandler(Repository_Updated);
			ServiceManager.Projects.CurrentProjectChanged += new ProjectEventHandler(ServiceManager_CurrentProjectChanged);
			ServiceManager.Projects.ProjectRemoved += new ProjectEventHandler(ServiceManager_ProjectRemoved);
			// Added before the registry phrases so it stays at index 0, which UpdateItemList and
			// SaveItemListToRegistry rely on.
			riSearch.Items.Add(clearSearchItemText);
			LoadItemListFromRegistry();
			// A project that is already current when the window is created is shown at once.
			if (ServiceManager.Projects.CurrentProject != null)
			{
				RefreshProjectView(ServiceManager.Projects.CurrentProject);
				RefreshView();
			}			
			mruList.ItemName = "Search";
			mruList.MaxCount = MaxCount;
			if (ServiceManager.Shell.IdeType.ToString() != "BDS" || ServiceManager.Shell.IdeType.ToString() != "VS")
				cbSearch.Edit.KeyUp += new KeyEventHandler(cbSearch_Edit_KeyUp);
			Tracer.Leave(id);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (barManager != null)
				{
					barManager.Dispose();
					barManager = null;
				}
				if (components != null)
				{
					components.Dispose();
				}
				// Delegate removal matches by target and method, so new delegate instances
				// unsubscribe the handlers added in the constructor.
				ServiceManager.Projects.CurrentProjectChanged -= new ProjectEventHandler(ServiceManager_CurrentProjectChanged);
				ServiceManager.Projects.ProjectRemoved -= new ProjectEventHandler(ServiceManager_ProjectRemoved);
				// Unhooks node and repository events from the shown project so it stops calling
				// into this control.
				if (currentHierarchy != null)
					DetachProject(currentHierarchy.Project);
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Gets context of short keys.
		/// </summary>
		/// <value>Context of short keys.</value>
		public override string ShortcutContext
		{
			get
			{
				return "ProjectManager";
			}
		}


		#region Private

		/// <summary>
		/// The tree allows multiple selection; only the first selected node is used, or null when
		/// none is selected.
		/// </summary>
		private INode SelectedNode
		{
			get
			{
				INode node = null;
				if (this.tvMainView.SelectedNodes.Count > 0)
				{
					node = this.tvMainView.SelectedNodes[0];
				}
				return node;
			}
		}

		/// <summary>
		/// Refreshes if needed.
		/// </summary>
		/// <param name="e"></param>
		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged (e);

			// On first showing, the project hierarchy is built; later showings replay a deferred
			// refresh.
			if (Visible && CanFocus && ServiceManager.Projects.CurrentProject != null)
			{
				if (currentHierarchy == null)
					ViewProject(ServiceManager.Projects.CurrentProject);
				else if (projectRefreshNeeded)
					RefreshHierarchy((IHierarchy)currentHierarchy);
				projectRefreshNeeded = false;
			}
		}

		/// <summary>
		/// Refreshes hierarchy with preserving expanded nodes and selected node.
		/// </summary>
		/// <param name="hierarchy">Target hierarchy</param>
		private void RefreshHierarchy(IHierarchy hierarchy)
		{
			// BeginUpdate is paired with EndUpdate at the end of the method.
			tvMainView.BeginUpdate();
			System.Collections.Generic.List<string> expandedPaths = new System.Collections.Generic.List<string>();
			INode node = SelectedNode;
			string selPath = null;
			if (node != null)
			{
				// The selection is saved as a path so ExpandPath can find it again after the
				// refresh.
				selPath = tvMainView.GetNodePath(node);
			}
			System.Collections.IList children = hierarchy.GetChildren(null);
			foreach (INode child in children)
			{
				CollectExpandedPath(child, expandedPaths);
			}
			// Runs only after the expanded paths are captured, because those paths are re-expanded
			// afterwards.
			hierarchy.StartRefresh(null);
			foreach (string expandedPath in expandedPaths)
			{
				hierarchy.ExpandPath(expandedPath, true, false, false);
			}
			// selPath is null when nothing was selected, so the result is checked before
			// selecting.
			node = hierarchy.ExpandPath(selPath, false, false, false);
			if (node != null)
			{
				tvMainView.SelectNode(node, true);
			}
			tvMainView.EndUpdate();
		}

		/// <summary>
		/// Returns true when node is expanded, and records node's path only if none of its children
		/// is expanded, so only the deepest expanded nodes are kept. For example, with A expanded,
		/// its child B expanded and B's children collapsed, only B's path is added. The
		/// non-short-circuit &amp;= makes every child be visited. An expanded node with null
		/// children returns true and adds nothing.
		/// </summary>
		private bool CollectExpandedPath(INode node,  System.Collections.Generic.List<string> expandedPathList)
		{
			if (node.IsExpanded)
			{
				System.Collections.IList children = ((IHierarchy)currentHierarchy).GetChildren(node);
				if (children != null)
				{
					bool isChildrenCollapsed = true;
					foreach (INode child in children)
					{
						isChildrenCollapsed &= !CollectExpandedPath(child, expandedPathList);
					}
					if (isChildrenCollapsed) 
					{
						expandedPathList.Add(tvMainView.GetNodePath(node));
					}
				}
				return true;
			}
			return false;
		}


		/// <summary>
		/// Loads list of search phrases from registry.
		/// </summary>
		private void LoadItemListFromRegistry()
		{
			// Opened read-only; when the key is missing the MRU list stays empty and only the
			// clear entry is listed.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\");
			mruList.ItemList.Clear();
			if (key != null)
			{			
				mruList.LoadFromRegistry(key, "Object View Search");
				//Loading MRU items
				foreach (string item in mruList.ItemList)
				{
					riSearch.Items.Add(item);
				}
				key.Close();
			}
		}
		/// <summary>
		/// Saves list of search phrases to registry.
		/// </summary>
		private void SaveItemListToRegistry()
		{
			// Opened writable; when the key is missing nothing is saved.
			RegistryKey key = Registry.CurrentUser.OpenSubKey(ServiceManager.Shell.GetRegistryRoot() + "MRU Lists\\",true);
			mruList.ItemList.Clear();
			if (key != null)
			{
				// Walks from the last item down to index 1, so the clear-search entry is never
				// stored.
				for (int i = (riSearch.Items.Count - 1); i >= 1; i--)
					mruList.AddItem((string)riSearch.Items[i]);
				mruList.SaveToRegistry(key, "Object View Search");
				key.Close();
			}
		}
		/// <summary>
		/// Updates list of search phrases.
		/// </summary>
		private void UpdateItemList()
		{
			// Removes an equal earlier entry first, so a repeated phrase moves up rather than
			// appearing twice.
			for(int i = 0; i < riSearch.Items.Count; i++)
			{
				if (riSearch.Items[i].Equals(cbSearch.EditValue))
				{
					riSearch.Items.RemoveAt(i);
					break;
				}
			}
			// With 20 items, a new phrase drops index 19 and is inserted at 1, keeping the count
			// at 20.
			if (riSearch.Items.Count == MaxCount)
				riSearch.Items.RemoveAt(MaxCount-1);				
			// Index 1 is the slot just below the clear-search entry.
			riSearch.Items.Insert(1,cbSearch.EditValue);
		}
		/// <summary>
		/// Closes the toolbar's active editor when Enter is pressed.
		/// </summary>
		private void cbSearch_Edit_KeyUp(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Enter)
				barManager.SelectionInfo.CloseEditor();
		}

		/// <summary>
		/// Searches items with the given search criteria
		/// </summary>
		private void Search()
		{
			if (currentHierarchy == null)
				return;
			// A whitespace-only entry trims to empty and is rejected with a warning, putting focus
			// back on the combo box.
			string inputText = cbSearch.EditValue != null ? cbSearch.EditValue.ToString().Trim() : null;

			if (string.IsNullOrEmpty(inputText))
			{
				ServiceManager.Messages.ShowWarning(ServiceManager.MainWindow,ProjectsSR.EnterSearchString);
				cbSearch.Links[0].Focus();
				return;
			}

			//Searches by the given string
			UpdateItemList();
			SaveItemListToRegistry();
			if (searchHierarchy != null)
				tvMainView.RemoveHierarchy(searchHierarchy);
			if(currentHierarchy != null)
				tvMainView.RemoveHierarchy(currentHierarchy);
			// The result hierarchy replaces both the project and any earlier results; the tree
			// styling set below is reverted by ShowObjectView.
			searchHierarchy = currentHierarchy.Search(cbSearch.EditValue.ToString());
			tvMainView.AddHierarchy(searchHierarchy);
			tvMainView.LineVisibility = LineBoxVisibility.Nowhere;
			tvMainView.BoxVisibility = LineBoxVisibility.Nowhere;
			tvMainView.BorderIndent.Left = 5;
			tvMainView.BorderIndent.Top = 3;
			btClearSearch.Enabled = true;
		}

		/// <summary>
		/// Shows full object view
		/// </summary>
		private void ShowObjectView()
		{
			// Clearing EditValue shows the instruction text again.
			riSearch.NullText = instructionText;
			cbSearch.EditValue = null;
			// Only acts while results are shown; a refresh deferred during the search is replayed
			// once the project hierarchy is back.
			if (searchHierarchy != null)
			{
				//Shows full information
				tvMainView.RemoveHierarchy(searchHierarchy);
				tvMainView.AddHierarchy(currentHierarchy);
				tvMainView.LineVisibility = LineBoxVisibility.Everywhere;
				tvMainView.BoxVisibility = LineBoxVisibility.Everywhere;
				tvMainView.BorderIndent.ResetLeft();
				tvMainView.BorderIndent.ResetTop();
				searchHierarchy = null;
				if (projectRefreshNeeded)
				{
					RefreshHierarchy((IHierarchy)currentHierarchy);
					projectRefreshNeeded = false;
				}
				btClearSearch.Enabled = false;
			}
		}

		/// <summary>
		/// Does nothing when the given project is already shown; otherwise unhooks the old project,
		/// drops any results and hooks the new one.
		/// </summary>
		private void ViewProject(IProject project)
		{
			if (currentHierarchy == null || currentHierarchy.Project != project)
			{
				if (currentHierarchy != null)
				{
					DetachProject(currentHierarchy.Project);
					tvMainView.RemoveHierarchy(currentHierarchy);
				}
				if (searchHierarchy != null)
				{
					tvMainView.RemoveHierarchy(searchHierarchy);
					searchHierarchy = null;
				}

				((IHierarchy)project).NodeDeleted += this.nodeDeleted;
				((IHierarchy)project).NodeChanged += this.nodeChanged;
				project.Repository.RepositoryUpdated += this.repositoryUpdatedHandler;

				currentHierarchy = project.CreateViewHierarchy();
				tvMainView.AddHierarchy(currentHierarchy);
				// The hierarchy was just built, so no earlier deferred refresh still applies.
				projectRefreshNeeded = false;
			}
		}

		private void DetachProject(IProject project)
		{
			// A null project is ignored.
			if (project != null)
			{
				((IHierarchy)project).NodeDeleted -= this.nodeDeleted;
				((IHierarchy)project).NodeChanged -= this.nodeChanged;
				project.Repository.RepositoryUpdated -= this.repositoryUpdatedHandler;
			}
		}
		
		/// <summary>
		/// With the project view shown, refreshes now when the window is visible and focusable or
		/// the IDE type is BDS, subject to AllowRefresh, and otherwise defers. With results shown,
		/// or when hidden, refreshes the results if any and marks the project view for a later
		/// refresh.
		/// </summary>
		private void RefreshView()
		{
			if (currentHierarchy != null && searchHierarchy == null)
			{
				if ((Visible && CanFocus) || ServiceManager.Shell.IdeType.ToString() == "BDS")
				{
					if (currentHierarchy.AllowRefresh)
						RefreshHierarchy((IHierarchy)currentHierarchy);
				}
				else
				{
					projectRefreshNeeded = true;
				}
			}
			else
			{
				if (searchHierarchy != null || !Visible || !CanFocus)
				{
					if (searchHierarchy != null)
						RefreshHierarchy(searchHierarchy);
					projectRefreshNeeded = true;
				}
			}
		}

		/// <summary>
		/// Sets the caption to "Caption - Name" of the current project, or to the plain caption
		/// when there is none.
		/// </summary>
		private void UpdateWindowText()
		{
			IProjectService projectService = ServiceManager.Projects;

			IToolWindow window = ServiceManager.Windows.FindToolWindow(ToolWindows.ObjectView);
			if (projectService.CurrentProject != null)
			{
				window.FullCaption = window.Caption + " - " + projectService.CurrentProject.Name;
			}
			else
			{
				window.FullCaption = window.Caption;
			}
		}

		/// <summary>
		/// Updates controls
		/// </summary>
		/// <param name="project">Base project</param>
		private void RefreshProjectView(IProject project)
		{
			// Search controls start disabled and are disabled again by
			// ServiceManager_ProjectRemoved.
			btStartSearch.Enabled = true;
			cbSearch.Enabled = true;
			ViewProject(project);
			UpdateWindowText();
		}		

		/// <summary>
		/// Passes the selected node's BrowseObject to the tool window's SelectedObject; no
		/// selection sets it to null.
		/// </summary>
		private void RefreshBrowseObject()
		{
			IToolWindow w = ServiceManager.Windows.FindToolWindow(ToolWindows.ObjectView);
			if (w == null)
				return;
			INode node = SelectedNode;
			w.SelectedObject = (node == null) ? null : node.BrowseObject;
		}


		#endregion

		#region Designer generated code

		/// <summary>
		/// The navigation and search buttons and the combo box start disabled.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			this.barManager = new DevExpress.XtraBars.BarManager();
			this.codeExplorerToolBar = new DevExpress.XtraBars.Bar();
			this.btNavigateBackward = new DevExpress.XtraBars.BarButtonItem();
			this.btNavigateForward = new DevExpress.XtraBars.BarButtonItem();
			this.cbSearch = new DevExpress.XtraBars.BarEditItem();
			this.riSearch = new DevExpress.XtraEditors.Repository.RepositoryItemComboBox();
			this.btStartSearch = new DevExpress.XtraBars.BarButtonItem();
			this.btClearSearch = new DevExpress.XtraBars.BarButtonItem();
			this.barAndDockingController = new DevExpress.XtraBars.BarAndDockingController(this.components);
			this.barDockControlTop = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlBottom = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlLeft = new DevExpress.XtraBars.BarDockControl();
			this.barDockControlRight = new DevExpress.XtraBars.BarDockControl();
			this.tvMainView = new HierarchyControl();
			((System.ComponentModel.ISupportInitialize)(this.barManager)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.riSearch)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).BeginInit();
			this.SuspendLayout();
			// 
			// barManager
			// 
			this.barManager.AllowQuickCustomization = false;
			this.barManager.AllowCustomization = false;
			this.barManager.AllowShowToolbarsPopup = false;
			this.barManager.Bars.AddRange(new DevExpress.XtraBars.Bar[] {
																																	this.codeExplorerToolBar});
			this.barManager.Controller = this.barAndDockingController;
			this.barManager.DockControls.Add(this.barDockControlTop);
			this.barManager.DockControls.Add(this.barDockControlBottom);
			this.barManager.DockControls.Add(this.barDockControlLeft);
			this.barManager.DockControls.Add(this.barDockControlRight);
			this.barManager.Form = this;
			this.barManager.Items.AddRange(new DevExpress.XtraBars.BarItem[] {
																																 this.cbSearch,
																																 this.btStartSearch,
																																 this.btClearSearch,
																																 this.btNavigateBackward,
																																 this.btNavigateForward});
			this.barManager.MaxItemId = 15;
			this.barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.SlideVerticalNegative;
			this.barManager.RepositoryItems.AddRange(new DevExpress.XtraEditors.Repository.RepositoryItem[] {
																																				 this.riSearch});
			// 
			// codeExplorerToolBar
			// 
			this.codeExplorerToolBar.BarName = "codeExplorerToolBar";
			this.codeExplorerToolBar.DockCol = 0;
			this.codeExplorerToolBar.DockRow = 0;
			this.codeExplorerToolBar.DockStyle = DevExpress.XtraBars.BarDockStyle.Top;
			this.codeExplorerToolBar.LinksPersistInfo.AddRange(new DevExpress.XtraBars.LinkPersistInfo[] {
																																																		new DevExpress.XtraBars.LinkPersistInfo(this.btNavigateBackward, true),
																																																		new DevExpress.XtraBars.LinkPersistInfo(this.btNavigateForward),
																																																		new DevExpress.XtraBars.LinkPersistInfo(this.cbSearch),
																																																		new DevExpress.XtraBars.LinkPersistInfo(this.btStartSearch),
																																																		new DevExpress.XtraBars.LinkPersistInfo(this.btClearSearch)});
			this.codeExplorerToolBar.OptionsBar.AllowQuickCustomization = false;
			this.codeExplorerToolBar.OptionsBar.DrawDragBorder = false;
			this.codeExplorerToolBar.OptionsBar.DisableClose = true;
			this.codeExplorerToolBar.OptionsBar.DisableCustomization = true;
			this.codeExplorerToolBar.OptionsBar.UseWholeRow = true;
			// 
			// btNavigateBackward
			// 
			this.btNavigateBackward.Enabled = false;
			this.btNavigateBackward.Id = 9;
			this.btNavigateBackward.Name = "btNavigateBackward";
			this.btNavigateBackward.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
			this.btNavigateBackward.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btNavigateBackward_ItemClick);
			// 
			// btNavigateForward
			// 
			this.btNavigateForward.Enabled = false;
			this.btNavigateForward.Id = 10;
			this.btNavigateForward.Name = "btNavigateForward";
			this.btNavigateForward.Visibility = DevExpress.XtraBars.BarItemVisibility.Always;
			this.btNavigateForward.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btNavigateForward_ItemClick);
			// 
			// cbSearch
			// 
			this.cbSearch.AutoFillWidth = true;
			this.cbSearch.Edit = this.riSearch;
			this.cbSearch.Enabled = false;
			this.cbSearch.Id = 6;
			this.cbSearch.Name = "cbSearch";
			this.cbSearch.EditValueChanged += new System.EventHandler(this.cbSearch_EditValueChanged);
			// 
			// riSearch
			// 
			this.riSearch.AutoComplete = false;
			this.riSearch.AutoHeight = false;
			this.riSearch.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Default;
			this.riSearch.Buttons.AddRange(new DevExpress.XtraEditors.Controls.EditorButton[] {
																																													new DevExpress.XtraEditors.Controls.EditorButton(DevExpress.XtraEditors.Controls.ButtonPredefines.DropDown)});
			this.riSearch.NullText = this.instructionText;
			this.riSearch.Name = "riSearch";
			this.riSearch.UseCtrlScroll = true;
			// 
			// btStartSearch
			// 
			this.btStartSearch.Enabled = false;
			this.btStartSearch.Id = 7;
			this.btStartSearch.Name = "btStartSearch";
			this.btStartSearch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btStartSearch_ItemClick);
			// 
			// btClearSearch
			// 
			this.btClearSearch.Enabled = false;
			this.btClearSearch.Id = 8;
			this.btClearSearch.Name = "btClearSearch";
			this.btClearSearch.ItemClick += new DevExpress.XtraBars.ItemClickEventHandler(this.btClearSearch_ItemClick);
			// 
			// tvMainView
			// 
			this.tvMainView.AllowDefaultAction = false;
			this.tvMainView.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.tvMainView.BorderStyle = Crownwood.DotNetMagic.Controls.TreeBorderStyle.None;
			this.tvMainView.SelectMode = Crownwood.DotNetMagic.Controls.SelectMode.Multiple;
			this.tvMainView.Name = "tvMainView";
			this.tvMainView.ReadOnly = true;
			this.tvMainView.TabIndex = 6;
			this.tvMainView.CanNavigateChanged += new System.EventHandler(this.tvMainView_CanNavigateChanged);
			this.tvMainView.SelectionChanged += new System.EventHandler(this.tvMainView_SelectionChanged);
			// 
			// ObjectViewControl
			// 
			this.BackColor = System.Drawing.SystemColors.ControlDark;
			this.Controls.Add(this.tvMainView);
			this.Controls.Add(this.barDockControlLeft);
			this.Controls.Add(this.barDockControlRight);
			this.Controls.Add(this.barDockControlBottom);
			this.Controls.Add(this.barDockControlTop);
			this.Name = "ObjectViewControl";
			this.Size = new System.Drawing.Size(573, 425);
			((System.ComponentModel.ISupportInitialize)(this.barManager)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.riSearch)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.barAndDockingController)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion
		
		#region Init Texts
		/// <summary>
		/// Hints are taken from resources instead of being set in the designer code.
		/// </summary>
		private void InitializeTexts()
		{
			btNavigateBackward.Hint = ProjectsRes.ObjectViewControl_btNavigateBackwardHint;
			btNavigateForward.Hint = ProjectsRes.ObjectViewControl_btNavigateForwardHint;
			cbSearch.Hint = ProjectsRes.ObjectViewControl_cbSearchHint;
			btStartSearch.Hint = ProjectsRes.ObjectViewControl_btStartSearchHint;
			btClearSearch.Hint = ProjectsRes.ObjectViewControl_btClearSearchHint;
			
		}
		#endregion

		#region Events
		private void btStartSearch_ItemClick(object sender, ItemClickEventArgs e)
		{
			Search();
		}
		private void btClearSearch_ItemClick(object sender, ItemClickEventArgs e)
		{
			ShowObjectView();
		}
		private void ServiceManager_CurrentProjectChanged(IProject project)
		{
			RefreshProjectView(project);
		}
		private void ProjectView_NodeDeleted(object sender, NodeEventArgs e)
		{
			RefreshView();
		}
		/// <summary>
		/// Empties the tree, disables the search controls and unhooks the removed project.
		/// </summary>
		private void ServiceManager_ProjectRemoved(IProject project)
		{
			currentHierarchy = null;
			searchHierarchy = null;
			cbSearch.EditValue = null;
			tvMainView.ClearHierarchies();
			btStartSearch.Enabled = false;
			cbSearch.Enabled = false;
			btClearSearch.Enabled = false;
			DetachProject(project);
			UpdateWindowText();
		}
		private void ProjectView_NodeChanged(object sender, NodeEventArgs e)
		{
			// Only a change to a node with no parent refreshes the view and the caption.
			if (e.Node.ParentNode == null)
			{
				RefreshView();
				UpdateWindowText();
			}
		}
		/// <summary>
		/// The event may arrive on another thread; BeginInvoke queues RefreshView without waiting.
		/// </summary>
		private void Repository_Updated(object sender, System.EventArgs e)
		{
			if (ServiceManager.MarshalingControl.InvokeRequired)
			{
				ServiceManager.MarshalingControl.BeginInvoke(
					new RefreshViewDelegate(this.RefreshView));
				return;
			}
			RefreshView();
		}
		private void cbSearch_EditValueChanged(object sender, EventArgs e)
		{
			// Null or empty values are ignored, so ShowObjectView setting EditValue to null does
			// not start another search.
			if (cbSearch.EditValue != null && !cbSearch.EditValue.Equals(string.Empty))
			{
				if (cbSearch.EditValue.Equals(clearSearchItemText))
				{
					ShowObjectView();
				}
				else
					Search();
			}
		}
		/// <summary>
		/// Keeps the navigation buttons in step with the tree's back and forward history.
		/// </summary>
		private void tvMainView_CanNavigateChanged(object sender, EventArgs e)
		{
			btNavigateBackward.Enabled = tvMainView.CanNavigateBack;
			btNavigateForward.Enabled = tvMainView.CanNavigateForward;
		}

		private void tvMainView_SelectionChanged(object sender, EventArgs e)
		{
			RefreshBrowseObject();
		}
		private void btNavigateBackward_ItemClick(object sender, ItemClickEventArgs e)
		{
			tvMainView.NavigateBack();
		}
		private void btNavigateForward_ItemClick(object sender, ItemClickEventArgs e)
		{
			tvMainView.NavigateForward();
		}
		#endregion
	}
}

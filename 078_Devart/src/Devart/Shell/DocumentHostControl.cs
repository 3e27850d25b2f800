/*
 * Hosts a document's views as tab pages inside a TabbedGroups control. Normally one leaf holds
 * every view. When the document implements ISupportSplittedLayout and that layout is active, the
 * main view sits in one leaf and the additional views sit in a second leaf beside it. For
 * documents with more than one view, a bottom toolbar and a context menu let the user switch,
 * hide, show and swap views; buttons and tab pages carry their IDocumentView in Tag. The
 * ActiveView setter, OpenView, CloseView and SwapMainAndSubViews keep the selected tabs, the
 * VisibleViews list and the toolbar check marks in step, and the viewOpening counter keeps page
 * focus events from changing the active view during these moves.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using DevExpress.XtraBars;
using Crownwood.DotNetMagic.Controls;
using Devart.Shell.Controls;
using Devart.Shell.Utils;

using TabControl = Crownwood.DotNetMagic.Controls.TabControl;
using TabPage = Crownwood.DotNetMagic.Controls.TabPage;

namespace Devart.Shell
{
	[ToolboxItem(false)]
	internal class DocumentHostControl: UserControl
	{
		/// <summary>
		/// Main leaf share of the split in percent, restored when the splitter is double-clicked;
		/// the sub leaf gets 100 minus this.
		/// </summary>
		private const int DefaultMainSpace = 50;
		/// <summary>
		/// The TabControlCreated handler names the first tab control before mainLeaf exists, and
		/// EnsureSubLeafCreated renames both after a split.
		/// </summary>
		private const string MainTabControlName = "tabControl1";
		private const string SubTabControlName = "tabControl2";

		private IContainer components;
		private TabbedGroups viewsManager;
		private BarManager barManager;
		private PopupMenu popupMenu;
		private BarItem btnShowAdditionalViews;
		private BarCheckItem btnChangeLayout;
		private BarItem btnChangeMainView;
		private Bar toolBar;

		protected IDocument document;
		/// <summary>
		/// Every tab control the TabbedGroups currently holds, kept by the TabControlCreated and
		/// TabControlRemoved handlers so SetupVisualStyles can restyle each one.
		/// </summary>
		private List<TabControl> tabControls = new List<TabControl>();

		/// <summary>
		/// Last view accepted by the ActiveView setter; it changes only when the document does not
		/// cancel the switch.
		/// </summary>
		private IDocumentView activeView;
		/// <summary>
		/// While true, page focus does not change an existing active view, and a new sub leaf takes
		/// its shown or hidden state from IsMainViewProminent instead of always being shown.
		/// </summary>
		private bool isLoading;
		/// <summary>
		/// mainLeaf holds the main view, or every view in the normal layout. subLeaf stays null
		/// until a split is made and is reset to null when its tab control is removed with at most
		/// one page left.
		/// </summary>
		private TabGroupLeaf mainLeaf;
		private TabGroupLeaf subLeaf;
		/// <summary>
		/// Null when the document has a single view or does not implement ISupportSplittedLayout;
		/// splitted-layout paths test it first.
		/// </summary>
		private ISupportSplittedLayout supportSplittedLayout;
		/// <summary>
		/// Nesting depth of BeginViewOpening/EndViewOpening pairs; above zero, PageGotFocus leaves
		/// the active view alone.
		/// </summary>
		private int viewOpening;
		/// <summary>
		/// Guards PageGotFocus against re-entry while it is itself changing the active view.
		/// </summary>
		private bool inPageGotFocus;
		/// <summary>
		/// Page created early by EnsureSubLeafCreated for an additional view that has no control
		/// yet; OpenView takes it over instead of creating a second page for that view.
		/// </summary>
		private TabPage tabPageStub;
		/// <summary>
		/// One slot per document view, filled from index 0 in opening order. A page stays here
		/// after CloseView removes it from its tab control, so reopening only reinserts it.
		/// </summary>
		private TabPage[] openViews;
		private ResizeBar resizeBar;
		/// <summary>
		/// Set by a splitter double-click and consumed by the ResizeFinish handler, which then
		/// resets the split instead of storing the dragged position.
		/// </summary>
		private bool isDoubleClickPerformed;
		private bool drawBorders;

		public DocumentHostControl(IDocument document)
		{
			drawBorders = true;
			InitializeComponent();
			Dock = DockStyle.Fill;
			resizeBar = null;
			viewsManager.Font = WinUtils.FontTahoma;

			// The TabbedGroups starts with one leaf (AtLeastOneLeaf), which becomes the main leaf.
			mainLeaf = viewsManager.ActiveLeaf;
			this.document = document;

			openViews = new TabPage[document.Views.Count];

			// The BarManager, toolbar and popup menu exist only for documents with more than one
			// view; later code tests toolBar against null for the single-view case.
			if (document.Views.Count > 1)
			{
				supportSplittedLayout = document as ISupportSplittedLayout;

				barManager = new BarManager();
				barManager.Form = this;
				barManager.AllowCustomization = false;
				barManager.AllowShowToolbarsPopup = false;
				barManager.AllowQuickCustomization = false;
				barManager.Images = ServiceManager.Images.ImageList;

				barManager.Controller = new StyledBarAndDockingController();
				barManager.Controller.AppearancesBar.Bar.BackColor = Color.White;
				barManager.Controller.PropertiesBar.ScaleIcons = false;

				barManager.MenuAnimationType = DevExpress.XtraBars.AnimationType.System;

				// Registered in components so Dispose releases them with the rest.
				components.Add(barManager);
				components.Add(barManager.Controller);

				InitializeToolBar();
				InitializePopupMenu();
			}

			// Dispose removes this subscription, so the host does not outlive its service
			// registration.
			ServiceManager.VisualStyle.StyleChanged += new EventHandler(VisualStyleChanged);
			SetupVisualStyles();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// TryGetService lets Dispose run even when the visual style service is no longer
				// available.
				IVisualStyleService VisualStyleService = ServiceManager.TryGetService<IVisualStyleService>();
				if (VisualStyleService != null)
					VisualStyleService.StyleChanged -= VisualStyleChanged;

				if (components != null)
				{
					components.Dispose();
					components = null;
				}

				activeView = null;
				openViews = null;
				document = null;
				viewsManager = null;
			}

			base.Dispose(disposing);
		}

		#region Properties

		public virtual IDocumentView ActiveView
		{
			get { return activeView; }
			set
			{
				// Switches only if value is on a page of the leaf GetNeededLeaf picks for it;
				// otherwise the set does nothing. The document may veto through
				// OnActiveViewChanging. Either way the toolbar check marks are refreshed
				// afterwards.
				if (activeView != value)
				{
					IDocumentView oldActiveView = activeView;
					TabGroupLeaf obtainedLeaf = GetNeededLeaf(value);
					TabControl obtainedTabControl = obtainedLeaf.TabControl;
					foreach (TabPage tabPage in obtainedTabControl.TabPages)
					{
						if ((IDocumentView)tabPage.Tag == value)
						{
							bool cancel = false;
							document.OnActiveViewChanging(value, ref cancel);

							if (!cancel)
							{
								activeView = value;
								if (activeView.Control != null)
									tabPage.StartFocus = activeView.Control as Control;
								obtainedTabControl.SelectedTab = tabPage;
								// VisibleViews is rebuilt as the main view first, then the view
								// selected in the sub leaf if one exists.
								if (supportSplittedLayout != null)
								{
									supportSplittedLayout.VisibleViews.Clear();
									supportSplittedLayout.VisibleViews.Add(MainView);
									if (subLeaf != null)
										supportSplittedLayout.VisibleViews.Add(subLeaf.TabControl.SelectedTab.Tag as IDocumentView);
								}
								document.OnActiveViewChanged(value);
								// Activating a view in the sub leaf also reveals that leaf if it
								// was collapsed.
								if (obtainedLeaf == subLeaf)
									ShowAdditionalViews(true);
								if (!tabPage.ContainsFocus)
									tabPage.Focus();
								OnActiveViewChanged(oldActiveView, activeView);
							}
							else
							{
								// On veto, the page of the still-active view is reselected, so the
								// shown tab matches activeView again.
								for (int i = 0; i < openViews.Length; i++)
								{
									TabPage tp = openViews[i];
									if (tp != null && (IDocumentView)tp.Tag == activeView)
									{
										obtainedLeaf = GetNeededLeaf(activeView);
										obtainedLeaf.TabControl.SelectedTab = tp;
										break;
									}
								}
							}

							UpdateViewButtons();
							return;
						}
					}
				}
			}
		}

		public IDocument Document
		{
			get { return document; }
		}

		internal bool IsLoading
		{
			get { return isLoading; }
			set { isLoading = value; }
		}

		/// <summary>
		/// Gets or sets a value indicating whether the tab controls draw pixel borders
		/// </summary>
		internal bool DrawBorders
		{
			get { return drawBorders; }
			set
			{
				drawBorders = value;

				// Applies to leaves that already exist; tab controls created later read
				// DrawBorders in TabControlCreated.
				if (mainLeaf != null && mainLeaf.TabControl != null)
				{
					mainLeaf.TabControl.IDEPixelBorder = drawBorders;
					mainLeaf.TabControl.IDE2005PixelBorder = drawBorders;
				}
				if (subLeaf != null && subLeaf.TabControl != null)
				{
					subLeaf.TabControl.IDEPixelBorder = drawBorders;
					subLeaf.TabControl.IDE2005PixelBorder = drawBorders;
				}
			}
		}

		private IDocumentView MainView
		{
			get
			{
				if (supportSplittedLayout == null)
					return null;
				return supportSplittedLayout.MainView;
			}
			set
			{
				// The first toolbar link always shows the main view (CreateViewButtons puts it
				// first). Its caption, tag and image are exchanged with those of the button for
				// the new main view before the document records the change. Throws
				// InvalidOperationException when no toolbar button is tagged with value.
				if (supportSplittedLayout != null)
				{
					BarItem btnMainButton = ((BarItemLink)toolBar.ItemLinks[0]).Item;
					BarItem btnListedButton = null;
					foreach (BarItemLink bi in toolBar.ItemLinks)
						if (bi.Item.Tag == value)
						{
							btnListedButton = bi.Item;
							break;
						}
					if (btnListedButton == null)
						throw new InvalidOperationException();
					btnMainButton.Caption = value.Caption;
					btnMainButton.Tag = value;
					btnMainButton.ImageIndex = ServiceManager.Images.GetImageIndex(value.ImageId);
					btnListedButton.Caption = supportSplittedLayout.MainView.Caption;
					btnListedButton.Tag = supportSplittedLayout.MainView;
					btnListedButton.ImageIndex = ServiceManager.Images.GetImageIndex(supportSplittedLayout.MainView.ImageId);

					supportSplittedLayout.MainView = value;
				}
			}
		}

		private ViewLayout ViewLayout
		{
			get
			{
				if (supportSplittedLayout != null && supportSplittedLayout.IsLayoutActive)
					return ViewLayout.Splitted;
				return ViewLayout.Normal;
			}
			set
			{
				if (supportSplittedLayout != null)
				{
					supportSplittedLayout.IsLayoutActive = value == ViewLayout.Splitted;
					// Switching to Normal collapses the additional views, disables their button
					// and moves every sub leaf page back into the main leaf.
					if (value == ViewLayout.Normal)
					{
						btnChangeLayout.ImageIndex = ServiceManager.Images.GetImageIndex(81);
						ShowAdditionalViews(false);
						btnShowAdditionalViews.Enabled = false;

						if (subLeaf != null)
						{
							try
							{
								BeginViewOpening();
								// The counter is decremented and incremented on each pass, so it
								// stays 0. The first page is moved each time until subLeaf has no
								// pages or becomes null.
								for (int i = 0; subLeaf != null && i < subLeaf.TabPages.Count; i--, i++)
								{
									TabPage tpTemp = subLeaf.TabPages[0];
									subLeaf.TabPages.RemoveAt(0);
									mainLeaf.TabPages.Add(tpTemp);
								}
							}
							finally
							{
								EndViewOpening();
							}
						}
					}
					else
					{
						btnChangeLayout.ImageIndex = ServiceManager.Images.GetImageIndex(82);

						// Switching to Splitted opens the main view, then tries to split off the
						// other views.
						OpenView(MainView);
						EnsureSubLeafCreated(null);
					}
					supportSplittedLayout.VisibleViews.Clear();
					supportSplittedLayout.VisibleViews.Add(MainView);
					if (subLeaf != null)
						supportSplittedLayout.VisibleViews.Add(subLeaf.TabControl.SelectedTab.Tag as IDocumentView);
				}
			}
		}

		#endregion Properties

		public void OpenView(IDocumentView view)
		{
			// Views without a control are not opened.
			if (view.Control != null)
			{
				try
				{
					BeginViewOpening();

					// Picks the sub leaf when the splitted layout is active and a sub leaf exists,
					// otherwise the main leaf.
					TabGroupLeaf viewLeaf = GetNeededLeaf(null);
					int leafViewIdx = 0;
					int tabOpenedIdx = 0;
					// Already-open views are found by scanning the filled slots. leafViewIdx
					// counts the earlier attached pages in the target leaf, so a reinserted page
					// returns to its old relative place. Example: A, B and C all sit in the main
					// leaf and B was closed. Reopening B gives leafViewIdx 1, so B is inserted at
					// index 1, between A and C.
					for (int i = 0; i < openViews.Length; i++)
					{
						if (openViews[i] == null)
						{
							// A view not yet opened takes the first empty slot.
							tabOpenedIdx = i;
							break;
						}

						if ((IDocumentView)openViews[i].Tag == view)
						{
							if (openViews[i].Parent == null)
							{
								if (leafViewIdx < viewLeaf.TabControl.TabPages.Count)
									viewLeaf.TabControl.TabPages.Insert(leafViewIdx, openViews[i]);
								else
									viewLeaf.TabControl.TabPages.Add(openViews[i]);
							}

							OnViewOpen(view);

							return;
						}
						else if (openViews[i].Parent != null)
						{
							tabOpenedIdx++;
							if (GetNeededLeaf((IDocumentView)openViews[i].Tag) == viewLeaf)
								leafViewIdx++;
						}
					}

					TabPage tp;
					// Reuses the stub page prepared for this view so it does not get a second tab.
					if (tabPageStub != null && (IDocumentView)tabPageStub.Tag == view)
					{
						tp = tabPageStub;
						tabPageStub = null;
					}
					else
					{
						tp = CreateTabPage(viewLeaf, view);
					}
					Control viewControl = view.Control as Control;
					viewControl.Dock = DockStyle.Fill;
					// The view's control gets its handle before it is placed on the page.
					viewControl.CreateControl();
					tp.Controls.Add(viewControl);
					openViews[tabOpenedIdx] = tp;
					OnViewOpen(view);
				}
				finally
				{
					EndViewOpening();
				}
			}
		}

		public void CloseView(IDocumentView view)
		{
			// Activation first moves to the main leaf's selected view. If that is vetoed,
			// OperationAbortedException is thrown and nothing is removed. The page stays in
			// openViews for a later OpenView.
			TabGroupLeaf viewLeaf = GetNeededLeaf(view);
			foreach (TabPage tp in viewLeaf.TabControl.TabPages)
			{
				if ((IDocumentView)tp.Tag == view)
				{
					if (view == ActiveView)
						ActiveView = mainLeaf.TabControl.SelectedTab.Tag as IDocumentView;
					if (ActiveView != mainLeaf.TabControl.SelectedTab.Tag)
						throw new OperationAbortedException();
					view.Visible = false;
					viewLeaf.TabControl.TabPages.Remove(tp);
					ShowViewButton(view, false);
					UpdateViewButtons();
					// Removing the last sub page can set subLeaf to null through
					// TabControlRemoved; the main leaf is then made prominent.
					if (ViewLayout == ViewLayout.Splitted && subLeaf == null)
						ShowAdditionalViews(false);
					return;
				}
			}
		}

		public void SwapViews(IDocumentView view1, IDocumentView view2)
		{
			// Acts only in the splitted layout and when the two views sit in different leaves; the
			// main-leaf page is passed first.
			if (ViewLayout == ViewLayout.Splitted)
			{
				TabGroupLeaf tg1 = GetNeededLeaf(view1);
				TabGroupLeaf tg2 = GetNeededLeaf(view2);
				if (tg1 != tg2)
				{
					TabPage tp1 = null;
					TabPage tp2 = null;
					foreach (TabPage tp in tg1.TabControl.TabPages)
					{
						if ((IDocumentView)tp.Tag == view1)
						{
							tp1 = tp;
							break;
						}
					}
					foreach (TabPage tp in tg2.TabControl.TabPages)
					{
						if ((IDocumentView)tp.Tag == view2)
						{
							tp2 = tp;
							break;
						}
					}
					if (tp1 != null && tp2 != null)
					{
						if (tg1 == mainLeaf)
							SwapMainAndSubViews(tp1, tp2);
						else
							SwapMainAndSubViews(tp2, tp1);
					}
				}
			}
		}

		protected override bool ProcessMnemonic(char charCode)
		{
			// Mnemonics are handled only while this document's window is the active window.
			return Document.Window != null && ServiceManager.Windows.ActiveWindow == Document.Window && base.ProcessMnemonic(charCode);
		}

		protected override bool ProcessTabKey(bool forward)
		{
			// Tab cycles through the nested controls of this host, wrapping at the ends.
			return SelectNextControl(this, forward, true, true, true);
		}

		protected override void WndProc(ref Message m)
		{
			# region win64 workaround
			// On 64-bit Windows the size, position and UI-state messages are posted back through
			// BeginInvoke and handled later from the message loop; all other messages, and every
			// message on other platforms, go straight to the base.
			if (!WinUtils.IsUnderWin64())
			{
				base.WndProc(ref m);
				return;
			}

			switch (m.Msg)
			{
				case 0x05: // WM_SIZE
				case 0x47: // WM_WINDOWPOSCHANGED
				case 0x0128: // WM_UPDATEUISTATE
				{
					Action<Message> actionProcessWndProc = delegate(Message argM)
					{
						base.WndProc(ref argM);
					};
					BeginInvoke(actionProcessWndProc, new object[] { m });
					return;
				}
			}

			base.WndProc(ref m);
			# endregion win64 workaround
		}
		private void BeginViewOpening()
		{
			viewOpening++;
		}

		private void EndViewOpening()
		{
			// Throws on an End without a matching Begin, so the counter never goes below zero.
			if (viewOpening <= 0)
				throw new InvalidOperationException();
			viewOpening--;
		}

		# region InitializeControl
		/// <summary>
		/// Item order matters: the first document.Views.Count items are one per view in document
		/// order, and the next is the hide command. popupMenu_BeforePopup addresses items by these
		/// positions.
		/// </summary>
		private void InitializePopupMenu()
		{
			popupMenu = new PopupMenu(barManager);
			popupMenu.BeforePopup += new System.ComponentModel.CancelEventHandler(popupMenu_BeforePopup);

			BarButtonItem btnToolItem;
			foreach (IDocumentView view in document.Views)
			{
				btnToolItem = new BarButtonItem(barManager, view.Caption, ServiceManager.Images.GetImageIndex(view.ImageId));
				btnToolItem.ButtonStyle = BarButtonStyle.Check;
				btnToolItem.ItemClick += new ItemClickEventHandler(ActivateView_Click);
				btnToolItem.Tag = view;
				popupMenu.AddItem(btnToolItem);
			}

			btnToolItem = new BarButtonItem(barManager, ShellSR.HideCmdText);
			btnToolItem.ItemClick += new ItemClickEventHandler(CloseView_Click);
			popupMenu.AddItem(btnToolItem);
			btnToolItem.Links[0].BeginGroup = true;

			btnToolItem = new BarButtonItem(barManager, ShellSR.ShowAllViews);
			btnToolItem.ItemClick += new ItemClickEventHandler(ShowAllViews_Click);
			popupMenu.AddItem(btnToolItem);

			if (supportSplittedLayout != null)
			{
				popupMenu.AddItem(btnChangeLayout).BeginGroup = true;
				popupMenu.AddItem(btnChangeMainView);
				popupMenu.AddItem(btnShowAdditionalViews);
			}

			components.Add(popupMenu);

			// The menu opens on a right-click over the bottom dock area that holds the toolbar.
			barManager.SetPopupContextMenu(barManager.DockControls[BarDockStyle.Bottom], popupMenu);
		}

		private TabPage CreateTabPage(TabGroupLeaf viewsLeaf, IDocumentView view)
		{
			// The page starts at the size of the whole TabbedGroups and is added to the given leaf
			// at once; its Tag links it back to the view.
			TabPage tp = new TabPage(view.Caption);
			tp.Size = viewsManager.Size;
			tp.Tag = view;
			tp.Font = WinUtils.FontTahoma;
			tp.ImageIndex = ServiceManager.Images.GetImageIndex(view.ImageId);

			viewsLeaf.TabControl.TabPages.Add(tp);
			return tp;
		}
		#endregion InitializeControl

		#region Working With Views
		private void OnViewOpen(IDocumentView view)
		{
			// Only multi-view documents reach this. A non-main view may trigger a split, then its
			// page is selected in the sub leaf. Focus is handed back to the previously active
			// control, so opening an additional view does not take focus.
			if (toolBar != null)
			{
				if (view != MainView)
				{
					EnsureSubLeafCreated(view);

					if (subLeaf != null)
					{
						foreach (TabPage tp in openViews)
						{
							if ((IDocumentView)tp.Tag == view)
							{
								Control cActive = viewsManager.ActiveControl;
								try
								{
									subLeaf.TabControl.SelectedTab = tp;
								}
								finally
								{
									if (cActive != null && cActive.CanFocus)
									{
										viewsManager.ActiveControl = cActive;
										cActive.Focus();
									}
								}
								break;
							}
						}
					}
				}

				ShowViewButton(view, true);
			}
		}

		protected virtual void OnActiveViewChanged(IDocumentView oldView, IDocumentView newView)
		{
			((WindowService)ServiceManager.Windows).OnWindowActiveViewChanged(document.Window, newView, oldView);
		}

		private void EnsureSubLeafCreated(IDocumentView opennedView)
		{
			// Only acts in the splitted layout; with an existing sub leaf it just applies the
			// shown or hidden state.
			if (ViewLayout == ViewLayout.Splitted)
			{
				if (subLeaf == null)
				{
					// When no specific view is being opened, or it is the main view, the first
					// visible non-main view on the toolbar is chosen. If that view already has a
					// control, nothing is prepared. Otherwise a stub page is created for it in the
					// main leaf.
					if (opennedView == null || opennedView == supportSplittedLayout.MainView)
					{
						foreach (BarItemLink bi in toolBar.ItemLinks)
						{
							IDocumentView view = bi.Item.Tag as IDocumentView;
							if (view != null && view != supportSplittedLayout.MainView && bi.Item.Visibility == BarItemVisibility.Always)
							{
								if (view.Control != null)
									break;
								tabPageStub = CreateTabPage(mainLeaf, view);
								break;
							}
						}

						if (tabPageStub != null)
						{
							IDocumentView tabPageStubView = tabPageStub.Tag as IDocumentView;
							if (tabPageStubView != MainView)
							{
								// The previous active view is restored in finally, even if the
								// temporary activation throws.
								IDocumentView activeView = document.Window.ActiveView;
								try
								{
									document.Window.ActiveView = tabPageStubView;
								}
								finally
								{
									if (activeView != null)
										document.Window.ActiveView = activeView;
								}
								// Opening through the document comes back here via OpenView and
								// OnViewOpen, so this call returns without splitting.
								document.OpenView(tabPageStubView);
								return;
							}
						}
					}

					// A split needs at least two pages in the main leaf.
					if (mainLeaf.TabPages.Count > 1)
					{
						BeginViewOpening();
						try
						{
							mainLeaf.NewVerticalGroup(mainLeaf, true);

							// Leaves are looked up again after the split, the first becoming the
							// main leaf and the next the sub leaf.
							mainLeaf = viewsManager.FirstLeaf();
							if (mainLeaf.TabControl != null)
								mainLeaf.TabControl.Name = MainTabControlName;
							subLeaf = viewsManager.NextLeaf(mainLeaf);
							if (subLeaf.TabControl != null)
								subLeaf.TabControl.Name = SubTabControlName;

							// Zero minimum size lets the sub leaf shrink without a lower bound.
							subLeaf.MinimumSize = new Size(0, 0);

							// The splitter is found among the first child's controls so its
							// double-click can reset the split.
							foreach (Control ctl in viewsManager.Controls[0].Controls)
							{
								if (ctl is ResizeBar)
								{
									resizeBar = ctl as ResizeBar;
									SubscribeResizeBarDoubleClick(true);
								}
							}

							OpenView(MainView);
							// After the split the main view must be on the main leaf's first page;
							// otherwise it is swapped with the sub leaf page holding it.
							EnsureMainViewPlacedCorrectly();

							btnShowAdditionalViews.Enabled = true;
							// While loading, the saved prominence is restored; otherwise the
							// additional views are shown.
							ShowAdditionalViews(isLoading ? !supportSplittedLayout.IsMainViewProminent : true);
						}
						finally
						{
							EndViewOpening();
						}
					}
				}
				else
					ShowAdditionalViews(isLoading ? !supportSplittedLayout.IsMainViewProminent : true);
			}
		}

		private void SubscribeResizeBarDoubleClick(bool isSubscribe)
		{
			if (resizeBar == null)
				return;

			if (isSubscribe)
				resizeBar.DoubleClick += Splitter_DoubleClick;
			else
				resizeBar.DoubleClick -= Splitter_DoubleClick;
		}

		private void SetMainLeafSpace(int mainSpace)
		{
			if (supportSplittedLayout != null)
			{
				// Space values are percentages: mainSpace 70 gives the main leaf 70 and the sub
				// leaf 30. MainViewSpace is read back after storing, so the leaves use whatever
				// value the document keeps.
				supportSplittedLayout.MainViewSpace = mainSpace;
				mainLeaf.Space = supportSplittedLayout.MainViewSpace;
				if (subLeaf != null)
					subLeaf.Space = 100 - supportSplittedLayout.MainViewSpace;
			}

			viewsManager.RootSequence.Notify(TabGroupBase.NotifyCode.NewDimensions);
		}

		private void EnsureMainViewPlacedCorrectly()
		{
			BeginViewOpening();
			try
			{
				if (subLeaf != null)
				{
					// Only the first main leaf page is checked against MainView.
					TabPage tpCurMainPage = mainLeaf.TabPages[0];
					if (tpCurMainPage.Tag != MainView)
					{
						TabPage tpNewMainPage = null;
						foreach (TabPage tp in subLeaf.TabPages)
						{
							if (tp.Tag == MainView)
							{
								tpNewMainPage = tp;
								break;
							}
						}
						SwapMainAndSubViews(tpCurMainPage, tpNewMainPage);
					}
				}
			}
			finally
			{
				EndViewOpening();
			}
		}

		private TabGroupLeaf GetNeededLeaf(IDocumentView view)
		{
			// Returns the sub leaf for any non-main view, null included, when the splitted layout
			// is active and a sub leaf exists; every other case gets the main leaf. It does not
			// look at where a page actually sits.
			if (ViewLayout != ViewLayout.Normal && view != MainView)
			{
				if (view == null && subLeaf != null)
					return subLeaf;
				if (subLeaf != null)
					return subLeaf;
			}
			return mainLeaf;
		}

		private void InitializeToolBar()
		{
			toolBar = new Bar();
			barManager.Bars.Add(toolBar);
			toolBar.BarName = "toolBar";
			toolBar.CanDockStyle = BarCanDockStyle.Bottom;
			toolBar.DockCol = 0;
			toolBar.DockRow = 0;
			toolBar.DockStyle = BarDockStyle.Bottom;
			toolBar.OptionsBar.AllowQuickCustomization = false;
			toolBar.OptionsBar.DisableClose = true;
			toolBar.OptionsBar.DisableCustomization = true;
			toolBar.OptionsBar.DrawDragBorder = false;
			toolBar.OptionsBar.UseWholeRow = true;

			CreateViewButtons();

			if (supportSplittedLayout != null)
			{
				// Checked means the normal layout; the CheckedChanged handler maps the state back
				// to ViewLayout.
				btnChangeLayout = new BarCheckItem(barManager, ViewLayout == ViewLayout.Normal);
				btnChangeLayout.Alignment = BarItemLinkAlignment.Right;
				btnChangeLayout.Caption = ShellSR.ChangeDocumentViewLayoutText;
				btnChangeLayout.Hint = ShellSR.ChangeDocumentViewLayoutToolTip;
				btnChangeLayout.ImageIndex = ServiceManager.Images.GetImageIndex(btnChangeLayout.Checked ? 81 : 82);
				btnChangeLayout.CheckedChanged += new ItemClickEventHandler(btnChangeLayout_CheckedChanged);
				toolBar.AddItem(btnChangeLayout).BeginGroup = true;

				btnChangeMainView = new BarButtonItem(barManager, ShellSR.ChangeMainDocumentViewText, ServiceManager.Images.GetImageIndex(80));
				btnChangeMainView.Alignment = BarItemLinkAlignment.Right;
				// Stays disabled until ShowAdditionalViews finds a visible sub leaf.
				btnChangeMainView.Enabled = false;
				btnChangeMainView.Hint = ShellSR.ChangeMainDocumentViewToolTip;
				btnChangeMainView.ItemClick += new ItemClickEventHandler(btnChangeMainView_ItemClick);
				toolBar.AddItem(btnChangeMainView);

				btnShowAdditionalViews = new BarButtonItem(barManager, ShellSR.HideAdditionalViewsText, ServiceManager.Images.GetImageIndex(79));
				btnShowAdditionalViews.Alignment = BarItemLinkAlignment.Right;
				// The hide button starts enabled only if some non-main view is visible.
				bool visible = false;
				foreach (IDocumentView view in document.Views)
					if (view != MainView && view.Visible)
					{
						visible = true;
						break;
					}
				btnShowAdditionalViews.Enabled = visible;
				btnShowAdditionalViews.Hint = ShellSR.HideAdditionalViewsToolTip;
				btnShowAdditionalViews.ItemClick += new ItemClickEventHandler(btnShowAdditionalViews_ItemClick);
				toolBar.AddItem(btnShowAdditionalViews);
			}
		}

		private void CreateViewButtons()
		{
			// The main view's button goes first, where the MainView setter expects it, and link 1
			// begins a new group after it.
			IDocumentView mainView = MainView;
			if (mainView != null)
				CreateViewButton(mainView);
			for (int i = 0; i < document.Views.Count; i++)
			{
				IDocumentView view = document.Views[i];
				if (view != mainView)
					CreateViewButton(view);
			}
			if (mainView != null)
				toolBar.ItemLinks[1].BeginGroup = true;
		}

		private BarItemLink CreateViewButton(IDocumentView view)
		{
			BarCheckItem btnBarItem = new BarCheckItem(barManager);
			btnBarItem.Caption = view.Caption;
			// Group 1 with AllowAllUp false makes the view buttons behave as one radio group, with
			// one always checked.
			btnBarItem.GroupIndex = 1;
			btnBarItem.AllowAllUp = false;
			btnBarItem.ImageIndex = ServiceManager.Images.GetImageIndex(view.ImageId);
			btnBarItem.PaintStyle = BarItemPaintStyle.CaptionGlyph;
			btnBarItem.Tag = view;
			btnBarItem.Alignment = BarItemLinkAlignment.Left;
			btnBarItem.Visibility = view.Visible ? BarItemVisibility.Always : BarItemVisibility.Never;
			btnBarItem.ItemClick += new ItemClickEventHandler(barItem_ItemClick);
			return toolBar.AddItem(btnBarItem);
		}

		private void ShowViewButton(IDocumentView view, bool show)
		{
			// Both the item visibility and the link visibility change, then groups and check marks
			// are recomputed.
			if (toolBar == null)
				return;
			foreach (BarItemLink bi in toolBar.ItemLinks)
				if (bi.Item.Tag == view)
				{
					bi.Item.Visibility = show ? BarItemVisibility.Always : BarItemVisibility.Never;
					bi.Visible = show;
					UpdateViewButtons();
					break;
				}
		}

		private void UpdateViewButtons()
		{
			if (toolBar == null)
				return;
			// Checks the active view's button. When splitting is supported, only the first visible
			// non-main button begins a group, separating the main view from the additional views.
			bool visible = false;
			foreach (BarItemLink bi in toolBar.ItemLinks)
			{
				BarCheckItem btnBarItem = bi.Item as BarCheckItem;
				if (btnBarItem != null)
				{
					IDocumentView view = btnBarItem.Tag as IDocumentView;
					if (view != null)
					{
						btnBarItem.Checked = btnBarItem.Tag == ActiveView;
						if (supportSplittedLayout != null)
						{
							if (!visible && btnBarItem.Visibility == BarItemVisibility.Always && view != MainView)
							{
								bi.BeginGroup = true;
								visible = true;
							}
							else
								bi.BeginGroup = false;
						}
					}
				}
			}
		}

		private void SwapMainAndSubViews(TabPage mainPage, TabPage subPage)
		{
			// The active view and focused page are captured first and restored in finally, after
			// the pages have moved.
			IDocumentView activeView = ActiveView;
			TabPage activePage = mainPage.ContainsFocus ? mainPage : subPage;
			// AutoCompact stays off while the sub leaf is briefly empty between RemoveAt and
			// Insert.
			viewsManager.AutoCompact = false;
			BeginViewOpening();
			try
			{
				IDocumentView newMainView = subPage.Tag as IDocumentView;
				// MainView is updated before the pages move, so the toolbar already shows the new
				// main view.
				MainView = newMainView;

				int oldSubPageIdx = subLeaf.TabControl.TabPages.IndexOf(subPage);
				subLeaf.TabControl.TabPages.RemoveAt(oldSubPageIdx);
				mainLeaf.TabPages.Add(subPage);
				mainLeaf.TabControl.SelectedTab = subPage;
				mainLeaf.TabControl.TabPages.Remove(mainPage);
				// The old main page takes the sub page's former index, so the order of the sub
				// tabs is kept.
				subLeaf.TabControl.TabPages.Insert(oldSubPageIdx, mainPage);
				subLeaf.TabControl.SelectedTab = mainPage;
				// The split is mirrored: a main leaf at 70 becomes 30, so each page keeps its
				// on-screen share after changing sides.
				SetMainLeafSpace(100 - (int)mainLeaf.Space);
			}
			finally
			{
				viewsManager.AutoCompact = true;
				activePage.Focus();
				EndViewOpening();

				ActiveView = activeView;
				UpdateViewButtons();
			}
		}

		#region ResizeBar Functions
		private void ShowAdditionalViews(bool show)
		{
			// Showing restores the stored split and clears the prominent leaf; if none was
			// prominent, it only forces a relayout.
			if (show)
			{
				btnShowAdditionalViews.ImageIndex = ServiceManager.Images.GetImageIndex(78);
				viewsManager.ResizeBarVector = 4;
				SetMainLeafSpace(supportSplittedLayout.MainViewSpace);
				if (viewsManager.ProminentLeaf != null)
					viewsManager.ProminentLeaf = null;
				else
					viewsManager.RootSequence.Notify(TabGroupBase.NotifyCode.NewDimensions);
			}
			else
			{
				if (viewsManager.ProminentLeaf == null)
				{
					// Hiding requires the main view to become active first. If the window refuses,
					// the method returns with the layout unchanged.
					if (ActiveView != MainView)
						document.Window.ActiveView = MainView;
					if (ActiveView != MainView)
						return;

					btnShowAdditionalViews.ImageIndex = ServiceManager.Images.GetImageIndex(79);
					viewsManager.ProminentLeaf = mainLeaf;
					viewsManager.ResizeBarVector = 0;
				}
			}
			btnChangeMainView.Enabled = show && subLeaf != null;
			// Saved on the document so a later load can restore whether the main view filled the
			// host.
			supportSplittedLayout.IsMainViewProminent = !show;
		}
		#endregion ResizeBar Functions

		private void ActivateViewByMousePosition()
		{
			// Finds the visible view button under the mouse, so a right-click on a button
			// activates that view before the menu shows.
			Point mousePosition = Control.MousePosition;
			for (int itemIndex = 0; itemIndex < toolBar.ItemLinks.Count; itemIndex++)
			{
				BarItemLink bi = toolBar.ItemLinks[itemIndex];
				if (bi.Item.Visibility == BarItemVisibility.Always)
				{
					IDocumentView view = bi.Item.Tag as IDocumentView;
					if (view != null)
					{
						if (bi.ScreenBounds.Contains(mousePosition))
						{
							ActivateView(view);
							return;
						}
					}
				}
			}
		}

		private void ActivateView(IDocumentView documentView)
		{
			// Opens the view only when it is visible and has a control, but always asks the window
			// to activate it.
			if (documentView.Visible && documentView.Control != null)
				OpenView(documentView);
			document.Window.ActiveView = documentView;
		}
		#endregion Working With Views

		# region Event Method Handlers
		private void ActivateView_Click(object sender, ItemClickEventArgs e)
		{
			ActivateView((IDocumentView)e.Item.Tag);
		}

		private void CloseView_Click(object sender, ItemClickEventArgs e)
		{
			CloseView(ActiveView);
		}

		private void ShowAllViews_Click(object sender, ItemClickEventArgs e)
		{
			// Makes every hidden view visible again and shows its toolbar button; the views are
			// not opened here.
			foreach (IDocumentView view in document.Views)
				if (!view.Visible)
				{
					view.Visible = true;
					ShowViewButton(view, true);
				}
		}
		#endregion Event Method Handlers

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			this.viewsManager = new TabbedGroups();
			((System.ComponentModel.ISupportInitialize)(this.viewsManager)).BeginInit();
			this.SuspendLayout();
			//
			// viewsManager
			//
			this.viewsManager.AllowDrop = true;
			this.viewsManager.AtLeastOneLeaf = true;
			this.viewsManager.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.viewsManager.DisplayTabMode = Crownwood.DotNetMagic.Controls.DisplayTabModes.HideAll;
			this.viewsManager.Dock = System.Windows.Forms.DockStyle.Fill;
			this.viewsManager.Location = new System.Drawing.Point(0, 0);
			this.viewsManager.Name = "viewsManager";
			this.viewsManager.ProminentLeaf = null;
			this.viewsManager.Size = new System.Drawing.Size(150, 150);
			this.viewsManager.TabIndex = 0;
			this.viewsManager.IDE2005StyleNormal = Crownwood.DotNetMagic.Controls.IDE2005Style.ColorBorder;
			this.viewsManager.IDE2005StyleProminent = Crownwood.DotNetMagic.Controls.IDE2005Style.ColorBorder;
			this.viewsManager.IDE2005StyleSelected = Crownwood.DotNetMagic.Controls.IDE2005Style.ColorBorder;
			this.viewsManager.OfficeStyleNormal = Crownwood.DotNetMagic.Controls.OfficeStyle.VS2002Sand;
			this.viewsManager.OfficeStyleProminent = Crownwood.DotNetMagic.Controls.OfficeStyle.VS2002Sand;
			this.viewsManager.OfficeStyleSelected = Crownwood.DotNetMagic.Controls.OfficeStyle.VS2002Sand;
			this.viewsManager.CloseShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.ProminentShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.ProminentShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.RebalanceShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.MovePreviousShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.MoveNextShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.SplitVerticalShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.SplitHorizontalShortcut = System.Windows.Forms.Keys.None;
			this.viewsManager.TabControlCreated += new Crownwood.DotNetMagic.Controls.TabbedGroups.TabControlCreatedHandler(this.viewsManager_TabControlCreated);
			this.viewsManager.TabControlRemoved += new Crownwood.DotNetMagic.Controls.TabbedGroups.TabControlRemovedHandler(this.viewsManager_TabControlRemoved);
			this.viewsManager.ResizeFinish += new Crownwood.DotNetMagic.Controls.TabbedGroups.ResizeFinishedHandler(this.viewsManager_ResizeFinish);
			//
			// DocumentHostControl
			//
			this.Controls.Add(this.viewsManager);
			this.Name = "DocumentHostControl";
			((System.ComponentModel.ISupportInitialize)(this.viewsManager)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion Component Designer generated code

		#region TabContorolEvent Method Handlers
		private void viewsManager_TabControlCreated(Crownwood.DotNetMagic.Controls.TabbedGroups tg, Crownwood.DotNetMagic.Controls.TabControl tc)
		{
			// Each new tab control gets the shared images and the current style. HideAlways hides
			// the tab strip, so switching happens through the toolbar.
			tc.ImageList = ServiceManager.Images.ImageList;
			tc.ImageSize = ServiceManager.Images.ImageSize;
			tc.AllowDragReorder = false;
			tc.Appearance = Crownwood.DotNetMagic.Controls.VisualAppearance.MultiBox;
			if (!DrawBorders)
			{
				tc.IDEPixelBorder = false;
				tc.IDE2005PixelBorder = false;
			}
			tc.IDEPixelArea = false;
			// The first control is created before mainLeaf is assigned in the constructor, so it
			// gets the main name here.
			if (mainLeaf == null)
				tc.Name = MainTabControlName;
			tc.OfficeDockSides = false;
			tc.Size = new Size(150, 150);
			tc.Style = ControlsHelper.GetDotNetMagicStyle(ServiceManager.VisualStyle.Style);
			tc.Font = WinUtils.FontTahoma;
			tc.IDE2005ExtraTabInset = 2;
			tc.TabIndex = 0;
			tc.TextTips = true;
			tc.HideTabsMode = Crownwood.DotNetMagic.Controls.HideTabsModes.HideAlways;
			tc.PageGotFocus += new EventHandler(viewsManager_PageGotFocus);

			tabControls.Add(tc);
		}

		private void viewsManager_TabControlRemoved(Crownwood.DotNetMagic.Controls.TabbedGroups tg, Crownwood.DotNetMagic.Controls.TabControl tc)
		{
			// When the sub leaf is left with at most one page, it is forgotten, its button is
			// disabled and the splitter handler is detached.
			tc.PageGotFocus -= viewsManager_PageGotFocus;

			tabControls.Remove(tc);

			if (subLeaf != null && subLeaf.TabPages.Count <= 1)
			{
				subLeaf = null;
				btnShowAdditionalViews.Enabled = false;
				SubscribeResizeBarDoubleClick(false);
				resizeBar = null;
			}
		}
		#endregion TabContorolEvent Method Handlers

		#region Event Handlers
		private void popupMenu_BeforePopup(object sender, System.ComponentModel.CancelEventArgs e)
		{
			// Item positions follow InitializePopupMenu: view items first, then the hide item at
			// index Views.Count.
			ActivateViewByMousePosition();
			for (int i = 0; i < document.Views.Count; i++)
			{
				IDocumentView view = (IDocumentView)popupMenu.ItemLinks[i].Item.Tag;
				((BarButtonItem)popupMenu.ItemLinks[i].Item).Down = view == ActiveView;
			}
			// Hide is enabled only with more than one open page across both leaves and, in the
			// splitted layout, only when the active view is not the main view.
			int leafCount = mainLeaf.TabControl.TabPages.Count;
			if (subLeaf != null && subLeaf.TabControl != null)
				leafCount += subLeaf.TabControl.TabPages.Count;
			popupMenu.ItemLinks[document.Views.Count].Item.Enabled = leafCount > 1 && (ViewLayout == ViewLayout.Normal || ActiveView != MainView);
		}

		private void barItem_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Clicking the already active view's button in the splitted layout collapses the
			// additional views instead of reactivating the view.
			IDocumentView view = (IDocumentView)e.Item.Tag;
			bool isCurrentFocused = document.Window.ActiveView == view;
			if (isCurrentFocused && ViewLayout == ViewLayout.Splitted)
			{
				ShowAdditionalViews(false);
				return;
			}
			ActivateView(view);
		}

		private void viewsManager_PageGotFocus(object sender, EventArgs e)
		{
			// Ignored without a window, during re-entry, and while opening or loading once an
			// active view exists.
			if (document.Window == null || inPageGotFocus || (viewOpening > 0 || isLoading) && ActiveView != null)
				return;
			inPageGotFocus = true;
			try
			{
				// Focusing a page makes its view active and moves focus into that view's control
				// when it can take focus.
				IDocumentView selectedView = ((TabControl)sender).SelectedTab.Tag as IDocumentView;
				if (selectedView != ActiveView)
				{
					document.Window.ActiveView = selectedView;
					Control c = document.Window.ActiveView.Control as Control;
					if (c.CanFocus)
						this.ActiveControl = c;
				}
			}
			finally
			{
				inPageGotFocus = false;
			}
		}

		private void btnShowAdditionalViews_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Without a sub leaf, the click tries to create one; otherwise it toggles, showing the
			// views when a prominent leaf currently hides them.
			if (subLeaf == null)
			{
				EnsureSubLeafCreated(null);
				return;
			}
			ShowAdditionalViews(viewsManager.ProminentLeaf != null);
		}

		private void btnChangeMainView_ItemClick(object sender, ItemClickEventArgs e)
		{
			// Swaps the pages currently selected in the two leaves.
			TabPage subPage = subLeaf.TabControl.SelectedTab;
			TabPage mainPage = mainLeaf.TabControl.SelectedTab;
			SwapMainAndSubViews(mainPage, subPage);
		}

		private void btnChangeLayout_CheckedChanged(object sender, ItemClickEventArgs e)
		{
			if (btnChangeLayout.Checked)
				ViewLayout = ViewLayout.Normal;
			else
				ViewLayout = ViewLayout.Splitted;
		}

		private void viewsManager_ResizeFinish(TabbedGroups tg, Crownwood.DotNetMagic.Controls.TabGroupSequence tgs)
		{
			if (supportSplittedLayout != null)
			{
				// A drag stores the main share rounded up: 62.3 becomes 63. After a double-click,
				// the split is reset to DefaultMainSpace instead.
				if (!isDoubleClickPerformed)
					supportSplittedLayout.MainViewSpace = (int)Math.Ceiling(mainLeaf.Space);
				else
				{
					SetMainLeafSpace(DefaultMainSpace);
					isDoubleClickPerformed = false;
				}
			}
		}

		private void Splitter_DoubleClick(object sender, EventArgs e)
		{
			isDoubleClickPerformed = true;
		}
		#endregion Event Handlers

		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			base.SetBoundsCore(x, y, width, height, specified);

			// Calls UpdateBounds again when FixedControlHelper reports adjusted bounds.
			if (FixedControlHelper.NeedBoundsUpdating(this, ref x, ref y, ref width, ref height, specified))
				UpdateBounds(x, y, width, height);
		}

		private void SetupVisualStyles()
		{
			// Applies the current visual style to the TabbedGroups and to every tracked tab
			// control; also runs on each StyleChanged event.
			viewsManager.Style = ControlsHelper.GetDotNetMagicStyle(ServiceManager.VisualStyle.Style);

			foreach (TabControl tc in tabControls)
				tc.Style = ControlsHelper.GetDotNetMagicStyle(ServiceManager.VisualStyle.Style);
		}

		private void VisualStyleChanged(object sender, EventArgs e)
		{
			SetupVisualStyles();
		}
	}
}

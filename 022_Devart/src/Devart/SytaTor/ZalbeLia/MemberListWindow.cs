/*
 * Runs a borderless popup that lists completion items in a suggestion box, and shows a
 * notification label instead whenever the box has no rows. Callers push data through SetData or
 * Clear, narrow it with SetTitle, and steer it with the selection, key, wheel and check-state
 * methods, while box events are re-raised as this window's own events. Seven view objects are
 * built lazily on first use and share the window font and colour scheme; the current one is chosen
 * by the view kind passed to SetData. The window size is kept in a static field shared by every
 * instance and saved to the registry on resize end and on handle destruction.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using gp;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;

namespace Devart.SytaTor.ZalbeLia
{
	internal class MemberListWindow : ZalbeLiaLayoutWindow
	{
		/// <summary>
		/// Shared by all instances: it is seeded from the registry by the first constructor,
		/// restored on show and recorded on hide.
		/// </summary>
		private static Size windowSize;

		private IIocContainer iocContainer;

		private IDeclarationRenderer renderer;

		private Dictionary<ListViewKind, FlatView> views;

		private ListViewKind listViewKind;

		private ZalbeLiaOptionGroup mlOptions;

		private Pen borderPen;

		private string regSec;

		private bool hasTopmostData;

		private IContainer components;

		private SuggestionBox lbSuggestionBox;

		private Devart.Shell.Controls.LinkLabel lbNotification;

		private StatusStrip ssToolStrip;

		private ToolStripStatusLabel slComparisonLink;

		private readonly string topmostDataNotification = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.TopmostDataNotification);

		public event EventHandler<ZalbeLiaEventArgs<ICompletionItem>> ItemInserting;

		public event EventHandler DataChanged;

		public event EventHandler SelectionChanged;

		public event EventHandler<ItemCheckedEventArgs> ItemChecked;

		public MemberListWindow(IIocContainer container, WindowShowMode showType, ZalbeLiaOptionGroup options, string regSection)
		{
			InitializeComponent();
			InitLocalization();
			regSec = regSection;
			if (ServiceManager.VisualStyle != null)
			{
				slComparisonLink.LinkColor = ServiceManager.VisualStyle.GetColor(SkinColors.Hyperlink);
			}
			iocContainer = container;
			renderer = container.Resolve<IDeclarationRenderer>();
			ShowMode = showType;
			// Only the first window reads registry layout; later windows reuse the static size
			// instead.
			if (windowSize == Size.Empty)
			{
				RegUtils.LoadRegistryWindowInfo(RegistryRoot, this, LayoutInfo.AllWindow);
				windowSize = Size;
			}
			mlOptions = options;
			lbSuggestionBox.Filter = new TreeTableFilter(options);
			lbSuggestionBox.ItemPropertyChanged += new EventHandler<ItemPropertyArgs>(lbSuggestionBox_ItemPropertyChanged);
			lbNotification.LinkClicked += new LinkLabelLinkClickedEventHandler(lbNotification_LinkClicked);
			// The upgrade strip shows only when the add-in feature is available and advanced
			// keyword completion is not.
			if (ServiceManager.Features.IsAvailable("ZalbeLiaAddin") && !ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion"))
			{
				ssToolStrip.Visible = true;
			}
		}

		private Dictionary<ListViewKind, FlatView> Views
		{
			get
			{
				// The views field is assigned before CreateViews calls RefreshVisualStyle, so the
				// Views access inside SetupVisualStyle sees a non-null dictionary and does not
				// recurse.
				if (views == null)
				{
					CreateViews();
				}
				return views;
			}
		}

		private void CreateViews()
		{
			views = new Dictionary<ListViewKind, FlatView>();
			// Seven kinds map to one flat view and six hierarchical views that differ only in
			// their three boolean arguments.
			views[ListViewKind.FlatView] = new FlatView(iocContainer, Font);
			views[ListViewKind.HierarchicalView] = new HierarchicalView(iocContainer, Font, false, false, false);
			views[ListViewKind.ExpandedView] = new HierarchicalView(iocContainer, Font, false, true, false);
			views[ListViewKind.CheckHierarchicalView] = new HierarchicalView(iocContainer, Font, true, false, true);
			views[ListViewKind.SimpleCheckView] = new HierarchicalView(iocContainer, Font, true, false, false);
			views[ListViewKind.SimpleExpandedCheckView] = new HierarchicalView(iocContainer, Font, true, true, false);
			views[ListViewKind.CheckExpandedView] = new HierarchicalView(iocContainer, Font, true, true, true);
			RefreshVisualStyle();
		}

		private string RegistryRoot
		{
			get
			{
				return ServiceManager.Shell.GetRegistryRoot() + "ZalbeLiaUI\\" + regSec;
			}
		}

		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				// Views not yet created pick up the current Font in CreateViews, so only existing
				// views need the new font here.
				if (views != null)
				{
					foreach (KeyValuePair<ListViewKind, FlatView> pair in views)
					{
						pair.Value.TextFont = value;
					}
				}
			}
		}

		public bool HasTopmostData
		{
			get
			{
				return hasTopmostData;
			}
			set
			{
				hasTopmostData = value;
			}
		}

		public override int HorizontalOffset
		{
			get
			{
				int num = currentView.GetNamesPosition(lbSuggestionBox);
				int num2 = 0;
				if (num > 0)
				{
					// Example: names column at 20, Size.Width 184 and ClientSize.Width 180 give 20
					// + (184 - 180) / 2 = 22, so the offset is base minus 22; a position of zero
					// or less leaves the base offset unchanged.
					num2 = num + (Size.Width - ClientSize.Width) / 2;
				}
				return base.HorizontalOffset - num2;
			}
		}

		public int SelectedIndex
		{
			get
			{
				return lbSuggestionBox.SelectedIndex;
			}
		}

		public ICompletionItem SelectedItem
		{
			get
			{
				return lbSuggestionBox.SelectedItem as ICompletionItem;
			}
		}

		public bool SelectedItemIsComplex
		{
			get
			{
				// Needs both a selected completion item and the box allowing its selection to be
				// used.
				return SelectedItem != null && lbSuggestionBox.CanUseSelection;
			}
		}

		public int SelectedCount
		{
			get
			{
				return lbSuggestionBox.GetSelectedCount();
			}
		}

		public bool HasItems
		{
			get
			{
				// True whenever Items is non-null, even for an empty list; use Count for the row
				// count.
				return lbSuggestionBox.Items != null;
			}
		}

		public int Count
		{
			get
			{
				return lbSuggestionBox.Count;
			}
		}

		private FlatView currentView
		{
			get
			{
				return Views[listViewKind];
			}
		}

		public ListViewKind ListViewKind
		{
			get
			{
				return listViewKind;
			}
		}

		public event EventHandler<FilterEventArgs> Filtering
		{
			add
			{
				// Handlers are stored on the suggestion box itself, not on this window; the same
				// holds for the two node events below.
				lbSuggestionBox.Filtering += value;
			}
			remove
			{
				lbSuggestionBox.Filtering -= value;
			}
		}

		public event EventHandler<TreeCancelEventArgs> NodeExpanding
		{
			add
			{
				lbSuggestionBox.NodeExpanding += value;
			}
			remove
			{
				lbSuggestionBox.NodeExpanding -= value;
			}
		}

		public event EventHandler<TreeCancelEventArgs> NodeCollapsing
		{
			add
			{
				lbSuggestionBox.NodeCollapsing += value;
			}
			remove
			{
				lbSuggestionBox.NodeCollapsing -= value;
			}
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			if (Visible)
			{
				Size = windowSize;
			}
			else
			{
				windowSize = Size;
			}
			// The circular-list option is re-read on every show or hide, so option changes take
			// effect the next time visibility changes.
			lbSuggestionBox.AllowCircularList = mlOptions.AllowCircularList;
			base.OnVisibleChanged(e);
		}

		protected override void DestroyHandle()
		{
			RegUtils.SaveRegistryWindowInfo(RegistryRoot, this, LayoutInfo.AllWindow);
			base.DestroyHandle();
		}

		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		protected override void OnResizeEnd(EventArgs e)
		{
			base.OnResizeEnd(e);
			RegUtils.SaveRegistryWindowInfo(RegistryRoot, this, LayoutInfo.AllWindow);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);
			// The whole client area is filled first; the 1-pixel border follows, drawn one pixel
			// short of each edge because DrawRectangle covers width + 1 by height + 1 pixels.
			using (SolidBrush brush = new SolidBrush(BackColor))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
			if (borderPen != null)
			{
				e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));
			}
		}

		protected override bool WndProcInternal(ref Message m)
		{
			// For message 132 the cursor point is mapped to client coordinates and tested against
			// padding-wide strips on the right and bottom edges. With Padding 2 and a 180x268
			// client, X >= 178 is the right strip and Y >= 264 the bottom strip; the corner zone
			// reaches twice the padding along the other edge. The bottom test runs second, so it
			// wins where both strips match. The message is reported handled even when the point
			// lies in neither strip, and no result is set here in that case.
			if (m.Msg == 132)
			{
				int num = Padding.Right;
				int num2 = Padding.Bottom;
				Point point = new Point(UnsafeNativeMethods.LoWord((int)m.LParam), UnsafeNativeMethods.HiWord((int)m.LParam));
				point = PointToClient(point);
				if (point.X >= ClientSize.Width - num)
				{
					if (point.Y >= ClientSize.Height - 2 * num2)
					{
						// Result 17 marks the corner zone, 11 the right strip only, 15 the bottom
						// strip only.
						m.Result = (IntPtr)17;
					}
					else
					{
						m.Result = (IntPtr)11;
					}
				}
				if (point.Y >= ClientSize.Height - num2)
				{
					if (point.X >= ClientSize.Width - 2 * num)
					{
						m.Result = (IntPtr)17;
					}
					else
					{
						m.Result = (IntPtr)15;
					}
				}
				return true;
			}
			return base.WndProcInternal(ref m);
		}

		private void TraceValue(string name, object value)
		{
			Tracer.WriteLine(string.Format("{0}='{1}'", name, value));
		}

		public void EnsureSelection(TreePath path)
		{
			lbSuggestionBox.SelectPath(path, true);
		}

		public void EnsureVisible(int index)
		{
			lbSuggestionBox.EnsureVisible(index, true);
		}

		protected override void SetupVisualStyle(IVisualStyleService visualStyleService)
		{
			base.SetupVisualStyle(visualStyleService);
			SortedList<string, Devart.Shell.Common.ColoredElement> sortedList = null;
			Devart.Shell.Common.TextElement textElement = null;
			Devart.Shell.Common.ColoredElement coloredElement = null;
			try
			{
				// A missing "Code" or "SelectedLine" key in the SortedList throws, which lands in
				// the catch below, where diagnostics are traced and the exception is rethrown.
				sortedList = (SortedList<string, Devart.Shell.Common.ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				Color color = SystemColors.ActiveBorder;
				if (sortedList != null)
				{
					coloredElement = sortedList["Code"];
				}
				Color color2 = BackColor;
				Color foreColor = ForeColor;
				if (coloredElement != null)
				{
					color2 = coloredElement.BackColor;
					foreColor = coloredElement.ForeColor;
				}
				// A transparent editor background falls back to the skin tool-tip colour, or to
				// the current BackColor when there is no visual style service.
				if (color2 == Color.Transparent)
				{
					color2 = visualStyleService != null ? visualStyleService.GetColor(SkinColors.ToolTip) : BackColor;
				}
				BackColor = (lbSuggestionBox.BackColor = (lbNotification.BackColor = color2.ChangeBrightness(0.05f)));
				// The border uses a 0.2 brightness change of the same base colour, against 0.05
				// for the background, so it stands apart from the fill.
				color = color2.ChangeBrightness(0.2f);
				lbNotification.ForeColor = foreColor;
				if (sortedList != null)
				{
					textElement = (Devart.Shell.Common.TextElement)sortedList["SelectedLine"];
				}
				if (textElement != null)
				{
					lbSuggestionBox.SelectionColor = ((Devart.Shell.Common.ColoredElement)textElement).BackColor;
					lbSuggestionBox.InactiveSelectionColor = ((Devart.Shell.Common.ColoredElement)textElement).BackColor;
				}
				// The pen is created once and only recoloured on later calls; Dispose releases it.
				if (borderPen == null)
				{
					borderPen = new Pen(color);
				}
				borderPen.Color = color;
				foreach (KeyValuePair<ListViewKind, FlatView> pair in Views)
				{
					pair.Value.UpdateColorSchema();
				}
			}
			catch (Exception ex)
			{
				TraceValue("ServiceManager.Options", ServiceManager.Options);
				TraceValue("textElements", sortedList);
				TraceValue("selectedLine", textElement);
				TraceValue("lbSuggestionBox", lbSuggestionBox);
				TraceValue("views.Count", Views.Count);
				Tracer.WriteException(ex);
				throw;
			}
		}

		public void RefreshVisualStyle()
		{
			// BeginUpdate/EndUpdate in try/finally keep the box repaint batched even when
			// SetupVisualStyle rethrows.
			lbSuggestionBox.BeginUpdate();
			try
			{
				SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
			}
			finally
			{
				lbSuggestionBox.EndUpdate();
			}
		}

		public void SendMouseWheel(IntPtr wParam, IntPtr lParam)
		{
			UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, 522, wParam, lParam);
		}

		public bool SendKeyDown(int keyCode)
		{
			// Mono gives the popup's form the keyboard on Focus, and it keeps it after the popup hides: the editor keeps it (as ShowWindow).
			if (Type.GetType("Mono.Runtime") == null)
				lbSuggestionBox.Focus();
			// The key is sent as a raw message to the box handle; true means the box returned a
			// positive result.
			return (int)UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, 256, (IntPtr)keyCode, IntPtr.Zero) > 0;
		}

		public bool NodeHaveCheckedChildren(int index)
		{
			return lbSuggestionBox.NodeHasCheckedChildren(index);
		}

		public Rectangle GetNodeBounds(int index)
		{
			return lbSuggestionBox.GetNodeBounds(index);
		}

		public List<ICompletionItem> SetChildrenCheckState(int index, CheckState checkStateValue)
		{
			// Only filtered children whose state differs are changed, and system columns are
			// skipped. The returned list holds just the items actually changed, and it is empty
			// when the row is missing or has no filtered children.
			List<ICompletionItem> list = new List<ICompletionItem>();
			TreeTableRow treeTableRow = lbSuggestionBox.GetRow(index);
			if (treeTableRow == null || treeTableRow.FilteredChildren == null)
			{
				return list;
			}
			foreach (TreeTableRow treeTableRow2 in treeTableRow.FilteredChildren)
			{
				if (lbSuggestionBox.GetProperty<CheckState>(treeTableRow2, "TreeCheckBoxProperty", CheckState.Unchecked) != checkStateValue)
				{
					ColumnDeclaration columnDeclaration = treeTableRow2.Item as ColumnDeclaration;
					if (columnDeclaration == null || !columnDeclaration.IsSystemColumn())
					{
						treeTableRow2.SetProperty("TreeCheckBoxProperty", checkStateValue);
						list.Add((ICompletionItem)treeTableRow2.Item);
					}
				}
			}
			return list;
		}

		public void RefreshNodeStateByChilds(int index)
		{
			// Starts from the state of the row at index and compares every sibling under the same
			// parent. The first mismatch turns the result Indeterminate and stops the walk.
			// Example: Checked, Checked, Unchecked gives Indeterminate, and all Checked gives
			// Checked. The parent is written only when a parent index (>= 0) exists.
			CheckState checkState = lbSuggestionBox.GetProperty<CheckState>(index, "TreeCheckBoxProperty", CheckState.Unchecked);
			int num = lbSuggestionBox.GetParentIndex(index);
			lbSuggestionBox.ForEachChild(num, delegate (int childIndex)
			{
				CheckState childState = lbSuggestionBox.GetProperty<CheckState>(childIndex, "TreeCheckBoxProperty", CheckState.Unchecked);
				if (checkState != childState)
				{
					checkState = CheckState.Indeterminate;
					return false;
				}
				return true;
			});
			if (num >= 0)
			{
				lbSuggestionBox.SetProperty(num, "TreeCheckBoxProperty", checkState);
			}
		}

		public void SetData(IList data, string title, bool isBusy, ListViewKind viewMode)
		{
			try
			{
				lbSuggestionBox.BeginUpdate();
				lbSuggestionBox.ShowRoot = false;
				// Items are cleared before the filter text is set, so the new filter applies when
				// the new data is loaded rather than re-filtering the old items.
				lbSuggestionBox.Items = null;
				lbSuggestionBox.SetFilterText(title);
				lbSuggestionBox.Items = data;
				if (lbSuggestionBox.HasRows())
				{
					// The first item is selected, and the view kind changes, only when rows exist;
					// with no rows the previous view kind stays in place.
					lbSuggestionBox.SelectedPath = new TreePath(new object[] { data[0] });
					listViewKind = viewMode;
					UpdateViewExpansion(title);
					lbSuggestionBox.View = currentView;
				}
			}
			finally
			{
				lbSuggestionBox.EndUpdate();
			}
			CalculateMinimumSize();
			UpdateNotification(isBusy);
		}

		private void CalculateMinimumSize()
		{
			int num = Size.Height - ClientSize.Height;
			// Keeps room for five rows plus the non-client height. Example: 16-pixel rows and no
			// frame give 80, which replaces the designer minimum height of 250 while the width is
			// kept.
			int num2 = lbSuggestionBox.GetRowHeight() * 5 + num;
			if (num2 > 0)
			{
				if (MinimumSize.Height != num2)
				{
					MinimumSize = new Size(Math.Max(0, MinimumSize.Width), num2);
				}
			}
		}

		public void Clear()
		{
			// Passes null data and a false busy flag, so the notification then reads the
			// topmost-data or no-suggestions text, depending on HasTopmostData.
			SetData(null, null, false, ListViewKind.FlatView);
		}

		public void SetTitle(string title)
		{
			UpdateViewExpansion(title);
			lbSuggestionBox.SetFilterText(title);
		}

		private void UpdateViewExpansion(string title)
		{
			HierarchicalView hierarchicalView = currentView as HierarchicalView;
			if (hierarchicalView != null)
			{
				// All children are shown when there is no filter text or when whitespace commits
				// the item; otherwise the hierarchical view narrows its children.
				bool flag = string.IsNullOrEmpty(title) || mlOptions.CommitByWhitespace;
				hierarchicalView.SetShowAllChildren(flag);
			}
		}

		private void UpdateNotification(bool isBusy)
		{
			if (lbSuggestionBox.HasRows())
			{
				lbNotification.Visible = false;
				return;
			}
			// Precedence: busy loading first, then the topmost-data text, then no suggestions.
			string text = (isBusy ? ZalbeLiaSR.LoadingNotification : (HasTopmostData ? topmostDataNotification : ZalbeLiaSR.NoSuggestionsNotification));
			lbNotification.Text = text;
			lbNotification.Visible = true;
		}

		private void lbSuggestionBox_ItemPropertyChanged(object sender, ItemPropertyArgs e)
		{
			// Only check-box property changes are re-raised, carrying the row item, its internal
			// index and the new CheckState.
			if (e.PropertyName == "TreeCheckBoxProperty" && ItemChecked != null)
			{
				ItemChecked(this, new ItemCheckedEventArgs((ICompletionItem)e.Item, e.InternalIndex, (CheckState)e.Value));
			}
		}

		private void MemberListWindow_ItemInserting(object sender, TreeViewHandlerEventArgs e)
		{
			if (ItemInserting != null)
			{
				// ItemInserting is raised from two paths: this one passes the box row's item
				// tagged "ItemInserting", and AcceptItem passes SelectedItem tagged "Enter".
				ItemInserting(this, new ZalbeLiaEventArgs<ICompletionItem>((ICompletionItem)e.Row.Item, "ItemInserting"));
			}
		}

		private void lbSuggestionBox_AcceptItem(object sender, EventArgs e)
		{
			if (ItemInserting != null)
			{
				ItemInserting(this, new ZalbeLiaEventArgs<ICompletionItem>(SelectedItem, "Enter"));
			}
		}

		private void lbSuggestionBox_AfterTreeTableChanged(object sender, EventArgs e)
		{
			if (DataChanged != null)
			{
				DataChanged(this, EventArgs.Empty);
			}
		}

		private void lbSuggestionBox_SelectionChanged(object sender, EventArgs e)
		{
			if (SelectionChanged != null)
			{
				SelectionChanged(this, EventArgs.Empty);
			}
		}

		private void MemberListWindow_Scroll(object sender, DevExpress.XtraEditors.XtraScrollEventArgs args)
		{
			// Converts the DevExpress scroll arguments into WinForms ScrollEventArgs, so
			// subscribers to the form's Scroll event see the list's scrolling.
			ScrollEventType type = args.Type;
			int oldValue = args.OldValue;
			int newValue = args.NewValue;
			ScrollOrientation scrollOrientation;
			if (args.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.HorizontalScroll)
			{
				scrollOrientation = ScrollOrientation.HorizontalScroll;
			}
			else
			{
				scrollOrientation = ScrollOrientation.VerticalScroll;
			}
			ScrollEventArgs e = new ScrollEventArgs(type, oldValue, newValue, scrollOrientation);
			OnScroll(e);
		}

		private void ssLink_Click(object sender, EventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.UnavailableFeatureDataNodeUrl));
		}

		private void lbNotification_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.AdvancedKeywordCompletionPurchase));
			// Marks the link visited after opening the purchase page from the product info string.
			e.Link.Visited = true;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
				// The border pen is not part of components, so it is released separately.
				if (borderPen != null)
				{
					borderPen.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls in code. lbNotification is added first, which puts it at the top of
		/// the z-order, so it covers the filling suggestion box whenever it is visible. Designer
		/// texts here are replaced by InitLocalization right after this call.
		/// </summary>
		private void InitializeComponent()
		{
			lbNotification = new Devart.Shell.Controls.LinkLabel();
			lbSuggestionBox = new SuggestionBox();
			ssToolStrip = new StatusStrip();
			slComparisonLink = new ToolStripStatusLabel();
			ssToolStrip.SuspendLayout();
			SuspendLayout();
			lbNotification.Font = new Font("Microsoft Sans Serif", 8.25f, FontStyle.Regular, GraphicsUnit.Point, 204);
			lbNotification.BackColor = SystemColors.Window;
			lbNotification.Dock = DockStyle.Fill;
			lbNotification.Location = new Point(0, 0);
			lbNotification.Name = "lbNotification";
			lbNotification.Size = new Size(185, 268);
			lbNotification.TabIndex = 2;
			lbNotification.TabStop = true;
			lbNotification.Text = "No Suggestions";
			lbNotification.TextAlign = ContentAlignment.MiddleCenter;
			lbSuggestionBox.AutoScroll = true;
			lbSuggestionBox.BackColor = SystemColors.Window;
			lbSuggestionBox.Dock = DockStyle.Fill;
			lbSuggestionBox.Location = new Point(0, 0);
			lbSuggestionBox.Name = "lbSuggestionBox";
			lbSuggestionBox.ShowRoot = false;
			lbSuggestionBox.FullRowSelect = true;
			lbSuggestionBox.SelectionKind = SelectionKind.Solid;
			lbSuggestionBox.Size = new Size(185, 268);
			lbSuggestionBox.TabIndex = 0;
			lbSuggestionBox.ItemInserting += new EventHandler<TreeViewHandlerEventArgs>(MemberListWindow_ItemInserting);
			lbSuggestionBox.AcceptItem += new EventHandler(lbSuggestionBox_AcceptItem);
			lbSuggestionBox.AfterTreeTableChanged += new EventHandler(lbSuggestionBox_AfterTreeTableChanged);
			lbSuggestionBox.SelectionChanged += new EventHandler(lbSuggestionBox_SelectionChanged);
			lbSuggestionBox.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(MemberListWindow_Scroll);
			ssToolStrip.Items.AddRange(new ToolStripItem[] { slComparisonLink });
			ssToolStrip.Location = new Point(0, 246);
			ssToolStrip.Name = "ssToolStrip";
			ssToolStrip.Size = new Size(185, 22);
			ssToolStrip.SizingGrip = false;
			ssToolStrip.TabIndex = 1;
			ssToolStrip.Visible = false;
			slComparisonLink.IsLink = true;
			slComparisonLink.LinkBehavior = LinkBehavior.AlwaysUnderline;
			slComparisonLink.Name = "slComparisonLink";
			slComparisonLink.Size = new Size(155, 17);
			slComparisonLink.Text = "Upgrade to Standard edition...";
			slComparisonLink.Click += new EventHandler(ssLink_Click);
			slComparisonLink.Spring = true;
			slComparisonLink.TextAlign = ContentAlignment.MiddleLeft;
			slComparisonLink.LinkColor = Color.FromArgb(255, 66, 110, 255);
			AutoScaleDimensions = new SizeF(6f, 13f);
			AutoScaleMode = AutoScaleMode.Font;
			FormBorderStyle = FormBorderStyle.None;
			Padding = new Padding(2);
			ClientSize = new Size(180, 268);
			Controls.Add(lbNotification);
			Controls.Add(lbSuggestionBox);
			Controls.Add(ssToolStrip);
			MinimumSize = new Size(180, 250);
			Name = "MemberListWindow";
			ssToolStrip.ResumeLayout(false);
			ssToolStrip.PerformLayout();
			ResumeLayout(false);
			PerformLayout();
		}

		private void InitLocalization()
		{
			// Overrides the designer texts with resource strings; UpdateNotification later
			// replaces the notification text on every SetData.
			lbNotification.Text = ZalbeLiaRes.MemberListWindow_lbNotification_Text;
			slComparisonLink.Text = ZalbeLiaRes.MemberListWindow_slComparisonLink_Text;
		}
	}
}

/*
 * Runs a borderless completion popup around a tree-table control and switches among several
 * prebuilt views keyed by ListViewKind. Callers push data through UpdateData, which resets the
 * control, applies the filter, attaches the list, selects the first row and installs the chosen
 * view. When that data is not valid, a notification label with a loading, unsupported or
 * no-suggestions text is shown instead. The control's events are re-raised or forwarded as the
 * window's own, and colours are taken from the editor's "Code" and "SelectedLine" font settings.
 * The window size is shared by all instances through a static field and saved in the registry, and
 * custom hit testing lets the right and bottom edges resize the window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraEditors;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Most public members forward directly to lbSuggestionBox; the window adds view selection,
	/// sizing, colouring and event translation.
	/// </summary>
	internal class MemberListWindow : ZalbeLiaBaseWindow
	{
		#region Constructors		
		/// <summary>
		/// InitializeComponent must run first because every later step touches the controls it
		/// creates; the status strip with the comparison link is shown only when no
		/// "AdvancedKeywordCompletion" IFeature is registered.
		/// </summary>
		public MemberListWindow(WindowShowMode showMode, IDeclarationRenderer renderer, ZalbeLiaOptionGroup options) : base()
		{
			InitializeComponent();
			InitializeStrings();

            if (ServiceManager.VisualStyle != null)
                this.slComparisonLink.LinkColor = ServiceManager.VisualStyle.GetColor(SkinColors.InactiveCaptionText);

			this.ShowMode = showMode;
			this.renderer = renderer;			

            // Only the first window built in the process reads the registry, because
            // OriginalWindowSize is static; later windows reuse the size that OnVisibleChanged
            // keeps updated.
            if (OriginalWindowSize == Size.Empty)
			{
                RegUtils.LoadRegistryWindowInfo(RegistryPath, this, LayoutInfo.Size);
				OriginalWindowSize = this.Size;
			}

			this.options = options;
			lbSuggestionBox.Filter = new TreeTableFilter(options);
			lbSuggestionBox.ItemPropertyChanged += lbSuggestionBox_ItemPropertyChanged;
			lbNotification.LinkClicked += lbNotification_LinkClicked;
			if (!ServiceManager.Container.IsRegistered<IFeature>("AdvancedKeywordCompletion"))
				ssToolStrip.Visible = true;
		}


		#endregion
		
		#region Fields

		/// <summary>
		/// Shared by every instance; it stays Size.Empty until the first constructor loads the
		/// saved layout.
		/// </summary>
		private static Size OriginalWindowSize;

		private IDeclarationRenderer renderer;

		/// <summary>
		/// Win32 WM_NCHITTEST result codes; WndProcInternal returns only HTRIGHT, HTBOTTOM and
		/// HTBOTTOMRIGHT.
		/// </summary>
		private const int HTLEFT = 10;
		private const int HTRIGHT = 11;
		private const int HTTOP = 12;
		private const int HTTOPLEFT = 13;
		private const int HTTOPRIGHT = 14;
		private const int HTBOTTOM = 15;
		private const int HTBOTTOMLEFT = 16;
		private const int HTBOTTOMRIGHT = 17;

		/// <summary>
		/// Number of rows UpdateMinimumSize keeps visible as the lower bound for the window height.
		/// </summary>
		private const int MinRowCount = 5;

		private Dictionary<ListViewKind, FlatView> views;
		private ListViewKind currentViewKind;
		private ZalbeLiaOptionGroup options;
		private readonly string UnsupportedMessageText = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.AssistDefaultMatchingDescription);
		#endregion
		
		#region Properties

		/// <summary>
		/// Views are built on first access, so they pick up the Font and renderer current at that
		/// moment.
		/// </summary>
		private Dictionary<ListViewKind, FlatView> Views
		{
			get
			{
				if (views == null)
					CreateViews();
				return views;
			}
		}

		/// <summary>
		/// Seven views are built, one for each ListViewKind; the hierarchical kinds differ only in
		/// the three flags passed to HierarchicalView.
		/// </summary>
		private void CreateViews()
		{
			views = new Dictionary<ListViewKind, FlatView>();
			views[ListViewKind.FlatView] = new FlatViewWithTypes(this.Font, renderer);
			views[ListViewKind.HierarchicalView] = new HierarchicalView(this.Font, renderer, false, false, false);
			views[ListViewKind.ExpandedView] = new HierarchicalView(this.Font, renderer, false, true, false);
			views[ListViewKind.CheckHierarchicalView] = new HierarchicalView(this.Font, renderer, true, false, true);
			views[ListViewKind.SimpleCheckView] = new HierarchicalView(this.Font, renderer, true, false, false);
			views[ListViewKind.SimpleExpandedCheckView] = new HierarchicalView(this.Font, renderer, true, true, false);
			views[ListViewKind.CheckExpandedView] = new HierarchicalView(this.Font, renderer, true, true, true);

			// views is already assigned here, so the Views getter reached through SetupVisualStyle
			// returns this dictionary instead of building it again.
			UpdateColorSchema();
		}

		private string RegistryPath
		{
			get
			{
                return ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + @"ZalbeLiaUI\MemberList";
			}
		}

		/// <summary>
		/// Pushes a new font only to views that already exist; views not yet built read this.Font
		/// when CreateViews runs.
		/// </summary>
		public override Font Font
		{
			get
			{
				return base.Font;
			}
			set
			{
				base.Font = value;
				if (views != null)
				{
					foreach (var pair in views)
						pair.Value.TextFont = value;
				}
			}
		}

		public bool ShowUnsupportedMessage { get; set; }

		/// <summary>
		/// Example: namesPos 20, Size.Width 189, ClientSize.Width 185 gives addOffset 20 + 2 = 22
		/// and a result of base minus 22; with namesPos 0 or less the base offset is returned
		/// unchanged.
		/// </summary>
		public override int HorizontalOffset
		{
			get
			{
				int namesPos = CurrentView.GetNamesPosition(lbSuggestionBox);
				int addOffset = 0;
				if (namesPos > 0)
					addOffset = namesPos + (this.Size.Width - this.ClientSize.Width) / 2;

				return base.HorizontalOffset - addOffset;
			}
		}

		public int SelectedIndex
		{
			get { return lbSuggestionBox.InternalSelectedIndex; }
		}

		public ICompletionItem SelectedItem
		{
			get { return lbSuggestionBox.SelectedItem as ICompletionItem; }
		}

		/// <summary>
		/// True only when an item is selected and the control also reports its selection as active.
		/// </summary>
		public bool SelectionIsActive
		{
			get { return SelectedItem != null && lbSuggestionBox.SelectionActive; }
		}

		public int FilteredItemsCount
		{
			get { return lbSuggestionBox.FilteredItemsCount; }
		}

		public bool HasDataSource
		{
			get { return lbSuggestionBox.DataSource != null; }
		}

		public int VisibleItemsCount
		{
			get { return lbSuggestionBox.VisibleItemsCount; }
		}

		/// <summary>
		/// Reading this can trigger lazy creation of all views.
		/// </summary>
		private FlatView CurrentView
		{
			get { return Views[currentViewKind]; }
		}

		public ListViewKind CurrentViewKind
		{
			get { return currentViewKind; }
		}

		#endregion

		#region Internal events

		public event EventHandler<ZalbeLiaEventArgs<ICompletionItem>> CompletionAccepted;

		/// <summary>
		/// These accessors subscribe handlers straight to lbSuggestionBox, so this window adds no
		/// handling in between.
		/// </summary>
		public event EventHandler<FilterEventArgs> FiltrationFinished
		{
			add { lbSuggestionBox.FiltrationFinished += value; }
			remove { lbSuggestionBox.FiltrationFinished -= value; }
		}

		public event EventHandler<TreeCancelEventArgs> BeforeExpand
		{
			add { lbSuggestionBox.BeforeExpand += value; }
			remove { lbSuggestionBox.BeforeExpand -= value; }
		}

		public event EventHandler<TreeCancelEventArgs> BeforeCollapse
		{
			add { lbSuggestionBox.BeforeCollapse += value; }
			remove { lbSuggestionBox.BeforeCollapse -= value; }
		}

		public event EventHandler SelectedIndexChanged;

		public event EventHandler ActivationChanged;

		public event EventHandler<ItemCheckedEventArgs> ItemCheckedChanged;
		#endregion

		#region Overriden methods

		/// <summary>
		/// Hiding stores the current size in the shared field and showing restores it, so a user
		/// resize carries over to the next appearance and to other instances. Circular navigation
		/// is re-read from options on each visibility change.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if (!Visible)
				OriginalWindowSize = this.Size;
			else
				this.Size = OriginalWindowSize;

			lbSuggestionBox.AllowCircularNavigation = options.AllowCircularList;

			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Size is written to the registry just before the native handle goes away.
		/// </summary>
		protected override void DestroyHandle()
		{
            RegUtils.SaveRegistryWindowInfo(RegistryPath, this, LayoutInfo.Size);
            base.DestroyHandle();
		}

		

		/// <summary>
		/// A full invalidate makes OnPaint redraw the border at the new edges.
		/// </summary>
		protected override void OnResize(EventArgs e)
		{
			base.OnResize(e);
			Invalidate();
		}

		/// <summary>
		/// Fills the background, then draws the border inset by one pixel so its right and bottom
		/// lines stay inside the client area; borderPen stays null until SetupVisualStyle has run.
		/// </summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			base.OnPaint(e);

			using (SolidBrush brush = new SolidBrush(this.BackColor))
				e.Graphics.FillRectangle(brush, this.ClientRectangle);

			if (borderPen != null)
				e.Graphics.DrawRectangle(borderPen, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));
		}

		/// <summary>
		/// LParam carries screen coordinates in its low and high words. The bottom test runs
		/// second, so it overrides the right test. With Padding 2 and a 185x268 client, (184,100)
		/// gives HTRIGHT, (100,267) gives HTBOTTOM and (184,265) gives HTBOTTOMRIGHT.
		/// </summary>
		protected override bool WndProcInternal(ref Message m)
		{
			if (m.Msg == (int)MessageId.NCHITTEST)
			{
				int paddingRight = Padding.Right;
				int paddingBottom = Padding.Bottom;

                Point point = new Point(UnsafeNativeMethods.LoWord((int)m.LParam), UnsafeNativeMethods.HiWord((int)m.LParam));
				point = PointToClient(point);

				if (point.X >= (ClientSize.Width - paddingRight))
				{
					if (point.Y >= (ClientSize.Height - 2 * paddingBottom))
						m.Result = (IntPtr)HTBOTTOMRIGHT;
					else
						m.Result = (IntPtr)HTRIGHT;
				}

				if (point.Y >= (ClientSize.Height - paddingBottom))
				{
					if (point.X >= (ClientSize.Width - 2 * paddingRight))
						m.Result = (IntPtr)HTBOTTOMRIGHT;
					else
						m.Result = (IntPtr)HTBOTTOM;
				}
				// Every hit-test message is handled here and never reaches the base procedure.
				return true;
			}

			return base.WndProcInternal(ref m);
		}

		private void WriteTraceVar(string name, object value)
		{
			Tracer.WriteLine(String.Format("{0}='{1}'", name, value));
		}
		#endregion

		#region Interanl methods

		public void ExpandRow(TreePath path)
		{
			lbSuggestionBox.ExpandItem(path, true);
		}

		public void ExpandRow(int internalIndex)
		{
			lbSuggestionBox.ExpandItem(internalIndex, true);
		}

        /// <summary>
        /// Colours come from the "Code" text element when present: the back colour is lightened by
        /// 0.05 and the border by 0.2. Any exception is traced with the surrounding state and then
        /// rethrown.
        /// </summary>
        protected override void SetupVisualStyle(IVisualStyleService visualStyle)
		{
			base.SetupVisualStyle(visualStyle);
			SortedList<string, ColoredElement> textElements = null;
			TextElement selectedLine = null;
			ColoredElement baseProvider = null;

			try
			{
				textElements = (SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				Color defBorderColor = SystemColors.ActiveBorder;

                if (textElements != null)
					baseProvider = textElements["Code"];

				Color defBackColor = this.BackColor;
				Color defForeColor = this.ForeColor;

				if (baseProvider != null)
				{
					defBackColor = baseProvider.BackColor;
					defForeColor = baseProvider.ForeColor;
				}

				// A transparent editor background cannot be filled, so the window colour of the
				// skin is used in its place.
				if (defBackColor == Color.Transparent)
					defBackColor = visualStyle.GetColor(SkinColors.Window);

				// The window, list and notification label get the same derived back colour, so the
				// popup reads as one surface.
				BackColor = lbSuggestionBox.BackColor = lbNotification.BackColor = defBackColor.ChangeBrightness(0.05f);

				defBorderColor = defBackColor.ChangeBrightness(0.2f);

				lbNotification.ForeColor = defForeColor;

				// A missing key raises an exception, which is logged by the catch block and then
				// thrown again.
				if (textElements != null)
					selectedLine = (TextElement)(object)textElements["SelectedLine"];

				if (selectedLine != null)
				{
					lbSuggestionBox.SelectionSolidColor = selectedLine.BackColor;
					lbSuggestionBox.SelectionBorderColor = selectedLine.BackColor;
				}

				// The pen is created once and only recoloured on later calls; Dispose releases it.
				if (borderPen == null)
					borderPen = new Pen(defBorderColor);

				borderPen.Color = defBorderColor;

				// If views do not exist yet, Views builds them here, and CreateViews runs this
				// method once more before this loop continues.
				foreach (var kvp in Views)
					kvp.Value.UpdateColorSchema();
			}
			catch (Exception ex)
			{
				WriteTraceVar("ServiceManager.Options", ServiceManager.Options);
				WriteTraceVar("textElements", textElements);
				WriteTraceVar("selectedLine", selectedLine);
				WriteTraceVar("lbSuggestionBox", lbSuggestionBox);
				WriteTraceVar("views.Count", Views.Count);
				Tracer.WriteException(ex);
				throw;
			}
		}

		/// <summary>
		/// BeginUpdate and EndUpdate bracket the restyling so the list redraws once, even if
		/// SetupVisualStyle throws.
		/// </summary>
		public void UpdateColorSchema()
		{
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

		/// <summary>
		/// Lets a wheel message caught elsewhere scroll the list by resending it to the control's
		/// handle.
		/// </summary>
		public void DoMouseWheel(IntPtr wParam, IntPtr lParam)
		{
			UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, (int)MessageId.WM_MOUSEWHEEL, wParam, lParam);
		}

		public bool ProcessKey(int keyData)
		{
			//focus required to set row to 0 when filter is changed			
			lbSuggestionBox.Focus();
			// Returns true only when the control's reply to the key-down message is positive.
			return UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, (int)MessageId.WM_KEYDOWN, keyData, 0) > 0;
		}

		public bool IsItemVisible(int index)
		{
			return lbSuggestionBox.IsItemVisible(index);
		}

		public Rectangle GetItemRectangle(int index)
		{
			return lbSuggestionBox.GetRowBounds(index);
		}

		/// <summary>
		/// Only filtered children are touched, and only those whose state differs are returned. An
		/// unknown index or a row without filtered children gives an empty list.
		/// </summary>
		public List<ICompletionItem> SetChildrenCheckState(int parentIndex, CheckState state)
		{
			List<ICompletionItem> changedItems = new List<ICompletionItem>();
			TreeTableRow item = lbSuggestionBox.GetTreeTableRow(parentIndex);

			if (item == null || item.FilteredChildren == null)
				return changedItems;
		
			foreach (TreeTableRow row in item.FilteredChildren)
			{
				if(lbSuggestionBox.GetProperty(row, "TreeCheckBoxProperty", CheckState.Unchecked) != state)
				{
					row.SetProperty("TreeCheckBoxProperty", state);
					changedItems.Add((ICompletionItem)row.Item);
				}
			}

			return changedItems;
		}

		/// <summary>
		/// Starts from the child's state and stops at the first visible sibling that differs,
		/// marking the result Indeterminate. Example: Checked, Checked, Unchecked gives
		/// Indeterminate, and all Checked gives Checked.
		/// </summary>
		public void UpdateParentCheckState(int childIndex)
		{
			CheckState state = lbSuggestionBox.GetProperty(childIndex, "TreeCheckBoxProperty", CheckState.Unchecked);
			int parentIndex = lbSuggestionBox.GetParentIndex(childIndex);

			lbSuggestionBox.ProcessVisibleChildren(parentIndex, treeTableRow =>
			{
				var rowState = lbSuggestionBox.GetProperty(treeTableRow, "TreeCheckBoxProperty", CheckState.Unchecked);
				if (state != rowState)
				{
					state = CheckState.Indeterminate;
					return false;
				}
				return true;
			});

			// A top-level child has no parent, so nothing is set.
			if (parentIndex >= 0)
				lbSuggestionBox.SetProperty(parentIndex, "TreeCheckBoxProperty", state);
		}

		/// <summary>
		/// The data source is cleared before filtering, so the filter is not run over the old list.
		/// The selection, view kind and checkbox behaviour are set before View is assigned. When
		/// the data is not valid, for example after ClearData, the previous view kind is kept.
		/// </summary>
		public void UpdateData(System.Collections.IList list, string filter, bool showLoading, ListViewKind listViewKind)
		{
			try
			{
				lbSuggestionBox.BeginUpdate();

				lbSuggestionBox.SelectionActive = false;
				lbSuggestionBox.DataSource = null;
				lbSuggestionBox.DoFiltering(filter);
				lbSuggestionBox.DataSource = list;

				if (lbSuggestionBox.IsDataSourceValid)
				{
					lbSuggestionBox.SelectedPath = new TreePath(list[0]);
					currentViewKind = listViewKind;
					SetCheckboxBehaviour(filter);
					lbSuggestionBox.View = CurrentView;
				}
			}
			finally
			{
				lbSuggestionBox.EndUpdate();
			}

			// Both steps run after EndUpdate, so they see the final row height and data state.
			UpdateMinimumSize();
			UpdateNotificationLabel(showLoading);
		}

		/// <summary>
		/// Example: a row height of 18 with no non-client space gives a minimum height of 90. The
		/// width is kept, and a non-positive result, such as a row height of 0, leaves MinimumSize
		/// untouched.
		/// </summary>
		private void UpdateMinimumSize()
		{
			int nonClientSpace = Size.Height - ClientSize.Height;
			int minimumHeight = lbSuggestionBox.GetFullRowHeight() * MinRowCount + nonClientSpace;

			if (minimumHeight > 0)
			{
				if (MinimumSize.Height != minimumHeight)
					MinimumSize = new Size(Math.Max(0, MinimumSize.Width), minimumHeight);
			}
		}

		public void ClearData()
		{
			UpdateData(null, null, false, ListViewKind.FlatView);
		}

		public void DoFiltering(string filter)
		{
			SetCheckboxBehaviour(filter);
			lbSuggestionBox.DoFiltering(filter);
		}

		/// <summary>
		/// Flat views are ignored. The flag is true when the filter is null or empty, or when
		/// CommitByWhitespace is on.
		/// </summary>
		private void SetCheckboxBehaviour(string filter)
		{
			HierarchicalView view = CurrentView as HierarchicalView;
			if (view != null)
			{
				var replaced = string.IsNullOrEmpty(filter) || options.CommitByWhitespace;
				view.SetCheckboxBehaviour(replaced);
			}
		}

		private void UpdateNotificationLabel(bool isLoading)
		{
			if (lbSuggestionBox.IsDataSourceValid)
			{
				lbNotification.Visible = false;
				return;
			}
			// Priority is loading first, then the unsupported message if requested, then the
			// no-suggestions text.
			var notification = isLoading ? ZalbeLiaSR.LoadingNotification
				: ShowUnsupportedMessage ? UnsupportedMessageText : ZalbeLiaSR.NoSuggestionsNotification;
			lbNotification.Text = notification;
			lbNotification.Visible = true;
		}

		#endregion

		#region Event handlers

		/// <summary>
		/// Only check box changes are re-raised, carrying the item, its internal index and its new
		/// state.
		/// </summary>
		private void lbSuggestionBox_ItemPropertyChanged(object sender, ItemPropertyArgs e)
		{
			if (e.PropertyName == "TreeCheckBoxProperty" && ItemCheckedChanged != null)
				ItemCheckedChanged(this, new ItemCheckedEventArgs((ICompletionItem)e.Item, e.InternalIndex, (CheckState)e.Value));
		}

		/// <summary>
		/// A double click and the Enter key both raise CompletionAccepted, told apart by the
		/// "ItemInserting" and "Enter" strings.
		/// </summary>
		private void lbSuggestionBox_DoubleClickOnItem(object sender, TreeTableDoubleClickArgs e)
		{
			if (CompletionAccepted != null)
				CompletionAccepted(this, new ZalbeLiaEventArgs<ICompletionItem>((ICompletionItem)e.Row.Item,
					"ItemInserting"));
		}

		private void lbSuggestionBox_EnterPressed(object sender, EventArgs e)
		{
			if (CompletionAccepted != null)
				CompletionAccepted(this, new ZalbeLiaEventArgs<ICompletionItem>(SelectedItem, "Enter"));
		}

		private void lbSuggestionBox_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (SelectedIndexChanged != null)
				SelectedIndexChanged(this, EventArgs.Empty);
		}

		private void lbSuggestionBox_SelectionActiveChanged(object sender, EventArgs e)
		{
			if (ActivationChanged != null)
				ActivationChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// Converts the DevExpress scroll arguments to WinForms ones and raises the window's own
		/// Scroll.
		/// </summary>
		private void lbSuggestionBox_Scroll(object sender, XtraScrollEventArgs e)
		{
			ScrollEventArgs newE = new ScrollEventArgs(e.Type, e.OldValue, e.NewValue, (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.HorizontalScroll) ? System.Windows.Forms.ScrollOrientation.HorizontalScroll : System.Windows.Forms.ScrollOrientation.VerticalScroll);
			this.OnScroll(newE);
		}		

		#endregion	

		private void slComparisonLink_Click(object sender, EventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.EditionsComparisonUrl));
		}

		private void lbNotification_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.NotificationLinkUrl));
			e.Link.Visited = true;
		}

		/// <summary>
		/// Releases the designer container and the border pen created in SetupVisualStyle.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
					components.Dispose();

				if (borderPen != null)
					borderPen.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Both fill-docked controls share the same area. lbNotification is added first, so it sits
		/// on top and covers the list while it is visible.
		/// </summary>
		private void InitializeComponent()
		{
			this.lbNotification = new Devart.Shell.Controls.LinkLabel();
			this.lbSuggestionBox = new TreeTableControl();
			this.ssToolStrip = new StatusStrip();
			this.slComparisonLink = new ToolStripStatusLabel();
			this.ssToolStrip.SuspendLayout();
			this.SuspendLayout();

			this.lbNotification.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
			this.lbNotification.BackColor = System.Drawing.SystemColors.Window;
			this.lbNotification.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbNotification.Location = new System.Drawing.Point(0, 0);
			this.lbNotification.Name = "lbNotification";
			this.lbNotification.Size = new System.Drawing.Size(185, 268);
			this.lbNotification.TabIndex = 2;
			this.lbNotification.TabStop = true;
			this.lbNotification.Text = "No Suggestions";
			this.lbNotification.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;

			this.lbSuggestionBox.AutoScroll = true;
			this.lbSuggestionBox.BackColor = System.Drawing.SystemColors.Window;
			this.lbSuggestionBox.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lbSuggestionBox.Location = new System.Drawing.Point(0, 0);
			this.lbSuggestionBox.Name = "lbSuggestionBox";
			this.lbSuggestionBox.SelectionActive = false;
			this.lbSuggestionBox.ShowDeviderLine = true;
			this.lbSuggestionBox.SelectionKind = SelectionKind.Solid;
			this.lbSuggestionBox.Size = new System.Drawing.Size(185, 268);
			this.lbSuggestionBox.TabIndex = 0;
			this.lbSuggestionBox.DoubleClickOnItem += new System.EventHandler<TreeTableDoubleClickArgs>(this.lbSuggestionBox_DoubleClickOnItem);
			this.lbSuggestionBox.EnterPressed += new System.EventHandler(this.lbSuggestionBox_EnterPressed);
			this.lbSuggestionBox.SelectedIndexChanged += new System.EventHandler(this.lbSuggestionBox_SelectedIndexChanged);
			this.lbSuggestionBox.SelectionActiveChanged += new System.EventHandler(this.lbSuggestionBox_SelectionActiveChanged);
			this.lbSuggestionBox.Scroll += new XtraScrollEventHandler(this.lbSuggestionBox_Scroll);

			this.ssToolStrip.Items.AddRange(new ToolStripItem[] { this.slComparisonLink });
			this.ssToolStrip.Location = new System.Drawing.Point(0, 246);
			this.ssToolStrip.Name = "ssToolStrip";
			this.ssToolStrip.Size = new System.Drawing.Size(185, 22);
			this.ssToolStrip.SizingGrip = false;
			this.ssToolStrip.TabIndex = 1;
			this.ssToolStrip.Visible = false;

			this.slComparisonLink.IsLink = true;
			this.slComparisonLink.LinkBehavior = System.Windows.Forms.LinkBehavior.AlwaysUnderline;
			this.slComparisonLink.Name = "slComparisonLink";
			this.slComparisonLink.Size = new System.Drawing.Size(155, 17);
			this.slComparisonLink.Text = "Upgrade to Standard edition...";
            this.slComparisonLink.Click += new System.EventHandler(this.slComparisonLink_Click);
			this.slComparisonLink.Spring = true;
			this.slComparisonLink.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.slComparisonLink.LinkColor = System.Drawing.Color.FromArgb(255, 66, 110, 255);

            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Padding = new System.Windows.Forms.Padding(2);
			this.ClientSize = new System.Drawing.Size(185, 268);
			this.Controls.Add(this.lbNotification);
			this.Controls.Add(this.lbSuggestionBox);
			this.Controls.Add(this.ssToolStrip);
			this.MinimumSize = new System.Drawing.Size(185, 250);

			this.ssToolStrip.ResumeLayout(false);
			this.ssToolStrip.PerformLayout();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Localized resource texts replace the designer defaults, so this must follow
		/// InitializeComponent.
		/// </summary>
		private void InitializeStrings()
		{
			this.lbNotification.Text = ZalbeLiaRes.MemberListWindow_lbNotification_Text;
			this.slComparisonLink.Text = ZalbeLiaRes.MemberListWindow_slComparisonLink_Text;
		}
		#region Fields

		/// <summary>
		/// Created lazily by SetupVisualStyle and used by OnPaint only when non-null.
		/// </summary>
		private Pen borderPen;
		private IContainer components;
		private TreeTableControl lbSuggestionBox;
		private Devart.Shell.Controls.LinkLabel lbNotification;
		private StatusStrip ssToolStrip;
		private ToolStripStatusLabel slComparisonLink;
		#endregion
	}
}

/*
 * A borderless popup that lists completion suggestions in a tree-table control (lbSuggestionBox)
 * and republishes that control's events as its own. UpdateData is the entry point for content: it
 * resets the control's data source, applies the filter and, when the data is valid, selects the
 * first item and switches to one of seven lazily built views. Then it adjusts the minimum height
 * and shows or hides the notification label. One static size is shared by every instance: it is
 * loaded from the registry once, saved on hide, restored on show and written back when the handle
 * is destroyed. Colors come from the editor's "Text" font and color options, and checkbox states
 * are kept in step between parent and child rows.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using DevExpress.XtraEditors;
using Microsoft.Win32;

namespace Devart.SytaTor.ZalbeLia
{
	internal partial class MemberListWindow : ZalbeLiaBaseWindow
	{
		/// <summary>
		/// Read once per window; UpdateNotifications shows it only when ShowUnsupportedMessage is
		/// set and no loading is in progress.
		/// </summary>
		private readonly string _versionInfo = ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.AppTitleVersion);
		/// <summary>
		/// Static, so all instances share one size; Size.Empty means it has not yet been read from
		/// the registry.
		/// </summary>
		private static Size _savedSize = Size.Empty;

		private IDeclarationRenderer _renderer;
		private Dictionary<ListViewKind, FlatView> _views;
		/// <summary>
		/// Key into Views; UpdateData changes it only when the new data source is valid.
		/// </summary>
		private ListViewKind currentViewKind;
		private ZalbeLiaOptionGroup _options;

		/// <summary>
		/// Stays null until SetupVisualStyle first runs; until then OnPaint draws no border.
		/// </summary>
		private Pen _borderPen;

		public event EventHandler<ZalbeLiaEventArgs<ICompletionItem>> CompletionAccepted;
		public new event EventHandler SelectedIndexChanged;
		public event EventHandler ActivationChanged;
		public event EventHandler<ItemCheckedEventArgs> ItemCheckedChanged;

		private bool _showUnsupportedMessage = false;

		[SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "productVersion" )]
		public MemberListWindow( WindowShowMode showMode, IDeclarationRenderer renderer, ZalbeLiaOptionGroup options )
				: base() {

			// InitializeComponent must come first because InitializeResources sets text on the
			// controls it creates.
			InitializeComponent();
			InitializeResources();

			if( ServiceManager.VisualStyle != null ) {
				this.slComparisonLink.LinkColor = ServiceManager.VisualStyle.GetColor(SkinColors.HyperLinkColor);
			}

			ShowMode = showMode;
			_renderer = renderer;

			// Only the first window created reads the registry; later windows start from the
			// shared static size.
			if( _savedSize == Size.Empty ) {
				RegUtils.LoadRegistryWindowInfo( GetRegistryRoot(), this, LayoutInfo.PositionAndSize );
				_savedSize = Size;
			}

			_options = options;
			lbSuggestionBox.Filter = new TreeTableFilter(options);
			lbSuggestionBox.ItemPropertyChanged += OnItemChecked;
			lbNotification.LinkClicked += ssToolStrip_ItemClicked;

			// The status strip appears only when the first feature is available and the second is
			// not; otherwise it stays hidden as the designer leaves it.
			if( ServiceManager.Features.IsAvailable("ZalbeLiaAddin") && 
					!ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion") ) {
				this.ssToolStrip.Visible = true;
			}
		}
		/// <summary>
		/// Builds the views on first access, so Font and renderer must already be set when they are
		/// first needed.
		/// </summary>
		private Dictionary<ListViewKind, FlatView> Views {
			get {
				if( _views == null ) {
					PrepareViews();
				}
				return _views;
			}
		}

		/// <summary>
		/// Builds one view per ListViewKind, all sharing the current font and renderer; the
		/// hierarchical kinds differ only in their three boolean arguments.
		/// </summary>
		private void PrepareViews() {
			_views = new Dictionary<ListViewKind, FlatView>();
			_views[ListViewKind.FlatView] = new FlatViewWithTypes(Font, _renderer);
			_views[ListViewKind.HierarchicalView] = new HierarchicalView(Font, _renderer, false, false, false);
			_views[ListViewKind.ExpandedView] = new HierarchicalView(Font, _renderer, false, true, false);
			_views[ListViewKind.CheckHierarchicalView] = new HierarchicalView(Font, _renderer, true, false, true);
			_views[ListViewKind.SimpleCheckView] = new HierarchicalView(Font, _renderer, true, false, false);
			_views[ListViewKind.SimpleExpandedCheckView] = new HierarchicalView(Font, _renderer, true, true, false);
			_views[ListViewKind.CheckExpandedView] = new HierarchicalView(Font, _renderer, true, true, true);
			// _views is already assigned here, so the Views getter used inside SetupVisualStyle
			// sees the dictionary and does not call PrepareViews again.
			UpdateColorSchema();
		}

		private string GetRegistryRoot()
		{
			return ServiceManager.Shell.GetRegistryRoot(Microsoft.Win32.RegistryHive.CurrentUser) + @"ZalbeLiaUI\MemberList";
		}

		[SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "flatView" ), SuppressMessage( "Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "expandedView" )]
		public override Font Font {
			get { return base.Font; }
			set {
				base.Font = value;
				// Views that do not exist yet need no update because PrepareViews passes the
				// current Font when it builds them.
				if( _views != null ) {
					foreach( KeyValuePair<ListViewKind, FlatView> kv in _views ) {
						kv.Value.TextFont = value;
					}
				}
			}
		}

		[SuppressMessage( "Microsoft.Design", "CA1044:PropertiesShouldNotBeWriteOnly" )]
		public bool ShowUnsupportedMessage {
			get { return _showUnsupportedMessage; }
			set { _showUnsupportedMessage = value; }
		}

		/// <summary>
		/// Moves the popup left by the active view's names position plus half the frame width. For
		/// example, namesPosition 20, Size.Width 189 and ClientSize.Width 185 give add = 20 + 2 =
		/// 22, so a base offset of 100 becomes 78; a position of zero or less leaves the base
		/// unchanged.
		/// </summary>
		public override int HorizontalOffset {
			get {
				int namesPosition = ActiveView.GetNamesPosition( lbSuggestionBox );
				int add = 0;
				if (namesPosition > 0) {
					add = namesPosition + (Size.Width - ClientSize.Width)/2;
				}
				return base.HorizontalOffset - add;
			}
		}

		public int SelectedIndex {
			get { return lbSuggestionBox.InternalSelectedIndex; }
		}

		public ICompletionItem SelectedItem {
			get { return lbSuggestionBox.SelectedItem as ICompletionItem; }
		}

		/// <summary>
		/// True only when an item is selected and the control reports an active selection.
		/// </summary>
		public bool SelectionIsActive {
			get { return ( SelectedItem != null ) && lbSuggestionBox.SelectionActive; }
		}

		public int FilteredItemsCount {
			get { return lbSuggestionBox.FilteredItemsCount; }
		}

		public bool HasDataSource {
			get { return lbSuggestionBox.DataSource != null; }
		}

		public int VisibleItemsCount {
			get {
				return lbSuggestionBox.VisibleItemsCount;
			}
		}

		private FlatView ActiveView {
			get { return Views[currentViewKind]; }
		}

		public ListViewKind CurrentViewKind {
			get { return currentViewKind; }
		}

		/// <summary>
		/// Handlers are attached straight to the control's event, so the control itself raises
		/// them.
		/// </summary>
		public event EventHandler<FilterEventArgs>	FiltrationFinished {
			add { lbSuggestionBox.FiltrationFinished += value; }
			remove { lbSuggestionBox.FiltrationFinished -= value; }
		}

		public event EventHandler<TreeCancelEventArgs> BeforeExpand {
			add { lbSuggestionBox.BeforeExpand += value; }
			remove { lbSuggestionBox.BeforeExpand -= value; }
		}

		public event EventHandler<TreeCancelEventArgs> BeforeCollapse {
			add { lbSuggestionBox.BeforeCollapse += value; }
			remove { lbSuggestionBox.BeforeCollapse -= value; }
		}

		/// <summary>
		/// Hiding stores the current size and showing restores it, so every window reopens at the
		/// last size used. Circular navigation is read again from the options on each visibility
		/// change.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e)
		{
			if( !Visible ) {
				_savedSize = Size;
			} else {
				Size = _savedSize;
			}

			lbSuggestionBox.AllowCircularNavigation = _options.AllowCircularList;
			base.OnVisibleChanged(e);
		}

		protected override void DestroyHandle()
		{
			// Writes to the same registry key the constructor reads from.
			RegUtils.SaveRegistryWindowInfo(GetRegistryRoot(), this, LayoutInfo.PositionAndSize);
			base.DestroyHandle();
		}

		protected override void OnResize(EventArgs e) {
			base.OnResize(e);
			// The border is drawn relative to ClientSize, so the whole window must repaint after a
			// resize.
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e) {
			base.OnPaint(e);
			using( SolidBrush brush = new SolidBrush(BackColor) ) {
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
			if( _borderPen != null ) {
				// Width - 1 and Height - 1 keep the right and bottom edges of the rectangle inside
				// the client area.
				e.Graphics.DrawRectangle(_borderPen, new Rectangle(0, 0, ClientSize.Width - 1, ClientSize.Height - 1));
			}
		}

		[SecuritySafeCritical, SecurityPermission( SecurityAction.LinkDemand, UnmanagedCode = true )]
		protected override bool WndProcInternal( ref Message m ) {
			const int HTBOTTOMRIGHT = 17;
			const int HTTOPRIGHT = 11;
			const int HTBOTTOM = 15;

			const int WM_NCHITTEST = 132;
			if( m.Msg == WM_NCHITTEST ) {

				// Each edge strip is as wide as the padding; the designer sets it to 2.
				int requiredXOffset = Padding.Right;
				int requiredYOffset = Padding.Bottom;

				// LParam carries screen coordinates packed into its low and high words.
				Point point = new Point( Common.UnsafeNativeMethods.LoWord(( int ) m.LParam), Common.UnsafeNativeMethods.HiWord(( int ) m.LParam) );
				point = PointToClient( point );

				// Right strip: the lowest 2 × padding pixels give the corner grip. With ClientSize
				// 185×268 and padding 2, the point (184, 265) gives HTBOTTOMRIGHT.
				if( point.X >= ClientSize.Width - requiredXOffset ) {
					if( point.Y >= ClientSize.Height - 2 * requiredYOffset ) {
						m.Result = ( IntPtr ) HTBOTTOMRIGHT;
					}
					else {
						m.Result = ( IntPtr ) HTTOPRIGHT;
					}
				}

				// The bottom strip is checked second, so it overrides the right-strip result
				// wherever both match. For example, (182, 267) falls within 2 × 2 of the right
				// edge and gives HTBOTTOMRIGHT.
				if( point.Y >= ClientSize.Height - requiredYOffset ) {
					if( point.X >= ClientSize.Width - 2 * requiredXOffset ) {
						m.Result = ( IntPtr ) HTBOTTOMRIGHT;
					}
					else {
						m.Result = ( IntPtr ) HTBOTTOM;
					}
				}

				return true;
			}
			return base.WndProcInternal(ref m);
		}
		[SuppressMessage( "Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods" )]
		[SuppressMessage("Microsoft.Security", "CA2104:DoNotDeclareReadOnlyMutableReferenceTypes")]
		private void TracePair( string name, object value ) {
			// Writes one name='value' line to the trace.
			Tracer.WriteLine(string.Format("{0}='{1}'", name, value));
		}

    public void ExpandRow(TreePath path)
    {
      lbSuggestionBox.ExpandItem(path, true);
    }

    public void ExpandRow(int internalIndex)
    {
      lbSuggestionBox.ExpandItem(internalIndex, true);
    }

    /// <summary>
    /// The background comes from the "Code" text element, or from the window's own colors when that
    /// element is missing. A transparent background falls back to the skin Window color. The result
    /// is brightened by 0.05 for the backgrounds and by 0.2 for the border.
    /// </summary>
    protected override void SetupVisualStyle(IVisualStyleService visualStyle) {
			base.SetupVisualStyle(visualStyle);
			SortedList<string, ColoredElement> textElements = null;
			TextElement selectedLine = null;
			ColoredElement codeElements = null;

			try {
				// A null result leaves the window's own BackColor and ForeColor as the base
				// colors.
				textElements = (SortedList<string, ColoredElement>) ServiceManager.Options.GetValue("Text", "FontColorsOptions");
				Color borderColor = SystemColors.ActiveBorder;

				if( textElements != null ) {
					codeElements = textElements["Code"];
				}

				var boxBackColor = BackColor;
				var boxForeColor = ForeColor;
				if( codeElements != null ) {
					boxBackColor = codeElements.BackColor;
					boxForeColor = codeElements.ForeColor;
				}

				if( boxBackColor == Color.Transparent ) {
					boxBackColor = visualStyle.GetColor(SkinColors.Window);
				}

				// The window, the list and the notification label all share one background color,
				// so no seam shows between them.
				this.BackColor = this.lbSuggestionBox.BackColor = this.lbNotification.BackColor 
					= boxBackColor.ChangeBrightness( 0.05f );
				borderColor = boxBackColor.ChangeBrightness( 0.2f );

				lbNotification.ForeColor = boxForeColor;

				if( textElements != null ) {
					// A missing key or an entry that is not a TextElement throws; the catch below
					// traces the state and rethrows.
					selectedLine = (TextElement) textElements["SelectedLine"];
				}
				if( selectedLine != null ) {
					this.lbSuggestionBox.SelectionSolidColor = selectedLine.BackColor;
					this.lbSuggestionBox.SelectionBorderColor = selectedLine.BackColor;
				}

        // The pen is created once and only recolored on later calls.
        if (_borderPen == null)
        {
          _borderPen = new Pen(borderColor);
        }
				_borderPen.Color = borderColor;

				foreach( KeyValuePair<ListViewKind, FlatView> kv in Views ) {
					kv.Value.UpdateColorSchema();
				}
			}
			catch( Exception ex ) {
				TracePair("ServiceManager.Options", ServiceManager.Options);
				TracePair("textElements", textElements);
				TracePair("selectedLine", selectedLine);
				TracePair("lbSuggestionBox", lbSuggestionBox);
				TracePair("views.Count", Views.Count);
				Tracer.WriteException(ex);
				throw;
			}
		}

		public void UpdateColorSchema()
		{
			// BeginUpdate and EndUpdate wrap the restyle so the list redraws once, and the finally
			// block runs EndUpdate even when SetupVisualStyle rethrows.
			lbSuggestionBox.BeginUpdate();
			try
			{
				SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
			}
			finally {
				lbSuggestionBox.EndUpdate();
			}
		}


		[SuppressMessage( "Microsoft.Security", "CA2103:ReviewImperativeSecurity" ), SecurityPermission( SecurityAction.LinkDemand, UnmanagedCode = true ), SecurityCritical]
		public void DoMouseWheel( IntPtr wParam, IntPtr lParam ) {
			// Passes wParam and lParam unchanged to the list's own window handle.
			Common.UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, 522, wParam, lParam);
		}

		[SuppressMessage( "Microsoft.Security", "CA2103:ReviewImperativeSecurity" ), SecurityPermission( SecurityAction.LinkDemand, UnmanagedCode = true ), SecurityCritical]
		public bool ProcessKey( int keyData ) {
			// Focuses the list first so it is the active control; returns true only when the
			// message result is positive.
			lbSuggestionBox.Focus();
			return Common.UnsafeNativeMethods.SendMessage(lbSuggestionBox.Handle, 256, keyData, 0) > 0;
		}

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals"), SuppressMessage( "Microsoft.Design", "CA1045:DoNotPassTypesByReference", MessageId = "1#" ), SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#" )]
		public bool IsItemVisible( int index ) {
			return lbSuggestionBox.IsItemVisible(index);
		}

		public Rectangle GetItemRectangle( int index ) {
			return lbSuggestionBox.GetRowBounds(index);
		}

    /// <summary>
    /// Visits only filtered children and returns the items whose state actually changed. The result
    /// is empty when the row or its filtered children are missing. The parent's state is left as it
    /// is.
    /// </summary>
    public List<ICompletionItem> SetChildrenCheckState(int parentIndex, CheckState state)
    {
      List<ICompletionItem> itemsToSelect = new List<ICompletionItem>();
			TreeTableRow parentRow = lbSuggestionBox.GetTreeTableRow(parentIndex);
      if (parentRow == null || parentRow.FilteredChildren == null)
      {
        return itemsToSelect;
      }
  		foreach( TreeTableRow child in parentRow.FilteredChildren ) {
  			if( lbSuggestionBox.GetProperty(child, "TreeCheckBoxProperty", CheckState.Unchecked) != state ) {
  				child.SetProperty("TreeCheckBoxProperty", state);
          itemsToSelect.Add((ICompletionItem)child.Item);
  			}
  		}
      return itemsToSelect;
    }

		[SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "checkState"), SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#" ), SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "3#" )]
		public void UpdateParentCheckState( int childIndex ) {
			var checkState = lbSuggestionBox.GetProperty(childIndex, "TreeCheckBoxProperty", CheckState.Unchecked);
			int parentIndex = lbSuggestionBox.GetParentIndex(childIndex);

		  bool AllChildrenStatesEqual(int treeTableRow)
		  {
        
        CheckState myState = lbSuggestionBox.GetProperty(treeTableRow, "TreeCheckBoxProperty", CheckState.Unchecked);
		    if (checkState != myState)
		    {
		      checkState = CheckState.Indeterminate;
		      return false;
		    }
		    return true;
		  }
			lbSuggestionBox.ProcessVisibleChildren(parentIndex, AllChildrenStatesEqual);

			if( parentIndex >= 0 ) {
				// A negative index means there is no parent row to update.
				lbSuggestionBox.SetProperty(parentIndex, "TreeCheckBoxProperty", checkState);
			}
		}
		[SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "0#" ), SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#" ), SuppressMessage( "Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "2#" )]
		public void UpdateData( System.Collections.IList list, string filter, bool showLoading, ListViewKind listViewKind) {
			try {
				lbSuggestionBox.BeginUpdate();
				lbSuggestionBox.SelectionActive = false;
				lbSuggestionBox.DataSource = null;

				lbSuggestionBox.DoFiltering(filter);
				lbSuggestionBox.DataSource = list;

				if (lbSuggestionBox.IsDataSourceValid)
				{
					lbSuggestionBox.SelectedPath = new TreePath(list[0]);
					// Must be set before ChangeActiveView and the View assignment, because both
					// read ActiveView.
					currentViewKind = listViewKind;
					ChangeActiveView(filter);
					lbSuggestionBox.View = ActiveView;

				}
			}
			finally {
				lbSuggestionBox.EndUpdate();
			}
			// Runs after EndUpdate, so the row height and notification state reflect the new data.
			UpdateMinimumSize();
			UpdateNotifications(showLoading);
		}

		private void UpdateMinimumSize() {
		  // The minimum height is five full rows plus the frame. Rows of 18 with Size.Height 272
		  // and ClientSize.Height 268 give 90 + 4 = 94. The width is kept, with negative values
		  // clamped to 0.
		  int titleBarHeight = Size.Height - ClientSize.Height;
			int delta = lbSuggestionBox.GetFullRowHeight()*5 + titleBarHeight;
			if( delta > 0 ) {
				if( MinimumSize.Height != delta ) {
					MinimumSize = new Size(Math.Max(0, MinimumSize.Width), delta);
				}
			}
		}

		[SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1")]
		public void ClearData() {
			// The null list leaves the data source invalid, so the view kind stays as it was and
			// the notification text appears.
			UpdateData(null, null, false, ListViewKind.FlatView);
		}

    public void DoFiltering(string filter)
    {
      // Checkbox behaviour is updated before filtering, so the filtered rows use the new setting.
      ChangeActiveView(filter);
      lbSuggestionBox.DoFiltering(filter);
    }

		private void ChangeActiveView(string filter)
		{
			var hierView = ActiveView as HierarchicalView;
			if (hierView != null)
			{
				// Checkboxes show when there is no filter or when whitespace commits. For example,
				// filter "ab" with that option off hides them.
				bool visibleChecks = String.IsNullOrEmpty(filter) || _options.CommitByWhitespace;
				hierView.SetCheckboxBehaviour(visibleChecks);
			}
		}

		private void UpdateNotifications(bool loading)
		{
      if(lbSuggestionBox.IsDataSourceValid)
      {
        this.lbNotification.Visible = false;
			}
			else {
			  // Loading takes priority over the version text, which in turn takes priority over
			  // the no-suggestions text.
			  string message = loading 
          ? ZalbeLiaSR.LoadingNotification 
          : ShowUnsupportedMessage ? _versionInfo : ZalbeLiaSR.NoSuggestionsNotification;

				this.lbNotification.Text = message;
				this.lbNotification.Visible = true;
			}
		}

		private void OnItemChecked(object sender, ItemPropertyArgs e)
		{
			// Only checkbox property changes are forwarded, with the value cast to CheckState.
			if (e.PropertyName == "TreeCheckBoxProperty" && ItemCheckedChanged != null) {
				ItemCheckedChanged(this, new ItemCheckedEventArgs((ICompletionItem)e.Item, e.InternalIndex, (CheckState)e.Value));
			}
		}

		private void OnDoubleClickOnItem( object sender, TreeTableDoubleClickArgs e ) {
			if( CompletionAccepted != null ) {
				// Double-click reports the clicked row's item, while Enter reports the current
				// SelectedItem, which can be null.
				CompletionAccepted(this, new ZalbeLiaEventArgs<ICompletionItem>((ICompletionItem)e.Row.Item, "ItemInserting"));
			}
		}

		private void OnEnterPressed( object sender, EventArgs e ) {
			if( CompletionAccepted != null ) {
				CompletionAccepted(this, new ZalbeLiaEventArgs<ICompletionItem>(SelectedItem, "Enter"));
			}
		}

		private void OnSelectedIndexChanged( object sender, EventArgs e ) {
			if( SelectedIndexChanged != null ) {
				SelectedIndexChanged(this, EventArgs.Empty);
			}
		}

		private void OnSelectionChanged( object sender, EventArgs e ) {
			if( ActivationChanged != null ) {
				ActivationChanged(this, EventArgs.Empty);
			}
		}

		private void OnScroll(object sender, XtraScrollEventArgs e)
		{
			// Any orientation other than horizontal is mapped to vertical.
			var args = new ScrollEventArgs(e.Type, e.OldValue, e.NewValue,
										   e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.HorizontalScroll ? System.Windows.Forms.ScrollOrientation.HorizontalScroll : System.Windows.Forms.ScrollOrientation.VerticalScroll);
			OnScroll(args);
		}

		private void slComparisonLink_Click(object sender, EventArgs e) {
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.AppBuyLink));
		}

		void ssToolStrip_ItemClicked(object sender, System.Windows.Forms.LinkLabelLinkClickedEventArgs e)
		{
			MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString(ProductInfoString.AppBuyLinkNotes));
			// Marks the clicked link as visited so it is drawn in the visited color.
			e.Link.Visited = true;
		}

	}
}

/*
 * Implements a borderless, resizable popup that hosts a completion list, a hint label for when the
 * list is empty, and an optional upgrade link, plus a list subclass that shows a rank after
 * table-source members. All windows share one size through a static field. It is loaded from the
 * registry on the first handle creation, under a key per feature, and saved back when a resize
 * ends or the handle is destroyed. Some list events are passed straight through to subscribers.
 * Others are raised again through private delegates, mostly with the window as sender. SetItems
 * and RefreshItems fill the list, then recompute the minimum height and toggle the hint.
 */
using System;
using System.Drawing;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Utils.DPI;
using Devart.Common;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Common;

namespace ItYa
{
  class MemberListWindow : PopupWindowBase
  {
    public MemberListWindow(WindowShowMode showMode, ZalbeLiaFeature feature)
    {
      this.InitializeComponent();
      this.InitializeLocalizableStrings();
      // The feature's string form becomes the last registry key segment, so each feature keeps its
      // own saved window layout.
      _reg_saver_32 = feature.ToString();
      if (ServiceManager.VisualStyle != null)
      {
        _advanced_kw_info.LinkColor = ServiceManager.VisualStyle.GetColor(SkinColors.HighlightText);
      }
      this.ShowMode = showMode;
      _hintLabel.LinkClicked += new LinkLabelLinkClickedEventHandler(this.HandleClickOnHintLabelLink);
      // The upgrade link appears only when the add-in feature is available and advanced keyword
      // completion is not.
      if (ServiceManager.Features.IsAvailable("ZalbeLiaAddin") && !ServiceManager.Features.IsAvailable("AdvancedKeywordCompletion"))
      {
        _advanced_kw_info.Visible = true;
      }
    }

    string RegFormRoot
    {
      get { return ServiceManager.Shell.GetRegistryRoot() + "ZalbeLiaUI\\" + _reg_saver_32; }
    }

    public override Font Font
    {
      get { return base.Font; }
      set
      {
        // Assigning both keeps the list's font in step with the window's.
        base.Font = _list.Font = value;
      }
    }

    public bool FeaturesLocked
    {
      get { return _featuresLocked; }
      set { _featuresLocked = value; }
    }

    public override int HorizontalOffset
    {
      get
      {
        // Moves the base offset left by the list's text indent plus half the border width. For
        // example, indent 20, Size.Width 184 and ClientSize.Width 180 give an offset of 22. A zero
        // or negative indent leaves the base offset unchanged.
        int rclientWidth = _list.GetTextIndent();
        int offset = 0;
        if (rclientWidth > 0)
        {
          offset = rclientWidth + (Size.Width - ClientSize.Width) / 2;
        }

        return base.HorizontalOffset - offset;
      }
    }

    public int FocusedIndex
    {
      get { return _list.FocusedIndex; }
    }

    public ICompletionItem SelectedItem
    {
      get { return _list.FocusedItem as ICompletionItem; }
    }

    public bool IsInsertAvailable
    {
      get { return SelectedItem != null && _list.CanInsert(); }
    }

    public int ItemsCount
    {
      get { return _list.GetItemCount(); }
    }

    public int TopIndex
    {
      get { return _list.TopIndex; }
    }

    public event EventHandler<ItemLoadingEventArgs> ItemLoading
    {
      add { _list.ItemLoading += value; }
      remove { _list.ItemLoading -= value; }
    }

    public event EventHandler<LoadUpResult> LoadUpFinished
    {
      add { _list.LoadUpFinished += value; }
      remove { _list.LoadUpFinished -= value; }
    }

    public event EventHandler<Devart.Shell.EventArgs<IEnumerable<IMemberListItem>>> ColumnsLoaded
    {
      add { _list.ColumnsLoaded += value; }
      remove { _list.ColumnsLoaded -= value; }
    }

    protected override void OnVisibleChanged(EventArgs e)
    {
      // Showing restores the shared static size and hiding records it, so a reopened window keeps
      // the size the last one had.
      if (this.Visible)
        this.Size = s_windowSize;
      else
        s_windowSize = this.Size;

      base.OnVisibleChanged(e);
    }

    protected override void DestroyHandle()
    {
      // Saves before the base call so the layout is written while the handle still exists.
      this.SaveWindowInfo();
      base.DestroyHandle();
    }

    protected override void OnResize(EventArgs e)
    {
      base.OnResize(e);
      // The border is drawn at the client edges, so the whole surface is repainted on every size
      // change.
      this.Invalidate();
    }

    protected override void OnResizeEnd(EventArgs e)
    {
      base.OnResizeEnd(e);
      this.SaveWindowInfo();
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      using (SolidBrush brush = new SolidBrush(this.BackColor))
        e.Graphics.FillRectangle(brush, this.ClientRectangle);

      if (_border_fore_color != null)
      {
        // The -1 keeps the outline inside the client area, because DrawRectangle covers width + 1
        // pixels.
        e.Graphics.DrawRectangle(_border_fore_color, new Rectangle(0, 0, this.ClientSize.Width - 1, this.ClientSize.Height - 1));
      }
    }

    protected override void CreateHandle()
    {
      // Only the first handle creation reads the registry, scaled by the horizontal DPI factor.
      // Later windows reuse the cached static size.
      if (s_windowSize == Size.Empty)
      {
        ScaleHelper scaleHelper = ScaleHelper.CreateScaleHelperByDPI(this);
        RegUtils.LoadRegistryWindowInfo(RegFormRoot, this, LayoutInfo.Size, WindowState, scaleHelper.ScaleFactorHorz, null);
        s_windowSize = Size;
      }
      else { Size = s_windowSize; }

      base.CreateHandle();
    }

    protected override bool WndProcInternal(ref Message m)
    {
      // WM_NCHITTEST: the right and bottom padding strips become resize handles, and the corners
      // are widened to twice the padding.
      int WM_NCHITTEST = 132;
      if (m.Msg == WM_NCHITTEST)
      {
        int rw = Padding.Right;
        int rh = Padding.Bottom;

        // The low and high words of LParam hold screen coordinates, which are converted to client
        // coordinates before testing.
        Point mcoord = new Point(UnsafeNativeMethods.LoWord((int)m.LParam), UnsafeNativeMethods.HiWord((int)m.LParam));
        mcoord = this.PointToClient(mcoord);
        if (mcoord.X >= this.ClientSize.Width - rw)
        {
          if (mcoord.Y >= this.ClientSize.Height - 2 * rh)
          {
            m.Result = (IntPtr)17; // HTBOTTOMRIGHT
          }
          else
          {
            m.Result = (IntPtr)11; // HTRIGHT
          }
        }

        // Runs after the right-edge test, so a point in the bottom strip takes its result from
        // here. With Padding 2 and client 180x268, Y 267 gives HTBOTTOMRIGHT for X 176 and up,
        // else HTBOTTOM.
        if (mcoord.Y >= this.ClientSize.Height - rh)
        {
          if (mcoord.X >= this.ClientSize.Width - 2 * rw)
          {
            m.Result = (IntPtr)17; // HTBOTTOMRIGHT
          }
          else
          {
            m.Result = (IntPtr)15; // HTBOTTOM
          }
        }

        return true;
      }

      return base.WndProcInternal(ref m);
    }

    protected override void SetupVisualStyle(IVisualStyleService vs)
    {
      base.SetupVisualStyle(vs);
      // The null-conditional handles a missing options value. The "Code" entry supplies both the
      // back and fore colors.
      ColoredElement code = ((SortedList<string, ColoredElement>)ServiceManager.Options.GetValue("Text", "FontColorsOptions"))?["Code"];
      Color backColor = code != null ? code.BackColor : this.BackColor;
      // A transparent code background falls back to the skin's primary color, or to the current
      // back color without a style service.
      if (backColor == Color.Transparent)
        backColor = vs != null ? vs.GetColor(SkinColors.Primary) : this.BackColor;

      this.BackColor = _hintLabel.BackColor = _list.BackColor = backColor.ChangeBrightness(0.05f);

      _hintLabel.ForeColor = code != null ? code.ForeColor : this.ForeColor;

      Color c = backColor.ChangeBrightness(0.2f);
      // The pen is created once and only recoloured on later style changes. Dispose releases it.
      if (_border_fore_color == null)
        _border_fore_color = new Pen(c);
      _border_fore_color.Color = c;

      _list.ApplyColors();
    }

    public void TryApplyVisualStyle()
    {
      SetupVisualStyle(ServiceManager.TryGetService<IVisualStyleService>());
    }

    public void ProcessMouseWheel(IntPtr wParam, IntPtr lParam)
    {
      // WM_MOUSEWHEEL is forwarded unchanged, so the list scrolls as though it received the wheel
      // itself.
      UnsafeNativeMethods.SendMessage(_list.Handle, 0x020A, wParam, lParam); // WM_MOUSEWHEEL
    }

    public bool QuickSelect(int letterNumber)
    {
      // The list is focused first, then letterNumber goes as the WM_KEYDOWN wParam. A positive
      // SendMessage result counts as handled.
      _list.Focus();
      return UnsafeNativeMethods.SendMessage(_list.Handle, 0x0100, letterNumber, 0) > 0; // WM_KEYDOWN
    }

    public bool IsShown
    {
      get { return _list.IsShown(); }
    }

    public void SetItems(MemberListViewModel viewModel, CompletionMode mode)
    {
      _list.SetItems(viewModel, mode);
      UpdateMinimumSize();
      TryToShowNotification();
    }

    private void UpdateMinimumSize()
    {
      // Minimum height is five items plus the border height. For example, item height 16 and dy 4
      // give 84. The width is kept, clamped at zero, and the size is assigned only when the height
      // changes.
      int dy = Size.Height - ClientSize.Height;
      int sugged = _list.GetItemHeight() * 5 + dy;
      if (sugged > 0)
      {
        if (this.MinimumSize.Height != sugged)
          this.MinimumSize = new Size(Math.Max(0, this.MinimumSize.Width), sugged);
      }
    }

    public void RefreshItems()
    {
      _list.RefreshItems();
      UpdateMinimumSize();
      TryToShowNotification();
    }

    public void ApplyObjectTypes(string objectTypes)
    {
      _list.ApplyObjectTypes(objectTypes);
    }

    private void TryToShowNotification()
    {
      // Both the hint and the list are docked Fill, so the visible hint covers the empty list. The
      // locked-features message takes priority when FeaturesLocked is set.
      if (_list.IsEmpty())
      {
        string messageStr = FeaturesLocked ? s_lockedFeaturesMessage : ZalbeLiaSR.NoSuggestionsNotification;
        _hintLabel.Text = messageStr;
        _hintLabel.Visible = true;
      }
      else { _hintLabel.Visible = false; }
    }

    private void SaveWindowInfo()
    {
      ScaleHelper scaleHelper = ScaleHelper.CreateScaleHelperByDPI(this);
      RegUtils.SaveRegistryWindowInfo(RegFormRoot, this, LayoutInfo.Size, scaleHelper.ScaleFactorHorz, null);
    }

    #region handlers

    private void HandleYesList(object sender, IEnumerable<DeclarationTree> declarationTrees)
    {
      // Raised again with the window as sender instead of the list.
      _yes_list_handler_32?.Invoke(this, declarationTrees);
    }

    private void lb_ItemInserting(object sender, ItemInsertingEventArgs e)
    {
      // Skips notification when the list says not to. The payload is the completion's item, tagged
      // "ItemInserting".
      if (e.ShouldNotify())
      {
        _itemInserting_32?.Invoke(this, new ZalbeLiaEventArgs<ICompletionItem>(e.GetCompletion().Item, "ItemInserting"));
      }
    }

    private void sl_Enter(object sender, EventArgs e)
    {
      // An accepted suggestion raises the same ItemInserting event, tagged "Enter", with the
      // focused item, which may be null.
      _itemInserting_32?.Invoke(this, new ZalbeLiaEventArgs<ICompletionItem>(this.SelectedItem, "Enter"));
    }

    private void sugg_SelectionChanged(object sender, EventArgs e)
    {
      // Unlike the other handlers, this keeps the list as sender.
      _selectionChangedEvent_32?.Invoke(sender, e);
    }

    private void HandleScroll(object sender, DevExpress.XtraEditors.XtraScrollEventArgs e)
    {
      // Maps the DevExpress scroll arguments to WinForms ones so OnScroll raises the window's
      // standard Scroll event.
      var orientation = (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
        ? ScrollOrientation.VerticalScroll
        : ScrollOrientation.HorizontalScroll;

      ScrollEventArgs args = new ScrollEventArgs(e.Type, e.OldValue, e.NewValue, orientation);

      this.OnScroll(args);
    }

    #endregion

    private void HandleCLickOnComparisonLinkLabel(object sender, EventArgs e)
    {
      MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString("EditionComparisonLink"), "Features");
    }

    private void HandleClickOnHintLabelLink(object sender, LinkLabelLinkClickedEventArgs e)
    {
      MiscUtils.OpenLinkNewWindow(ServiceManager.Shell.ProductInfo.GetString("TopProductLink"), "Features");
      // Marks the link as visited after it is opened.
      e.Link.Visited = true;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing)
      {
        // Releases the designer container and the border pen. The pen is null if the visual style
        // was never set up.
        if (components != null) components.Dispose();

        if (_border_fore_color != null) _border_fore_color.Dispose();
      }
      base.Dispose(disposing);
    }

    #region designer

    /// <summary>
    /// Controls added later dock first, so the link takes the bottom strip, the list fills the
    /// rest, and the hint label sits on top of the list.
    /// </summary>
    void InitializeComponent()
    {
      this._hintLabel = new Devart.Shell.Controls.LinkLabel();
      this._list = new ListBox2();
      _advanced_kw_info = new System.Windows.Forms.LinkLabel();
      this.SuspendLayout();
      //
      // _hintLabel
      //
      this._hintLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this._hintLabel.BackColor = System.Drawing.SystemColors.Window;
      this._hintLabel.Dock = System.Windows.Forms.DockStyle.Fill;
      this._hintLabel.Location = new System.Drawing.Point(0, 0);
      this._hintLabel.Name = "lbNotification";
      this._hintLabel.Size = new System.Drawing.Size(185, 268);
      this._hintLabel.TabIndex = 2;
      this._hintLabel.TabStop = true;
      this._hintLabel.Text = "No Suggestions";
      this._hintLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
      // 
      // _list
      // 
      this._list.AutoScroll = true;
      this._list.BackColor = System.Drawing.SystemColors.Window;
      this._list.Dock = System.Windows.Forms.DockStyle.Fill;
      this._list.Location = new System.Drawing.Point(0, 0);
      this._list.Name = "lbSuggestionBox";
      this._list.Size = new System.Drawing.Size(185, 268);
      this._list.TabIndex = 0;
      this._list.SuggestionAccepting += new System.EventHandler<ItemInsertingEventArgs>(this.lb_ItemInserting);
      this._list.SuggestionAccepted += new System.EventHandler(this.sl_Enter);
      this._list.YesListEvent += new EventHandler<IEnumerable<DeclarationTree>>(this.HandleYesList);
      this._list.SelectionChanged += new EventHandler(this.sugg_SelectionChanged);
      this._list.Scroll += new DevExpress.XtraEditors.XtraScrollEventHandler(this.HandleScroll);
      // 
      // _advanced_kw_info
      // 
      _advanced_kw_info.Text = "Upgrade to Standard edition...";
      _advanced_kw_info.Dock = System.Windows.Forms.DockStyle.Bottom;
      _advanced_kw_info.Click += new System.EventHandler(HandleCLickOnComparisonLinkLabel);
      _advanced_kw_info.Name = "lbComparisonLink";
      _advanced_kw_info.AutoSize = true;
      _advanced_kw_info.Size = new System.Drawing.Size(155, 17);
      _advanced_kw_info.LinkColor = System.Drawing.Color.FromArgb(255, 66, 110, 255);
      _advanced_kw_info.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
      _advanced_kw_info.Visible = false;
      // 
      // MemberListWindow
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "MemberListWindow";
      this.Padding = new System.Windows.Forms.Padding(2);
      this.ClientSize = new System.Drawing.Size(180, 268);
      this.Controls.Add(this._hintLabel);
      this.Controls.Add(this._list);
      this.Controls.Add(this._advanced_kw_info);
      this.MinimumSize = new System.Drawing.Size(180, 250);
      this.Name = "MemberListWindow";
      this.ResumeLayout(false);
      this.PerformLayout();
    }

    #endregion

    void InitializeLocalizableStrings()
    {
      // Localized text replaces the designer defaults. TryToShowNotification overwrites the hint
      // text again whenever the list is empty.
      _hintLabel.Text = ZalbeLiaRes.MemberListWindow_lbNotification_Text;
      _advanced_kw_info.Text = ZalbeLiaRes.MemberListWindow_lbComparisonLink_Text;
    }

    /// <summary>
    /// Static, so one size is shared by every window. Size.Empty means nothing has been loaded yet.
    /// </summary>
    static Size s_windowSize;
    Pen _border_fore_color;
    readonly string _reg_saver_32;
    EventHandler<ZalbeLiaEventArgs<ICompletionItem>> _itemInserting_32;
    EventHandler _selectionChangedEvent_32;
    EventHandler<IEnumerable<DeclarationTree>> _yes_list_handler_32;
    bool _featuresLocked;
    private System.ComponentModel.IContainer components;
    private ListBox2 _list;
    private Devart.Shell.Controls.LinkLabel _hintLabel;
    private System.Windows.Forms.LinkLabel _advanced_kw_info;
    /// <summary>
    /// Read once at type initialization and reused for every window.
    /// </summary>
    static readonly string s_lockedFeaturesMessage = ServiceManager.Shell.ProductInfo.GetString("LockedFeaturesRestrictionMessage");

    /// <summary>
    /// Stored in a private delegate and raised from the list handlers, with the window as sender.
    /// </summary>
    public event EventHandler<ZalbeLiaEventArgs<ICompletionItem>> ItemInserting
    {
      add { _itemInserting_32 += value; }
      remove { _itemInserting_32 -= value; }
    }
    public event EventHandler SelectionChanged
    {
      add { _selectionChangedEvent_32 += value; }
      remove { _selectionChangedEvent_32 -= value; }
    }

    public event EventHandler<IEnumerable<DeclarationTree>> YesListEvent
    {
      add { _yes_list_handler_32 += value; }
      remove { _yes_list_handler_32 -= value; }
    }
  }

  /// <summary>
  /// A suggestion list that adds a rank, in the type color, after the names of table-source
  /// members.
  /// </summary>
  class RankedSuggestionList : SuggestionList
  {
    public RankedSuggestionList(IIocContainer container, Font font, Func<ScaleHelper> getScaleHelper)
        : base(container, font, getScaleHelper)
    { }

    /// <summary>
    /// When a declaration tree has any TableSourceMembers flag and a non-empty rank, returns three
    /// segments: the name (deprecated color if deprecated), a space, and the rank. Every other item
    /// uses the base coloring.
    /// </summary>
    protected override TextColor[] GetItemTextColor(ICompletionItem item)
    {
      var treeItem = item as DeclarationTree;

      if (treeItem != null && (treeItem.GetDeclarationType() & DeclarationType.TableSourceMembers) != DeclarationType.None)
      {
        string rank = GetRankAsString(item);
        if (!string.IsNullOrEmpty(rank))
          return new[]
                 {
                 new TextColor(treeItem.Text, treeItem.IsDeprecated() ? m_itemTextDeprecated : m_itemTextColor),
                                    new TextColor(" ", m_itemTextColor),
                        new TextColor(rank, m_itemTypeColor)
                     };
      }

      return base.GetItemTextColor(item);
    }
  }
}

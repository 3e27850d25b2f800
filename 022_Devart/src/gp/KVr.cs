/*
 * Displays a scrollable tree-table list and handles its input. Rows come from a JE3 model and sit
 * in fixed-height slots, and only the rows inside the scrolled viewport are measured and painted.
 * Keys arrive through WndProc and ProcessCmdKey and mouse input through HitTest; both reach
 * per-cell Gab controls from the current HWR view, whose TreeCellAction flags are turned into
 * commit, collapse, expand, check or move-next. Model events for inserted, removed and changed
 * rows keep selectedIndex aligned and call RefreshLayout or RefreshFrom, which rebuild scroll
 * size, visible range and column widths before repainting. Check states spread between parent,
 * child and linked rows, and the tracked checked set goes to subscribers.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;

using Devart.Shell;

using DevExpress.XtraEditors;

using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Controls.TreeTableControl;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Options;
using Devart.SytaTor.ZalbeLia.Core.Features.MemberList;
using Devart.SytaTor.DeclarationRepository;

using LoadUpResult = Devart.SytaTor.DeclarationRepository.LoadUpResult;
using ListViewKind = Devart.SytaTor.ZalbeLia.ListViewKind;
using TreePath = Devart.SytaTor.ZalbeLia.TreePath;
using ZalbeLiaOptionGroup = Devart.SytaTor.ZalbeLia.Core.Features.Common.Options.ZalbeLiaOptionGroup;

namespace gp
{
    /// <summary>
    /// Scroll values are pixels and every row is rowHeight pixels tall, so a row index and its
    /// pixel position convert by multiplying or dividing by rowHeight; all layout code below relies
    /// on that.
    /// </summary>
    internal class KVr : XtraScrollableControl
    {
        /// <summary>
        /// Passed to the model and to every view built in CreateViews.
        /// </summary>
        private readonly IIocContainer container;

        /// <summary>
        /// Table of the current view, taken in AttachView; GetTable falls back to it for rows with
        /// no parent table, and MeasureTable never passes true to its Tay, so it is measured again
        /// on every layout pass.
        /// </summary>
        private Oau mainTable;

        /// <summary>
        /// Row source. Throughout this class QTW() serves as the row count and PEz(index) returns
        /// the row at an index, which callers treat as possibly null.
        /// </summary>
        private readonly JE3 model;

        /// <summary>
        /// Holds one view per ListViewKind; it stays null until the first non-null view model
        /// reaches GetView, so Font and style updates use ?. on it.
        /// </summary>
        private SortedList<ListViewKind, MdP> views;

        /// <summary>
        /// Client rectangle captured by UpdateScrollSize; used as the viewport size when deciding
        /// full visibility and scroll targets.
        /// </summary>
        private Rectangle visibleBounds;

        /// <summary>
        /// Index of the row at the top of the viewport, computed in UpdateVisibleRange.
        /// </summary>
        private int firstVisibleRow;

        /// <summary>
        /// Pixels of the first visible row that lie above the top edge; HitTest adds it to a mouse
        /// Y before dividing by the row height.
        /// </summary>
        private int firstRowOffset;

        /// <summary>
        /// Number of rows between firstVisibleRow and visibleRowsEnd; PageUp and PageDown move the
        /// selection by this amount.
        /// </summary>
        private int visibleRowCount;

        /// <summary>
        /// Exclusive end of the visible range. It can exceed the row count, so loops check both
        /// limits.
        /// </summary>
        private int visibleRowsEnd;

        /// <summary>
        /// Index into the model rows, not an item reference, which is why inserts, removals and
        /// collapses must shift it.
        /// </summary>
        private int selectedIndex;

        /// <summary>
        /// Cell under the mouse, set in OnMouseMove; DrawRow uses it to draw that one cell as
        /// hovered.
        /// </summary>
        private vvW hoveredCell;

        /// <summary>
        /// Column boundary under the mouse; DrawRows draws a vertical line for it and OnMouseMove
        /// shows the split cursor.
        /// </summary>
        private Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.ResizeTableInfo hoveredResize;

        /// <summary>
        /// Boundary grabbed by a left press; while non-null, mouse moves resize that column.
        /// Cleared on mouse up and mouse leave.
        /// </summary>
        private Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.ResizeTableInfo activeResize;

        /// <summary>
        /// Last Up or Down key and its tick count, used by IsRepeatedKey to spot a held key.
        /// </summary>
        private (Keys Key, int Time) lastKeyPress;

        /// <summary>
        /// Set while AutoScrollMinSize is being changed, so any RefreshLayout call made during that
        /// change returns at once instead of nesting.
        /// </summary>
        private bool updatingScroll;

        /// <summary>
        /// True only during OnResize; it makes MeasureTable measure tables again even when vaB
        /// reports them as already done.
        /// </summary>
        private bool resizing;

        /// <summary>
        /// Height of every row in pixels: the view's row height plus 2, assigned in AttachView.
        /// </summary>
        private int rowHeight;

        /// <summary>
        /// The option group is looked up on first use of CommitByWhitespace, not in the
        /// constructor.
        /// </summary>
        private readonly Lazy<ZalbeLiaOptionGroup> options;

        /// <summary>
        /// Whether the selection is active. It changes the selection fill, lets cell controls see
        /// keys first, and controls whether the first arrow key moves the selection.
        /// </summary>
        private bool active;

        private HWR view;

        /// <summary>
        /// Each event is kept as a plain delegate field, with add and remove methods further down
        /// instead of event accessors.
        /// </summary>
        private EventHandler<Ivo> itemActivatedHandlers;

        private EventHandler commitHandlers;

        private EventHandler<vW2> itemChangedHandlers;

        private EventHandler<IEnumerable<Fsb>> checkedItemsChangedHandlers;

        private EventHandler<LoadUpResult> loadUpHandlers;

        private EventHandler<EventArgs<IEnumerable<IMemberListItem>>> itemsLoadedHandlers;

        /// <summary>
        /// Pixels of indent per table nesting level; the default of 20 applies only until
        /// AttachView reads the view's value.
        /// </summary>
        private int tablesIndent = 20;

        private bool firstShow = true;

        /// <summary>
        /// Fsb items checked with tracking on; cleared in cVZ and handed to checked-items
        /// subscribers as this same set object.
        /// </summary>
        private readonly HashSet<Fsb> checkedItems = new HashSet<Fsb>();

        /// <summary>
        /// Selection outline colour; yVC replaces it and fillColor with the skin's highlighted
        /// colour.
        /// </summary>
        private Color borderColor = Color.FromArgb(49, 128, 179);

        /// <summary>
        /// Selection fill, drawn only while the selection is active.
        /// </summary>
        private Color fillColor = Color.Blue;

        /// <summary>
        /// Stored and returned through FJg and TJf.
        /// </summary>
        private Color lineColor = Color.LightGray;

        /// <summary>
        /// The model handlers are attached first, so model changes keep selection and layout in
        /// step from the start.
        /// </summary>
        public KVr(IIocContainer container)
        {
            this.container = container;
            this.model = new JE3(container);
            this.model.aTJ(new EventHandler<BEJ>(this.OnModelRowsInserted));
            this.model.QTH(new EventHandler<vW2>(this.OnModelItemChanged));
            this.model.HTL(new EventHandler<wEA>(this.OnModelRowRemoved));
            this.model.JTu(new EventHandler<EventArgs<IEnumerable<IMemberListItem>>>(this.OnModelItemsLoaded));
            // With AllPaintingInWmPaint and UserPaint, the background is painted only inside
            // OnPaint, and double buffering stops flicker while rows are redrawn.
            base.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            base.SetStyle(ControlStyles.DoubleBuffer, true);
            base.SetStyle(ControlStyles.OptimizedDoubleBuffer, true);
            base.SetStyle(ControlStyles.UserPaint, true);
            base.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            base.SetStyle(ControlStyles.ResizeRedraw, true);
            // The scroll range comes from AutoScrollMinSize, which UpdateScrollSize sets to the
            // total row height.
            this.AutoScroll = true;
            this.options = new Lazy<ZalbeLiaOptionGroup>(() => (ZalbeLiaOptionGroup)ServiceManager.Options.GetOptionGroup("ZalbeLiaOptions"));
        }

        public Color TJf()
        {
            return this.lineColor;
        }

        public void FJg(Color color)
        {
            this.lineColor = color;
        }

        /// <summary>
        /// Returns the model's WTE value unchanged.
        /// </summary>
        public int lJX()
        {
            return this.model.WTE();
        }

        /// <summary>
        /// Setting the font passes it to every view so that drawing and measuring use it; before
        /// any view exists only the base font changes.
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
                this.views?.ForEach(delegate (KeyValuePair<ListViewKind, MdP> i)
                {
                    i.Value.ydz(value);
                });
            }
        }

        /// <summary>
        /// True when the model has no rows.
        /// </summary>
        public bool bJC()
        {
            return this.model.QTW() == 0;
        }

        /// <summary>
        /// Checks the selected row with partial visibility allowed, so a row cut off at either edge
        /// still counts.
        /// </summary>
        public bool EJc()
        {
            return this.IsRowVisible(this.selectedIndex, true);
        }

        public int bJF()
        {
            return this.rowHeight;
        }

        /// <summary>
        /// The row height also becomes the scroll small change, so one scroll-arrow step moves
        /// exactly one row.
        /// </summary>
        private void SetRowHeight(int height)
        {
            this.rowHeight = (this.ScrollBarSmallChange = height);
        }

        /// <summary>
        /// Item of the selected row, or null when no row sits at selectedIndex.
        /// </summary>
        [Browsable(false)]
        public object zJp
        {
            get
            {
                return this.model.PEz(this.selectedIndex)?.Item;
            }
        }

        /// <summary>
        /// Items from the root down to the selected row, built by GetTreePath.
        /// </summary>
        [Browsable(false)]
        public TreePath wJN
        {
            get
            {
                return this.GetTreePath(this.selectedIndex);
            }
        }

        /// <summary>
        /// Top of the selected row in client coordinates; negative when the row is scrolled above
        /// the viewport.
        /// </summary>
        [Browsable(false)]
        public int WJb
        {
            get
            {
                return this.GetRowTop(this.selectedIndex);
            }
        }

        public bool kJU()
        {
            return this.active;
        }

        private void SetActive(bool value)
        {
            this.active = value;
        }

        /// <summary>
        /// Changed only through ApplyView, which also moves the Invalidated subscription between
        /// views.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public HWR View
        {
            get
            {
                return this.view;
            }
            private set
            {
                this.view = value;
            }
        }

        /// <summary>
        /// Row count of the model.
        /// </summary>
        [Browsable(false)]
        public int YJd
        {
            get
            {
                return this.model.QTW();
            }
        }

        /// <summary>
        /// True when the end of the visible range equals the row count; HitTest then computes the
        /// row offset from the client height instead of firstRowOffset.
        /// </summary>
        private bool IsLastRowVisible()
        {
            return this.visibleRowsEnd == this.model.QTW();
        }

        /// <summary>
        /// When set, Space is not allowed to toggle a check in ProcessCellKey.
        /// </summary>
        private bool CommitByWhitespace()
        {
            return this.options.Value.CommitByWhitespace;
        }

        /// <summary>
        /// Adds a handler without a lock: it combines the handler with the value it read and swaps
        /// only if the field still holds that value; if another thread changed it, the loop retries
        /// with the newer value. Every add and remove method below uses the same loop.
        /// </summary>
        public void HJn(EventHandler<Ivo> handler)
        {
            EventHandler<Ivo> current = this.itemActivatedHandlers;
            EventHandler<Ivo> previous;
            do
            {
                previous = current;
                EventHandler<Ivo> combined = (EventHandler<Ivo>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<Ivo>>(ref this.itemActivatedHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Removes the handler with the same compare-and-retry loop; removing a handler that was
        /// never added leaves the list unchanged.
        /// </summary>
        public void CJV(EventHandler<Ivo> handler)
        {
            EventHandler<Ivo> current = this.itemActivatedHandlers;
            EventHandler<Ivo> previous;
            do
            {
                previous = current;
                EventHandler<Ivo> combined = (EventHandler<Ivo>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<Ivo>>(ref this.itemActivatedHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Commit subscribers are raised by Return, by a Commit cell action and by nothing else.
        /// </summary>
        public void cJv(EventHandler handler)
        {
            EventHandler current = this.commitHandlers;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.commitHandlers, combined, previous);
            } while (current != previous);
        }

        public void PJw(EventHandler handler)
        {
            EventHandler current = this.commitHandlers;
            EventHandler previous;
            do
            {
                previous = current;
                EventHandler combined = (EventHandler)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler>(ref this.commitHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Item-changed subscribers are raised from HandleItemChanged before the layout refresh and
        /// selection move.
        /// </summary>
        public void HJK(EventHandler<vW2> handler)
        {
            EventHandler<vW2> current = this.itemChangedHandlers;
            EventHandler<vW2> previous;
            do
            {
                previous = current;
                EventHandler<vW2> combined = (EventHandler<vW2>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<vW2>>(ref this.itemChangedHandlers, combined, previous);
            } while (current != previous);
        }

        public void TJ6(EventHandler<vW2> handler)
        {
            EventHandler<vW2> current = this.itemChangedHandlers;
            EventHandler<vW2> previous;
            do
            {
                previous = current;
                EventHandler<vW2> combined = (EventHandler<vW2>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<vW2>>(ref this.itemChangedHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Checked-items subscribers are raised after each toggle and receive the live checkedItems
        /// set.
        /// </summary>
        public void QJq(EventHandler<IEnumerable<Fsb>> handler)
        {
            EventHandler<IEnumerable<Fsb>> current = this.checkedItemsChangedHandlers;
            EventHandler<IEnumerable<Fsb>> previous;
            do
            {
                previous = current;
                EventHandler<IEnumerable<Fsb>> combined = (EventHandler<IEnumerable<Fsb>>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<IEnumerable<Fsb>>>(ref this.checkedItemsChangedHandlers, combined, previous);
            } while (current != previous);
        }

        public void mJx(EventHandler<IEnumerable<Fsb>> handler)
        {
            EventHandler<IEnumerable<Fsb>> current = this.checkedItemsChangedHandlers;
            EventHandler<IEnumerable<Fsb>> previous;
            do
            {
                previous = current;
                EventHandler<IEnumerable<Fsb>> combined = (EventHandler<IEnumerable<Fsb>>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<IEnumerable<Fsb>>>(ref this.checkedItemsChangedHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Raised by every SelectRow call, even when the index stays the same.
        /// </summary>
        public event EventHandler SelectionChanged;

        /// <summary>
        /// Load-up subscribers receive the LoadUpResult carried by each row-removed event from the
        /// model.
        /// </summary>
        public void EJQ(EventHandler<LoadUpResult> handler)
        {
            EventHandler<LoadUpResult> current = this.loadUpHandlers;
            EventHandler<LoadUpResult> previous;
            do
            {
                previous = current;
                EventHandler<LoadUpResult> combined = (EventHandler<LoadUpResult>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<LoadUpResult>>(ref this.loadUpHandlers, combined, previous);
            } while (current != previous);
        }

        public void tJO(EventHandler<LoadUpResult> handler)
        {
            EventHandler<LoadUpResult> current = this.loadUpHandlers;
            EventHandler<LoadUpResult> previous;
            do
            {
                previous = current;
                EventHandler<LoadUpResult> combined = (EventHandler<LoadUpResult>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<LoadUpResult>>(ref this.loadUpHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Items-loaded subscribers get the model's event with the model, not this control, as
        /// sender.
        /// </summary>
        public void lJm(EventHandler<EventArgs<IEnumerable<IMemberListItem>>> handler)
        {
            EventHandler<EventArgs<IEnumerable<IMemberListItem>>> current = this.itemsLoadedHandlers;
            EventHandler<EventArgs<IEnumerable<IMemberListItem>>> previous;
            do
            {
                previous = current;
                EventHandler<EventArgs<IEnumerable<IMemberListItem>>> combined = (EventHandler<EventArgs<IEnumerable<IMemberListItem>>>)Delegate.Combine(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<EventArgs<IEnumerable<IMemberListItem>>>>(ref this.itemsLoadedHandlers, combined, previous);
            } while (current != previous);
        }

        public void oJP(EventHandler<EventArgs<IEnumerable<IMemberListItem>>> handler)
        {
            EventHandler<EventArgs<IEnumerable<IMemberListItem>>> current = this.itemsLoadedHandlers;
            EventHandler<EventArgs<IEnumerable<IMemberListItem>>> previous;
            do
            {
                previous = current;
                EventHandler<EventArgs<IEnumerable<IMemberListItem>>> combined = (EventHandler<EventArgs<IEnumerable<IMemberListItem>>>)Delegate.Remove(previous, handler);
                current = Interlocked.CompareExchange<EventHandler<EventArgs<IEnumerable<IMemberListItem>>>>(ref this.itemsLoadedHandlers, combined, previous);
            } while (current != previous);
        }

        /// <summary>
        /// Selection border and fill both take the highlighted skin colour, and every built view
        /// gets the same style service.
        /// </summary>
        public void yVC(IVisualStyleService styleService)
        {
            this.borderColor = (this.fillColor = styleService.GetColor(SkinColors.Highlighted));
            this.views?.ForEach(delegate (KeyValuePair<ListViewKind, MdP> i)
            {
                i.Value.Gdh(styleService);
            });
        }

        /// <summary>
        /// Returns the control to an empty state: inactive, model cleared, checked set emptied, and
        /// ApplyView(null) detaches from the current view and sets View and mainTable to null.
        /// </summary>
        public void cVZ()
        {
            this.SetActive(false);
            this.model.XEi();
            this.checkedItems.Clear();
            this.ApplyView(null);
        }

        public void PVc(string text)
        {
            this.model.lE7(text);
        }

        /// <summary>
        /// Left edge of the main table's column named NameColumn, or -1 when there is no main
        /// table; First throws InvalidOperationException if no column has that name.
        /// </summary>
        public int QV4()
        {
            return this.mainTable?.zal().First((anN column) => column.Name == "NameColumn")?.fnL() ?? -1;
        }

        /// <summary>
        /// The view is applied before the model loads because the model receives View; layout is
        /// refreshed only if rows arrived.
        /// </summary>
        public void cVF(MemberListViewModel viewModel, CompletionMode mode)
        {
            this.ApplyView(viewModel);
            this.model.REe(viewModel, mode, this.View);
            if (this.model.QTW() > 0)
            {
                this.RefreshLayout(default(int?));
            }
        }

        /// <summary>
        /// Dispose also runs cVZ, which removes this control's handler from the view's Invalidated
        /// event.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            if (disposing)
            {
                this.cVZ();
            }
        }

        /// <summary>
        /// Each wheel notch of 120 scrolls three rows. Example: row height 20 and Delta 120 give a
        /// move of 60 pixels up; Delta -240 gives 120 pixels down, clamped to the scroll range.
        /// </summary>
        protected override void OnMouseWheelCore(MouseEventArgs e)
        {
            base.Invalidate();
            int position = ((XtraScrollProperties)base.VerticalScroll).Value - 3 * this.bJF() * e.Delta / 120;
            if (position < ((XtraScrollProperties)base.VerticalScroll).Minimum)
            {
                position = ((XtraScrollProperties)base.VerticalScroll).Minimum;
            }
            if (position > ((XtraScrollProperties)base.VerticalScroll).Maximum)
            {
                position = ((XtraScrollProperties)base.VerticalScroll).Maximum;
            }
            ((XtraScrollProperties)base.VerticalScroll).Value = position;
            this.RefreshLayout(default(int?));
        }

        /// <summary>
        /// Layout is rebuilt only once a handle exists and the control is visible; the resizing
        /// flag makes tables measure again, and finally clears it even if layout throws.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (base.IsHandleCreated && base.Visible)
            {
                this.resizing = true;
                try
                {
                    this.RefreshLayout(default(int?));
                }
                finally
                {
                    this.resizing = false;
                }
            }
        }

        /// <summary>
        /// A vertical scroll passes e.NewValue as the position for the visible range; other scrolls
        /// read the current scroll value.
        /// </summary>
        protected override void OnScroll(object sender, XtraScrollEventArgs e)
        {
            base.OnScroll(sender, e);
            if (e.ScrollOrientation == DevExpress.XtraEditors.ScrollOrientation.VerticalScroll)
            {
                this.RefreshLayout(new int?(e.NewValue));
                return;
            }
            this.RefreshLayout(default(int?));
        }

        /// <summary>
        /// Layout is computed on the first show only; later visibility changes rely on the layout
        /// kept from earlier passes.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            if (base.Visible && this.firstShow)
            {
                this.firstShow = false;
                this.RefreshLayout(default(int?));
            }
        }

        /// <summary>
        /// Only acts when Sv5 is true. Mvl(false) is set on the row before the model drops its
        /// descendant rows.
        /// </summary>
        private void CollapseRow(ModelItem row, int index)
        {
            if (!row.Sv5())
            {
                return;
            }
            row.Mvl(false);
            if (row.xwZ()?.Count > 0)
            {
                // The rows removed by vEY are counted as row count before minus after. Example:
                // collapsing row 4 removes rows 5 to 7, so removed is 3; a selection at 9 moves to
                // 6, a selection at 6 moves to 4, and one at 4 or above stays.
                int removed = this.model.QTW();
                this.model.vEY(row, index);
                removed -= this.model.QTW();
                // After collapsing, a selection below the removed rows shifts up by their count. A
                // selection inside them moves to the collapsed row itself.
                if (this.selectedIndex > index + removed)
                {
                    this.SelectRow(this.selectedIndex - removed, false, true, Keys.None);
                }
                else if (this.selectedIndex > index)
                {
                    this.SelectRow(index, false, true, Keys.None);
                }
            }
            base.Invalidate();
        }

        /// <summary>
        /// Builds one MdP for dbName and six eRn views that differ only in their three flags. It
        /// runs only while views is null, so every view keeps the environment of the first view
        /// model given.
        /// </summary>
        private void CreateViews(MemberListViewModel viewModel)
        {
            // A lambda rather than a value, so views read the current ScaleDPI each time they call
            // it.
            Func<DevExpress.Utils.DPI.ScaleHelper> scaleHelper = () => base.ScaleDPI;
            SortedList<ListViewKind, MdP> list = new SortedList<ListViewKind, MdP>
            {
                [ListViewKind.dbName] = new MdP(this.container, this.Font, scaleHelper)
            };
            eRn unformattedBriefHeader = new eRn(this.container, this.Font, false, false, false, scaleHelper);
            unformattedBriefHeader.WRv(viewModel.ContextInfo.Environment);
            list[ListViewKind.unformattedBriefHeader] = unformattedBriefHeader;
            eRn unformattedBriefColumns = new eRn(this.container, this.Font, false, true, false, scaleHelper);
            unformattedBriefColumns.WRv(viewModel.ContextInfo.Environment);
            list[ListViewKind.unformattedBriefColumns] = unformattedBriefColumns;
            eRn briefHeader = new eRn(this.container, this.Font, true, false, true, scaleHelper);
            briefHeader.WRv(viewModel.ContextInfo.Environment);
            list[ListViewKind.briefHeader] = briefHeader;
            eRn briefColumns = new eRn(this.container, this.Font, true, false, false, scaleHelper);
            briefColumns.WRv(viewModel.ContextInfo.Environment);
            list[ListViewKind.briefColumns] = briefColumns;
            eRn detailedColumns = new eRn(this.container, this.Font, true, true, false, scaleHelper);
            detailedColumns.WRv(viewModel.ContextInfo.Environment);
            list[ListViewKind.detailedColumns] = detailedColumns;
            eRn detailedHeader = new eRn(this.container, this.Font, true, true, true, scaleHelper);
            detailedHeader.WRv(viewModel.ContextInfo.Environment);
            list[ListViewKind.detailedHeader] = detailedHeader;
            this.views = list;
            this.views.ForEach(delegate (KeyValuePair<ListViewKind, MdP> i)
            {
                i.Value.Gdh(ServiceManager.TryGetService<IVisualStyleService>());
            });
        }

        /// <summary>
        /// Subscribers are told first, through a layout refresh; then the scroll size is updated
        /// and the row named by the event is selected and scrolled into view.
        /// </summary>
        private void HandleItemChanged(vW2 args)
        {
            this.RaiseItemChanged(args);
            this.UpdateScrollSize();
            this.SelectRow(args.HWU(), true, args.XWS(), Keys.None);
            base.Invalidate();
        }

        /// <summary>
        /// The action returns the index to continue from, so it can skip rows it has already
        /// handled; MeasureVisibleRows uses this to jump past rows MeasureTable covered. The loop
        /// stops at the visible end or the row count, whichever comes first.
        /// </summary>
        private void ForEachVisibleRow(Func<int, int> action)
        {
            int i = this.firstVisibleRow;
            while (i < this.visibleRowsEnd && i < this.model.QTW())
            {
                i = action.Invoke(i);
                i++;
            }
        }

        /// <summary>
        /// Example: row height 20, scroll value 50, index 3 gives 60 - 50 = 10 pixels from the top.
        /// </summary>
        private int GetRowTop(int index)
        {
            return index * this.bJF() - ((XtraScrollProperties)base.VerticalScroll).Value;
        }

        /// <summary>
        /// Keeps the horizontal position. A row above the viewport is aligned to its top edge; a
        /// row below moves the view down by its overflow plus one pixel. Example: height 20,
        /// viewport 0 to 100, index 6 spans 120 to 140, so the result is 0 + 40 + 1 = 41.
        /// </summary>
        private Point GetScrollPositionFor(int index)
        {
            int horizontal = ((XtraScrollProperties)base.HorizontalScroll).Value;
            int vertical = ((XtraScrollProperties)base.VerticalScroll).Value;
            int top = index * this.rowHeight;
            int bottom = top + this.rowHeight;
            Rectangle viewport = new Rectangle(horizontal, vertical, this.visibleBounds.Width, this.visibleBounds.Height);
            if (top < viewport.Top)
            {
                vertical = top;
            }
            else if (bottom > viewport.Bottom)
            {
                vertical = viewport.Top + (bottom - viewport.Bottom) + 1;
            }
            return new Point(horizontal, vertical);
        }

        /// <summary>
        /// A row uses the table given by dwf on the row reached through nvB; top-level rows and
        /// null rows use mainTable.
        /// </summary>
        private Oau GetTable(ModelItem row)
        {
            return row?.nvB()?.dwf() ?? this.mainTable;
        }

        private Oau GetTableAt(int index)
        {
            return this.GetTable(this.model.PEz(index));
        }

        /// <summary>
        /// Follows nvB links up from the row, collecting items, then reverses them so the path runs
        /// root first; an index with no row gives an empty path.
        /// </summary>
        private TreePath GetTreePath(int index)
        {
            List<object> list = new List<object>();
            for (ModelItem i = this.model.PEz(index); i != null; i = i.nvB())
            {
                list.Add(i.Item);
            }
            list.Reverse();
            return new TreePath(list);
        }

        /// <summary>
        /// Views are built on first use. A view model with no ViewKind maps to the default enum
        /// value, and a kind outside the seven built keys makes the SortedList indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private HWR GetView(MemberListViewModel viewModel)
        {
            if (viewModel == null)
            {
                return null;
            }
            if (this.views == null)
            {
                this.CreateViews(viewModel);
            }
            ListViewKind? viewKind = viewModel?.ContextInfo?.ViewKind;
            return this.views[viewKind.GetValueOrDefault()];
        }

        /// <summary>
        /// Rows whose item is R1T cannot hold an active selection; SelectRow clears the active flag
        /// on them.
        /// </summary>
        private bool IsInactiveRow(int index)
        {
            return this.model.PEz(index)?.Item is R1T;
        }

        /// <summary>
        /// Partial visibility needs only the index range. Full visibility also needs the last range
        /// row to end inside visibleBounds and the first range row to start at or below the top.
        /// Example: row height 20, scroll 10, row 0 starts at -10, so it is not fully visible.
        /// </summary>
        private bool IsRowVisible(int index, bool partially)
        {
            bool visible = index >= this.firstVisibleRow && index < this.visibleRowsEnd;
            if (visible && !partially)
            {
                int top = this.GetRowTop(index);
                int bottom = top + this.rowHeight;
                if (index == this.visibleRowsEnd - 1)
                {
                    return bottom <= this.visibleBounds.Bottom;
                }
                if (index == this.firstVisibleRow)
                {
                    return top >= 0;
                }
            }
            return visible;
        }

        /// <summary>
        /// Subscribers receive the cell's row and whether the selection is active.
        /// </summary>
        private void RaiseItemActivated(vvW cell)
        {
            this.itemActivatedHandlers?.Invoke(this, new Ivo(cell.AvV(), this.kJU()));
        }

        private void RaiseCommitRequested()
        {
            this.commitHandlers?.Invoke(this, EventArgs.Empty);
        }

        private void RaiseItemChanged(vW2 args)
        {
            this.itemChangedHandlers?.Invoke(this, args);
            this.RefreshLayout(default(int?));
        }

        private void RaiseSelectionChanged()
        {
            this.SelectionChanged?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Pushes a state to direct children that are not already in it. When checking, children
        /// whose item is an Fsb with CsU() true are skipped, but unchecking reaches them. A changed
        /// child's linked row takes the same state without tracking.
        /// </summary>
        private void SetChildrenCheckState(ModelItem row, CheckState state, bool track)
        {
            if (row.xwZ() != null)
            {
                foreach (ModelItem child in row.xwZ())
                {
                    Fsb item = child.Item as Fsb;
                    if ((item == null || !item.CsU() || state != CheckState.Checked) && child.dvO() != state)
                    {
                        this.SetCheckState(child, state, track);
                        if (child.LinkedItem != null)
                        {
                            this.ApplyCheckState(child.LinkedItem as ModelItem, state, false);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Checked with tracking adds the item to checkedItems; any other state removes it, whether
        /// tracked or not; Checked without tracking leaves the set alone. The row's item must be an
        /// Fsb or the cast throws.
        /// </summary>
        private void SetCheckState(ModelItem row, CheckState state, bool track)
        {
            row.DvA(state);
            if (state == CheckState.Checked)
            {
                if (track)
                {
                    this.checkedItems.Add((Fsb)row.Item);
                    return;
                }
            }
            else
            {
                this.checkedItems.Remove((Fsb)row.Item);
            }
        }

        /// <summary>
        /// Only children whose item is not an Fsb with CsU() true take part. Equal states give the
        /// parent that state, any mix gives Indeterminate, and with no such child the parent is
        /// left as it was. Example: Checked and Unchecked children give Indeterminate.
        /// </summary>
        private void UpdateParentCheckState(ModelItem parent, bool track)
        {
            CheckState? checkState = null;
            foreach (ModelItem child in parent.xwZ())
            {
                Fsb item = child.Item as Fsb;
                if (item == null || !item.CsU())
                {
                    if (checkState == null)
                    {
                        checkState = new CheckState?(child.dvO());
                    }
                    else if (checkState.Value != child.dvO())
                    {
                        checkState = new CheckState?(CheckState.Indeterminate);
                        break;
                    }
                }
            }
            if (checkState != null)
            {
                this.SetCheckState(parent, checkState.Value, track);
            }
        }

        /// <summary>
        /// A Checked row becomes Unchecked; Unchecked or Indeterminate becomes Checked. When
        /// checking an Fsb with IsT() true, the model's REM call, the same call the Expand action
        /// makes, must return true or nothing changes.
        /// </summary>
        private void ToggleCheck(ModelItem row, int index)
        {
            CheckState checkState = (row.dvO() == CheckState.Checked) ? CheckState.Unchecked : CheckState.Checked;
            if (checkState == CheckState.Checked)
            {
                Fsb item = row.Item as Fsb;
                if (item != null && item.IsT() && !this.model.REM(row, index))
                {
                    return;
                }
            }
            this.ApplyCheckState(row, checkState, true);
            if (row.LinkedItem != null)
            {
                this.ApplyCheckState(row.LinkedItem as ModelItem, checkState, false);
            }
            // Repaints, then passes the current tracked set to subscribers.
            base.Invalidate();
            this.checkedItemsChangedHandlers?.Invoke(this, this.checkedItems);
        }

        /// <summary>
        /// A row with a parent updates only that parent; a top-level row pushes its state to its
        /// children. A nested row's own children are not changed here.
        /// </summary>
        private void ApplyCheckState(ModelItem row, CheckState state, bool track)
        {
            this.SetCheckState(row, state, track);
            if (row.nvB() != null)
            {
                this.UpdateParentCheckState(row.nvB(), track);
                return;
            }
            this.SetChildrenCheckState(row, state, track);
        }

        /// <summary>
        /// With the same view already attached, only Tay(false) is called on the main table;
        /// otherwise the old view loses its handler before the new one is attached.
        /// </summary>
        private void ApplyView(MemberListViewModel viewModel)
        {
            HWR newView = this.GetView(viewModel);
            if (this.View != null && newView == this.View)
            {
                this.mainTable.Tay(false);
                return;
            }
            if (this.View != null)
            {
                this.View.Invalidated -= new EventHandler(this.OnViewInvalidated);
            }
            this.View = newView;
            this.AttachView();
        }

        /// <summary>
        /// Attaching again once a handle exists reads the view's row height and indent; AttachView
        /// removes its handler before adding it, so repeated calls leave one subscription.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.AttachView();
        }

        /// <summary>
        /// The background is filled here, as AllPaintingInWmPaint means no separate background
        /// pass, and rows are drawn on top.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics graphics = e.Graphics;
            using (Brush solidBrush = new SolidBrush(this.BackColor))
            {
                graphics.FillRectangle(solidBrush, base.ClientRectangle);
            }
            this.DrawRows(graphics);
        }

        /// <summary>
        /// The row slot is the view's row height plus 2 pixels; HitTest uses the view's raw height
        /// when the last row is showing.
        /// </summary>
        private void AttachView()
        {
            this.mainTable = this.View?.GetMainTable();
            if (this.View != null)
            {
                this.SetRowHeight(this.View.GetRowHeight() + 2);
                this.tablesIndent = this.View.GetTablesIndent();
                this.View.Invalidated -= new EventHandler(this.OnViewInvalidated);
                this.View.Invalidated += new EventHandler(this.OnViewInvalidated);
            }
        }

        /// <summary>
        /// An empty or negative width draws nothing; the fill appears only while active, the
        /// outline always.
        /// </summary>
        private void DrawSelection(Graphics graphics, Rectangle bounds)
        {
            if (bounds.Width <= 0)
            {
                return;
            }
            if (this.kJU())
            {
                using (Brush solidBrush = new SolidBrush(this.fillColor))
                {
                    graphics.FillRectangle(solidBrush, bounds);
                }
            }
            using (Pen pen = new Pen(this.borderColor))
            {
                graphics.DrawRectangle(pen, bounds);
            }
        }

        /// <summary>
        /// One LWm context is reused for every row. resizedTable is the table that owns the hovered
        /// boundary, so only its rows get the boundary line.
        /// </summary>
        private void DrawRows(Graphics graphics)
        {
            LWm context = new LWm(this);
            context.eWM(graphics);
            context.NWz(false);
            Oau resizedTable = this.hoveredResize != null ? this.GetTable(this.hoveredResize.AvV()) : null;
            this.ForEachVisibleRow(delegate (int i)
            {
                this.DrawRow(context, i, resizedTable);
                return i;
            });
        }

        /// <summary>
        /// A first pass asks each cell control for its content width; the second pass draws. A cell
        /// stretches over following columns while their measured width is 0. Example: widths 40, 0,
        /// 0, 30 make column 0 span columns 0 to 2.
        /// </summary>
        private void DrawRow(LWm context, int index, Oau resizedTable)
        {
            ModelItem row = this.model.PEz(index);
            int top = this.GetRowTop(index);
            int bottom = top + this.rowHeight;
            Oau table = this.GetTable(row);
            context.eW6(row);
            context.oWw(index);
            bool isSelected = index == this.selectedIndex;
            context.Mas(isSelected);
            ReadOnlyCollection<anN> columns = table.zal();
            List<Tuple<Gab, int>> cells = new List<Tuple<Gab, int>>();
            for (int j = 0; j < columns.Count; j++)
            {
                Gab control = this.View.GetControl(row.Item, columns[j]);
                context.eWa(columns[j]);
                int width = (control != null) ? control.R8Z(context.aWY(), context) : 0;
                cells.Add(new Tuple<Gab, int>(control, width));
            }
            for (int i = 0; i < cells.Count; i++)
            {
                if (cells[i].Item1 != null)
                {
                    context.eWa(columns[i]);
                    int left = context.IWW().fnL();
                    int right = left;
                    right += context.IWW().rnQ();
                    for (int k = i + 1; k < cells.Count; k++)
                    {
                        if (cells[k].Item2 != 0)
                        {
                            break;
                        }
                        right += columns[k].rnQ();
                    }
                    // The selection is drawn once per row, at the first drawn cell whose column
                    // has lna() true, from that column's left to the x given by table.faP().
                    if (isSelected && context.IWW().lna())
                    {
                        this.DrawSelection(context.aWY(), Rectangle.FromLTRB(left, top, table.faP(), bottom));
                        isSelected = false;
                    }
                    // Shrinks the cell by the column's HnH and Unu paddings before the control
                    // draws into it.
                    left += columns[i].HnH();
                    right -= columns[i].Unu();
                    context.dWh(row.dvO());
                    context.hWy(Rectangle.FromLTRB(left, top, right, bottom));
                    context.VW3(row.SvP());
                    context.NWz(this.hoveredCell != null && this.hoveredCell.hvH() == index && this.hoveredCell.Vv6() == i);
                    cells[i].Item1.u8c(context);
                    // The boundary line goes at the left edge of the column after the hovered
                    // boundary, moved back by that column's left padding.
                    if (resizedTable != null && resizedTable == table && this.hoveredResize.Vv6() + 1 == i)
                    {
                        using (Pen pen = new Pen(Color.Black))
                        {
                            int x = context.rWB().Left - context.IWW().HnH();
                            context.aWY().DrawLine(pen, x, context.rWB().Top, x, context.rWB().Bottom - 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Indexes outside the row range are ignored; a Graphics is created only for measuring text
        /// and disposed afterwards.
        /// </summary>
        private void MeasureRowsFrom(int index)
        {
            if (index < this.model.QTW() && index >= 0)
            {
                using (Graphics graphics = base.CreateGraphics())
                {
                    this.MeasureTable(ref index, graphics);
                }
            }
        }

        /// <summary>
        /// Skips a table already marked by vaB unless a resize is in progress. Its indent becomes
        /// level times tablesIndent, e.g. level 2 and indent 20 give 40. At most 75 rows are
        /// measured for a level-0 table and 20 for nested ones; a nested deeper table counts as one
        /// step.
        /// </summary>
        private void MeasureTable(ref int index, Graphics graphics)
        {
            ModelItem row = this.model.PEz(index);
            Oau table = this.GetTable(row);
            int level = table.Sa8();
            if (this.resizing || !table.vaB())
            {
                int limit = (level == 0) ? 75 : 20;
                int measured = 0;
                table.MaA(level * this.tablesIndent);
                for (int i = index; i < this.model.QTW() && measured < limit; i++)
                {
                    ModelItem current = this.model.PEz(i);
                    Oau currentTable = this.GetTable(current);
                    // Rows of this table are measured here; a deeper table is measured recursively
                    // and advances i past its rows, while a row of the same or a shallower level
                    // ends this table.
                    if (currentTable == table)
                    {
                        this.MeasureRow(current, table, graphics, i);
                    }
                    else
                    {
                        if (currentTable.Sa8() <= level)
                        {
                            break;
                        }
                        this.MeasureTable(ref i, graphics);
                    }
                    measured++;
                    // index ends on the last row handled, so the caller continues after it.
                    index = i;
                }
                // Nested tables are marked as measured; the main table never is.
                if (table != this.mainTable)
                {
                    table.Tay(true);
                }
            }
        }

        /// <summary>
        /// Each table is measured once per pass, starting from its first visible row; the list
        /// records tables already done.
        /// </summary>
        private void MeasureVisibleRows()
        {
            if (this.model.QTW() == 0)
            {
                return;
            }
            using (Graphics graphics = base.CreateGraphics())
            {
                List<Oau> list = new List<Oau>();
                this.ForEachVisibleRow(delegate (int i)
                {
                    Oau table = this.GetTableAt(i);
                    if (list.LastIndexOf(table) < 0)
                    {
                        this.MeasureTable(ref i, graphics);
                        list.Add(table);
                    }
                    return i;
                });
            }
        }

        /// <summary>
        /// All cell widths are measured before any column changes. Lefts are then laid out in
        /// order, and a column grows to its content when the next column has its own content, while
        /// on model row 0 it takes that width even if smaller. The last column, if it has content,
        /// fills up to faP().
        /// </summary>
        private void MeasureRow(ModelItem row, Oau table, Graphics graphics, int index)
        {
            oWT context = new oWT(this);
            context.oWw(index);
            context.eW6(row);
            int[] widths = new int[table.zal().Count];
            for (int i = 0; i < table.zal().Count; i++)
            {
                anN column = table.zal()[i];
                context.eWa(column);
                int width = this.MeasureCell(graphics, context);
                widths[i] = width;
            }
            table.Fah(base.ClientSize.Width);
            for (int j = 0; j < widths.Length; j++)
            {
                anN column = table.zal()[j];
                int width = widths[j];
                column.En8(this.GetColumnLeft(table, j));
                if (width != 0)
                {
                    if (j + 1 >= widths.Length || widths[j + 1] != 0)
                    {
                        if (width > column.rnQ() || index == 0)
                        {
                            column.vnO(width);
                        }
                    }
                    if (j == widths.Length - 1)
                    {
                        column.vnO(table.faP() - column.fnL());
                    }
                }
            }
        }

        /// <summary>
        /// The first column starts at table.QaO(); each later one starts where the previous ends.
        /// Example: previous left 10 and width 50 give 60.
        /// </summary>
        private int GetColumnLeft(Oau table, int columnIndex)
        {
            int result;
            if (columnIndex == 0)
            {
                result = table.QaO();
            }
            else
            {
                anN previous = table.zal()[columnIndex - 1];
                result = previous.fnL() + previous.rnQ();
            }
            return result;
        }

        /// <summary>
        /// A column with Gnb() and rnj().mnS() both 0 gets a fixed width of rnj().Vn4() plus its
        /// paddings without asking a control. Otherwise the control's width gets the paddings
        /// added, but 0 stays 0 so the spanning rule in DrawRow still works.
        /// </summary>
        private int MeasureCell(Graphics graphics, oWT context)
        {
            anN column = context.IWW();
            if (column.Gnb() == 0)
            {
                if (column.rnj().mnS() == 0)
                {
                    return column.rnj().Vn4() + column.HnH() + column.Unu();
                }
            }
            Gab control = this.View.GetControl(context.MWK().Item, context.IWW());
            int width = (control != null) ? control.R8Z(graphics, context) : 0;
            if (width > 0)
            {
                width += column.HnH();
                width += column.Unu();
            }
            return width;
        }

        /// <summary>
        /// The scroll range width is 0, so only vertical scrolling comes from content. Example: 50
        /// rows of 20 pixels give a range height of 1000.
        /// </summary>
        private void UpdateScrollSize()
        {
            this.updatingScroll = true;
            try
            {
                int height = this.GetContentHeight();
                base.AutoScrollMinSize = new Size(0, height);
                this.visibleBounds = base.ClientRectangle;
            }
            finally
            {
                this.updatingScroll = false;
            }
        }

        private int GetContentHeight()
        {
            return this.model.QTW() * this.rowHeight;
        }

        /// <summary>
        /// Available width is the client width minus horizontal margins; the column's minimum and
        /// maximum are computed against it by ync. Negative widths become the minimum, and the
        /// maximum applies only when it is positive.
        /// </summary>
        private int ClampColumnWidth(int width, oWT context)
        {
            int available = base.ClientSize.Width - base.Margin.Right - base.Margin.Left;
            int minWidth = context.IWW().wn1().ync(available);
            int maxWidth = context.IWW().PnE().ync(available);
            if (width < 0 || width < minWidth)
            {
                width = minWidth;
            }
            if (maxWidth > 0 && width > maxWidth)
            {
                width = maxWidth;
            }
            return width;
        }

        /// <summary>
        /// Used for insertions: it measures from the given index rather than only the visible rows,
        /// and it does not check updatingScroll.
        /// </summary>
        private void RefreshFrom(int index)
        {
            this.UpdateScrollSize();
            this.UpdateVisibleRange(default(int?));
            this.MeasureRowsFrom(index);
            base.Invalidate();
        }

        /// <summary>
        /// Order matters: the scroll size and visible range must be current before visible rows are
        /// measured and repainted.
        /// </summary>
        private void RefreshLayout(int? scrollPosition = default(int?))
        {
            if (this.updatingScroll)
            {
                return;
            }
            this.UpdateScrollSize();
            this.UpdateVisibleRange(scrollPosition);
            this.MeasureVisibleRows();
            base.Invalidate();
        }

        /// <summary>
        /// Example: row height 20, position 50, height 100 give first row 2, offset 10, end (50 +
        /// 99) / 20 + 1 = 8, and count 6. A zero row height or client height leaves all four fields
        /// as they were.
        /// </summary>
        private void UpdateVisibleRange(int? scrollPosition = default(int?))
        {
            int position = scrollPosition ?? ((XtraScrollProperties)base.VerticalScroll).Value;
            scrollPosition = new int?(position);
            int height = base.ClientRectangle.Height;
            if (this.bJF() == 0 || height == 0)
            {
                return;
            }
            this.firstVisibleRow = scrollPosition.Value / this.bJF();
            this.visibleRowCount = height / this.bJF();
            this.firstRowOffset = (scrollPosition.Value % this.bJF());
            this.visibleRowsEnd = (scrollPosition.Value + height - 1) / this.bJF() + 1;
            this.visibleRowCount = this.visibleRowsEnd - this.firstVisibleRow;
        }

        /// <summary>
        /// The key is offered to ProcessKey first; the base class sees it only when ProcessKey
        /// returns false.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            return this.ProcessKey(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        /// <summary>
        /// Read from the option service on each call rather than from the lazy option group.
        /// </summary>
        private bool AllowCircularList
        {
            get
            {
                return ServiceManager.Options.GetValue<bool>("ZalbeLiaOptions", "AllowCircularList");
            }
        }

        /// <summary>
        /// Wraps only for a plain Up or Down that is not a held repeat and when circular lists are
        /// allowed; otherwise it clamps. Example: 10 rows, index -1 from a fresh Up gives 9 with
        /// wrapping, 0 when held. Because of short-circuiting, only Up and Down presses reach
        /// IsRepeatedKey and get recorded.
        /// </summary>
        private int NormalizeIndex(int index, Keys key)
        {
            bool circular = (key == Keys.Up || key == Keys.Down) && !this.IsRepeatedKey(key) && this.AllowCircularList;
            if (index < 0)
            {
                index = (circular ? (this.model.QTW() - 1) : 0);
            }
            else if (index >= this.model.QTW())
            {
                index = (circular ? 0 : (this.model.QTW() - 1));
            }
            return index;
        }

        /// <summary>
        /// A press counts as a repeat when the same key came less than 200 ms after the previous
        /// one; each call records the current press.
        /// </summary>
        private bool IsRepeatedKey(Keys key)
        {
            int tickCount = Environment.TickCount;
            bool result = key == this.lastKeyPress.Key && tickCount - this.lastKeyPress.Time < 200;
            this.lastKeyPress = (key, tickCount);
            return result;
        }

        /// <summary>
        /// Commit wins and ends handling, so no other flag in the same action is applied. The
        /// others run in the order collapse, expand, check, move-next; move-next selects the next
        /// row only when it has the same parent.
        /// </summary>
        private void ApplyCellAction(TreeCellAction action, ModelItem row, int index)
        {
            if (action.HasFlag(TreeCellAction.Commit))
            {
                this.RaiseCommitRequested();
                return;
            }
            if (action.HasFlag(TreeCellAction.Collapse))
            {
                this.CollapseRow(row, index);
            }
            if (action.HasFlag(TreeCellAction.Expand))
            {
                this.model.REM(row, index);
            }
            if (action.HasFlag(TreeCellAction.Check))
            {
                this.ToggleCheck(row, index);
            }
            if (action.HasFlag(TreeCellAction.MoveNext))
            {
                ModelItem next = this.model.PEz(index + 1);
                if (next != null && next.nvB() == row.nvB())
                {
                    this.SelectRow(index + 1, true, true, Keys.None);
                    base.Invalidate();
                }
            }
        }

        /// <summary>
        /// Each column's control is offered the key. Flags already produced by earlier columns are
        /// masked off so an action is not applied twice, and Space drops Check when
        /// CommitByWhitespace is on. Returns true if any column produced an action.
        /// </summary>
        private bool ProcessCellKey(Keys key)
        {
            ModelItem row = this.model.PEz(this.selectedIndex);
            Oau table = this.GetTable(row);
            lWI context = new lWI(this);
            context.eW6(row);
            context.oWw(this.selectedIndex);
            TreeCellAction handled = TreeCellAction.None;
            for (int i = 0; i < table.zal().Count; i++)
            {
                context.eWa(table.zal()[i]);
                Gab control = this.View.GetControl(row.Item, context.IWW());
                if (control != null)
                {
                    TreeCellAction action = control.z84(key, context) & ~handled;
                    if (key == Keys.Space && this.CommitByWhitespace())
                    {
                        action &= ~TreeCellAction.Check;
                    }
                    this.ApplyCellAction(action, row, this.selectedIndex);
                    handled |= action;
                }
            }
            return handled != TreeCellAction.None;
        }

        /// <summary>
        /// An Up or Down press while inactive on a row that can be active leaves the index
        /// unchanged; that press only activates. Example: inactive at row 3, Down keeps 3 and makes
        /// it active. The row is scrolled into view when not fully visible.
        /// </summary>
        private void SelectRow(int index, bool ensureVisible, bool activate = true, Keys key = Keys.None)
        {
            if ((key != Keys.Up && key != Keys.Down) || this.kJU() || this.IsInactiveRow(this.selectedIndex))
            {
                this.selectedIndex = this.NormalizeIndex(index, key);
            }
            this.SetActive(activate && !this.IsInactiveRow(this.selectedIndex));
            if (ensureVisible && !this.IsRowVisible(this.selectedIndex, false))
            {
                base.AutoScrollPosition = this.GetScrollPositionFor(this.selectedIndex);
                this.RefreshLayout(default(int?));
            }
            this.RaiseSelectionChanged();
        }

        /// <summary>
        /// Nothing happens without rows. An active selection lets cell controls claim the key
        /// first. Page keys move by visibleRowCount and clamp, Ctrl+Page keys jump to the ends, and
        /// Return commits; the control repaints whether or not the key was handled.
        /// </summary>
        private bool ProcessKey(Keys key)
        {
            bool handled = false;
            if (this.model.QTW() > 0)
            {
                handled = (this.kJU() && this.selectedIndex >= 0 && this.selectedIndex < this.model.QTW() && this.ProcessCellKey(key));
                if (!handled)
                {
                    if (key == Keys.Up)
                    {
                        handled = true;
                        this.SelectRow(this.selectedIndex - 1, true, true, key);
                    }
                    else if (key == Keys.Down)
                    {
                        handled = true;
                        this.SelectRow(this.selectedIndex + 1, true, true, key);
                    }
                    else if (key == Keys.Left)
                    {
                        handled = this.NavigateTree(false);
                    }
                    else if (key == Keys.Right)
                    {
                        handled = this.NavigateTree(true);
                    }
                    else if (key == Keys.Prior)
                    {
                        handled = true;
                        this.SelectRow(this.selectedIndex - this.visibleRowCount, true, true, Keys.None);
                    }
                    else if (key == Keys.Next)
                    {
                        handled = true;
                        this.SelectRow(this.selectedIndex + this.visibleRowCount, true, true, Keys.None);
                    }
                    else if (key == (Keys.Control | Keys.Prior))
                    {
                        handled = true;
                        this.SelectRow(0, true, true, Keys.None);
                    }
                    else if (key == (Keys.Control | Keys.Next))
                    {
                        handled = true;
                        this.SelectRow(this.model.QTW() - 1, true, true, Keys.None);
                    }
                    else if (key == Keys.Return)
                    {
                        handled = true;
                        this.RaiseCommitRequested();
                    }
                }
                base.Invalidate();
            }
            return handled;
        }

        /// <summary>
        /// Needs an active selection on an existing row. Right moves to the next row only when
        /// Sv5() is true and that row's parent is the selected row. Left on a top-level row returns
        /// false; otherwise it searches upward for the parent from selectedIndex minus Pve().
        /// </summary>
        private bool NavigateTree(bool forward)
        {
            ModelItem row = this.model.PEz(this.selectedIndex);
            if (row == null || !this.kJU())
            {
                return false;
            }
            if (forward)
            {
                int next = this.selectedIndex + 1;
                if (row.Sv5() && next < this.model.QTW() && this.model.PEz(next).nvB() == row)
                {
                    this.SelectRow(next, true, true, Keys.None);
                }
                else
                {
                    return false;
                }
            }
            else
            {
                if (row.nvB() == null)
                {
                    return false;
                }
                int parentIndex = this.selectedIndex - row.Pve();
                while (parentIndex >= 0 && this.model.PEz(parentIndex) != row.nvB())
                {
                    parentIndex--;
                }
                // If the search runs past row 0, index -1 is passed and NormalizeIndex clamps it
                // to 0, as Keys.None never wraps.
                this.SelectRow(parentIndex, true, true, Keys.None);
            }
            return true;
        }

        protected override void WndProc(ref Message m)
        {
            bool handled = false;
            // 256 is WM_KEYDOWN. The virtual key is combined with the current modifier keys so
            // combinations such as Ctrl+PageUp match ProcessKey's cases.
            if (m.Msg == 256)
            {
                handled = this.ProcessKey((Keys)(m.WParam.ToInt32() | (int)Control.ModifierKeys));
            }
            // A handled key sets a result of 1 and skips the base WndProc, so the message goes no
            // further.
            if (handled)
            {
                m.Result = new IntPtr(1);
                return;
            }
            base.WndProc(ref m);
        }

        /// <summary>
        /// The control's c82 gets the double-click first. If it does not handle it, the control is
        /// asked what Return would do there; a bare Check toggles the row, and anything else,
        /// including no control, raises item activation.
        /// </summary>
        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.ResizeTableInfo resizeTableInfo;
            vvW cell = this.HitTest(e.Location, out resizeTableInfo);
            if (cell == null)
            {
                return;
            }
            ModelItem row = cell.AvV();
            anN column = cell.kvv();
            int rowIndex = cell.hvH();
            Gab control = this.View.GetControl(row.Item, column);
            bool handled = false;
            TreeCellAction action = TreeCellAction.None;
            if (control != null)
            {
                ja2 mouseContext = new ja2(this, e.Location, e.Button);
                mouseContext.eW6(row);
                mouseContext.eWa(column);
                mouseContext.oWw(rowIndex);
                handled |= control.c82(mouseContext);
                if (!handled)
                {
                    lWI keyContext = new lWI(this);
                    keyContext.eW6(row);
                    keyContext.oWw(rowIndex);
                    action = control.z84(Keys.Return, keyContext);
                }
            }
            if (!handled)
            {
                if (action == TreeCellAction.Check)
                {
                    this.ToggleCheck(row, rowIndex);
                }
                else
                {
                    this.RaiseItemActivated(cell);
                }
            }
            base.Invalidate();
        }

        /// <summary>
        /// Focus moves here first. Only a left press hit-tests, and that hit test also stores
        /// activeResize. A press on a column boundary can return no cell yet still set
        /// activeResize; the early return keeps it, so the drag resizes.
        /// </summary>
        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            base.Select();
            vvW cell = (e.Button == MouseButtons.Left) ? this.HitTest(e.Location, out this.activeResize) : null;
            ModelItem row = cell?.AvV();
            if (row == null)
            {
                return;
            }
            anN column = cell.kvv();
            int rowIndex = cell.hvH();
            Gab control = this.View.GetControl(row.Item, column);
            TreeCellAction action = TreeCellAction.None;
            if (control != null)
            {
                ja2 mouseContext = new ja2(this, e.Location, e.Button);
                mouseContext.eW6(row);
                mouseContext.eWa(column);
                mouseContext.oWw(rowIndex);
                action = control.I8F(mouseContext);
            }
            this.ApplyCellAction(action, row, rowIndex);
            // The row is selected for actions that compare at or below Check, and for Expand or
            // Collapse.
            if (action <= TreeCellAction.Check || action == TreeCellAction.Expand || action == TreeCellAction.Collapse)
            {
                this.SelectRow(rowIndex, true, true, Keys.None);
                base.Invalidate();
            }
        }

        /// <summary>
        /// Clears hover and any drag so nothing stays highlighted or resizing after the mouse
        /// leaves.
        /// </summary>
        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            this.hoveredCell = null;
            this.hoveredResize = null;
            this.activeResize = null;
            base.Invalidate();
        }

        /// <summary>
        /// While dragging, the new width is the width when the drag began plus the horizontal
        /// distance from the press point, clamped. Example: width 100, press at x 200, mouse at 230
        /// gives 130. Later columns then move to follow.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (this.activeResize != null)
            {
                anN column = this.activeResize.kvv();
                Oau table = this.GetTable(this.activeResize.AvV());
                int delta = e.X - this.activeResize.Xva().X;
                oWT context = new oWT(this);
                context.eWa(this.activeResize.kvv());
                context.oWw(this.activeResize.hvH());
                context.eW6(this.activeResize.AvV());
                int width = this.ClampColumnWidth(this.activeResize.WidthBeforeResize + delta, context);
                column.hnP(width);
                column.vnO(width);
                for (int i = table.zal().IndexOf(column) + 1; i < table.zal().Count; i++)
                {
                    table.zal()[i].En8(this.GetColumnLeft(table, i));
                }
            }
            else
            {
                Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.ResizeTableInfo resizeTableInfo;
                this.hoveredCell = this.HitTest(e.Location, out resizeTableInfo);
                this.Cursor = ((resizeTableInfo == null) ? Cursors.Default : Cursors.VSplit);
                this.hoveredResize = resizeTableInfo;
            }
            base.Invalidate();
        }

        /// <summary>
        /// Releasing any button ends the column drag.
        /// </summary>
        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            this.activeResize = null;
        }

        /// <summary>
        /// Row from Y: (Y + offset) / rowHeight + firstVisibleRow. Example: offset 10, row height
        /// 20, Y 35 give 45 / 20 = 2 rows below the first. Columns with enJ() true get a boundary
        /// zone widened to about 5 pixels.
        /// </summary>
        private vvW HitTest(Point location, out Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.ResizeTableInfo resizeInfo)
        {
            resizeInfo = null;
            if (this.model.QTW() == 0)
            {
                return null;
            }
            int offset = this.IsLastRowVisible() ? (base.ClientRectangle.Height % this.View.GetRowHeight() - 2) : this.firstRowOffset;
            int rowIndex = (location.Y + offset) / this.bJF() + this.firstVisibleRow;
            if (rowIndex < 0 || rowIndex >= this.model.QTW())
            {
                return null;
            }
            vvW result = null;
            ModelItem row = this.model.PEz(rowIndex);
            Oau table = this.GetTable(row);
            for (int i = 0; i < table.zal().Count; i++)
            {
                anN column = table.zal()[i];
                bool found = false;
                int columnRight = column.fnL() + column.rnQ();
                if (column.enJ())
                {
                    int nextIndex = i + 1;
                    int nextLeft = columnRight;
                    if (nextIndex < table.zal().Count)
                    {
                        nextLeft = table.zal()[nextIndex].fnL();
                    }
                    // Example: a column ending at 100 with the next starting at 101 has a gap of
                    // 1, so 2 pixels go on each side and the zone becomes 98 to 103; the cell
                    // itself then ends at 98.
                    int gap = nextLeft - columnRight;
                    if (gap < 5)
                    {
                        columnRight -= (5 - gap) / 2;
                        nextLeft += (5 - gap) / 2;
                    }
                    if (location.X >= columnRight && location.X < nextLeft)
                    {
                        resizeInfo = new Devart.SytaTor.ZalbeLia.Controls.TreeTableControl.ResizeTableInfo(location, row, column, rowIndex, i);
                        found = true;
                    }
                }
                if (location.X >= column.fnL() && location.X < columnRight)
                {
                    result = new vvW(location, row, column, rowIndex, i);
                    found = true;
                }
                // The first column that matches ends the search, so a point in a boundary zone
                // returns a null cell with resize information.
                if (found)
                {
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// Rows inserted at or above the selection push it down by their count without changing the
        /// active flag. Example: 3 rows at index 5 move a selection at 7 to 10. Measuring restarts
        /// at the insertion index.
        /// </summary>
        private void OnModelRowsInserted(object sender, BEJ e)
        {
            if (e.VEv() > 0 && this.selectedIndex >= e.IEK())
            {
                this.SelectRow(this.selectedIndex + e.VEv(), false, this.kJU(), Keys.None);
            }
            this.RefreshFrom(e.IEK());
        }

        private void OnModelItemChanged(object sender, vW2 e)
        {
            this.HandleItemChanged(e);
        }

        /// <summary>
        /// A negative index skips the selection adjustment and repaint, but the LoadUpResult still
        /// goes to subscribers. A removal at or above the selection moves it up by one.
        /// </summary>
        private void OnModelRowRemoved(object sender, wEA e)
        {
            if (e.CEm() >= 0)
            {
                if (this.selectedIndex >= e.CEm())
                {
                    this.SelectRow(this.selectedIndex - 1, false, this.kJU(), Keys.None);
                }
                base.Invalidate();
            }
            this.loadUpHandlers?.Invoke(this, e.wE9());
        }

        /// <summary>
        /// Any invalidation of the attached view repaints this control.
        /// </summary>
        private void OnViewInvalidated(object sender, EventArgs e)
        {
            base.Invalidate();
        }

        private void OnModelItemsLoaded(object sender, EventArgs<IEnumerable<IMemberListItem>> e)
        {
            this.itemsLoadedHandlers?.Invoke(sender, e);
        }
    }
}

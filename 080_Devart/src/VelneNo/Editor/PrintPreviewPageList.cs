/*
 * Keeps the ordered list of page views shown by an editor host. It splits the host view's lines
 * into pages, stacks those pages vertically, and holds the document-wide page setup (size, paper
 * kind, margins, orientation) that synced pages copy. Layout runs through LayoutPages and is
 * batched by BeginUpdate/EndUpdate: while the update count is above zero, rebuild layouts and
 * repaints are skipped, and the outermost EndUpdate lays out every page once. Pages are found by
 * binary search, either by vertical position or by line number, and lookups past the end of the
 * list append pages copied from the one before. Two rulers are created lazily as child controls of
 * the host, and dragging their markers rewrites page margins.
 */
using System.Drawing;
using System.Drawing.Printing;
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using VelneNo.Common;
using RulerUnits = VelneNo.Editor.ValueSplit;

namespace VelneNo.Editor
{
	[System.Reflection.DefaultMember("Item")]
	internal partial class PrintPreviewPageList : PageListBase, IEnumerable
	{
		/// <summary>
		/// Null when the parameterless constructor is used; the methods that check it return early
		/// in that case.
		/// </summary>
		EditorHost2 host;
		/// <summary>
		/// Pages in display order; both binary searches rely on positions and line ranges
		/// increasing along the list.
		/// </summary>
		ArrayList pages;
		/// <summary>
		/// Update nesting depth, raised by BeginUpdate and by LayoutPages while it runs; above
		/// zero, rebuild layouts, FindPaperSize and InvalidatePageRegion do nothing.
		/// </summary>
		int updateCount = 0;
		/// <summary>
		/// Matches a page by whether a y coordinate falls inside its PrintArea.
		/// </summary>
		IComparer verticalComparer;
		/// <summary>
		/// Matches a page by whether a value falls inside its line range, stored in Gap (first
		/// line) and Scale (last line).
		/// </summary>
		IComparer indexComparer;
		bool showGaps = true;
		Color paperColor = Defaults.DarkFaceColor;
		Color borderColor = Defaults.FrameColor;
		LayoutMode layoutMode;
		PrinterSettings printerSettings;
		Size pageSize;
		/// <summary>
		/// Overwritten by ResetPageSetup in the constructor.
		/// </summary>
		Margins pageMargins = new Margins(Defaults.MaxZoomPercent, Defaults.MaxZoomPercent, Defaults.MaxZoomPercent, Defaults.MaxZoomPercent);
		bool landscape;
		PaperKind paperKind;
		/// <summary>
		/// Screen resolution used to scale the default page size.
		/// </summary>
		Size displayResolution;
		/// <summary>
		/// Horizontal ruler, created on first call to LeftBar.
		/// </summary>
		IRulerSettings leftBar;
		/// <summary>
		/// Vertical ruler, created on first call to TopBar.
		/// </summary>
		IRulerSettings topBar;
		ControlSplit barOptions;
		RulerUnits borderStyle;
		RulerBars visibleBars;
		/// <summary>
		/// When set, a ruler change applies to every page instead of the caret or selection pages.
		/// </summary>
		bool selectingAll = false;
		/// <summary>
		/// When set, CanDraw(true) returns true and PaintPages skips filling the area below the
		/// last page.
		/// </summary>
		bool deferredRefresh = false;
		/// <summary>
		/// Once true, LoadDefaultPageSettings returns without reapplying printer defaults.
		/// </summary>
		bool defaultSettingsLoaded = false;
		TextRequestedEventHandler textRequested;

		// Constructors
		public PrintPreviewPageList()
		{
			pages = new ArrayList();
			verticalComparer = new VerticalPageComparer();
			indexComparer = new PageIndexComparer();
			borderStyle = RulerUnits.Standard;
			barOptions = Defaults.DefaultFillFlags;
			// Must be read before ResetPageSetup, because the default page size is scaled by it.
			displayResolution = this.GetDisplayResolution();
			this.ResetPageSetup();
		}

		/// <summary>
		/// Chains to the parameterless constructor, so all defaults are in place before the host is
		/// stored.
		/// </summary>
		public PrintPreviewPageList(EditorHost2 editorHost)
			: this()
		{
			host = editorHost;
		}

		// IEnumerable Method(s)
		[Description("Returns an enumerator that can iterate through a collection.")]
		public IEnumerator GetEnumerator()
		{
			return pages.GetEnumerator();
		}

		private Size GetDisplayResolution()
		{
			return DisplayHelper.GetScreenResolution();
		}

		protected internal void ResetPageSetup()
		{
			// Scales the default size by resolution with integer division; at 96x96 this gives
			// 827*96/100 = 793 by 1169*96/100 = 1122.
			pageSize = new Size(827 * displayResolution.Width / 100, 1169 * displayResolution.Height / 100);
			paperKind = System.Drawing.Printing.PaperKind.Custom;
			pageMargins = new Margins(100, 100, 100, 100);
			landscape = false;
		}

		/// <summary>
		/// Copies the document-level setup onto each page whose SyncWithDocument is set; the update
		/// bracket defers relayout until the outermost EndUpdate.
		/// </summary>
		protected internal void ApplyPageSettingsToPages()
		{
			if (PageCount() <= 0)
				return;
			BeginUpdate();
			try
			{
				for (int index = 0; index < PageCount(); index++)
				{
					PageItem page = GetPage(index);
					if (!page.SyncWithDocument)
						continue;
					page.Margins = pageMargins;
					page.PaperKind = paperKind;
					page.PaperSize = pageSize;
					page.Landscape = landscape;
				}
			}
			finally
			{
				EndUpdate();
			}
		}

		/// <summary>
		/// Updates only the document-level fields, not the pages. With apply false, or if reading
		/// pageSettings throws, it falls back to the screen-scaled defaults.
		/// </summary>
		protected internal void ApplyPageSettings(PageSettings pageSettings, bool apply)
		{
			try
			{
				if (apply)
				{
					PaperSize paperSize = pageSettings.PaperSize;
					pageSize = new Size(paperSize.Width, paperSize.Height);
					paperKind = paperSize.Kind;
					pageMargins = pageSettings.Margins;
					landscape = pageSettings.Landscape;
				}
				else
					this.ResetPageSetup();
			}
			catch
			{
				this.ResetPageSetup();
			}
		}

		/// <summary>
		/// Stores the printer but resets to defaults; the printer's own page settings are read
		/// later by LoadDefaultPageSettings.
		/// </summary>
		protected internal void ApplyPrinterSettings(PrinterSettings settings)
		{
			this.printerSettings = settings;
			this.ApplyPageSettings(settings.DefaultPageSettings, false);
		}

		protected internal void RefreshPageSettings()
		{
			this.LoadDefaultPageSettings(false);
		}

		protected internal void LoadDefaultPageSettings(bool force)
		{
			if ((this.defaultSettingsLoaded) || (this.printerSettings == null))
				return;
			// Skips only when not forced, layout mode is its zero value and no ruler is visible;
			// otherwise the printer defaults are applied and marked loaded.
			if (!((!force && this.LayoutMode() == 0) && (this.visibleBars == 0)))
			{
				this.ApplyPageSettings(this.printerSettings.DefaultPageSettings, true);
				this.defaultSettingsLoaded = true;
			}
		}

		/// <summary>
		/// Writes the first printer paper size matching kind into size and refreshes the host
		/// scroll state; if nothing matches, size is left unchanged.
		/// </summary>
		protected internal void FindPaperSize(PaperKind kind, ref Size size)
		{
			if ((this.updateCount != 0) || (this.printerSettings == null))
				return;
			foreach (PaperSize paperSize in this.printerSettings.PaperSizes)
			{
				if (paperSize.Kind == kind)
				{
					size = new Size(paperSize.Width, paperSize.Height);
					this.RefreshHost();
					break;
				}
			}
		}

		/// <summary>
		/// Always returns an existing page. A negative index, such as -1 from GetCurrentPageIndex,
		/// becomes 0; missing pages are appended, each copying the one before.
		/// </summary>
		protected internal PageView GetOrCreatePage(int index)
		{
			if (this.PageCount() == 0)
				AddNewPage();
			if (index < 0)
				index = 0;
			while (index >= this.PageCount())
				AddNewPage().CopyFrom(this.GetPage(this.PageCount() - 2));
			return GetPage(index) as PageView;
		}

		protected internal void AlignBarsToPage()
		{
			if (host == null || visibleBars == 0)
				return;
			// Rulers are aligned to the page nearest the caret.
			PageItem page = GetNearestPageAtPoint(host.GetView().GetPointFromPoint(host.GetCaretPosition()));
			if (page == null)
				return;
			Rectangle clientArea = page.ClientArea;
			Rectangle contentArea = page.ContentArea;
			if ((this.visibleBars & RulerBars.Horizontal) != 0)
			{
				IRulerSettings horizontal = this.LeftBar();
				// Offsets are relative to the ruler's own position, so the ruler's Left is
				// subtracted from the page coordinates.
				horizontal.SetStartOffset(clientArea.Left - horizontal.Left);
				horizontal.SetTotalLength(clientArea.Width);
				horizontal.SetContentStart(contentArea.Left - horizontal.Left);
				horizontal.SetContentLength(contentArea.Width);
				horizontal.SetDefaultSpacing(host.GetPainter().GetCharWidth());
				horizontal.Update();
			}
			if ((this.visibleBars & RulerBars.Vertical) == 0)
				return;
			IRulerSettings vertical = this.TopBar();
			vertical.SetStartOffset(clientArea.Top - vertical.Top);
			vertical.SetTotalLength(clientArea.Height);
			vertical.SetContentStart(contentArea.Top - vertical.Top);
			vertical.SetContentLength(contentArea.Height);
			vertical.SetDefaultSpacing(host.GetPainter().GetCharWidth());
			vertical.Update();
		}

		/// <summary>
		/// A rebuild requested while an update is open is ignored; a non-rebuild relayout still
		/// runs. The counter is raised for the duration so nested rebuilds and repaints are
		/// suppressed.
		/// </summary>
		protected internal void LayoutPages(int firstIndex, int lastIndex, bool rebuild)
		{
			if (this.updateCount > 0 && rebuild)
			{
				return;
			}
			this.updateCount++;
			try
			{
				int index = Math.Max(firstIndex, 0);
				int lineCount = host.GetView().GetLineCount();
				int line = 0;
				bool pageLayout = this.layoutMode == VelneNo.Editor.LayoutMode.PageLayout;
				bool withGaps = this.showGaps && pageLayout;
				int top = 0;
				// Continuing after page 0 starts below the previous page and at the line after its
				// last line.
				if (index > 0)
				{
					PageView previous = (PageView)this.GetPage(index - 1);
					top = previous.ComputeBounds(true).Bottom;
					line = previous.Scale + 1;
				}
				if (rebuild)
				{
					host.MoveSelectionTo(line, int.MaxValue);
				}
				int lineHeight = host.GetPainter().GetLineHeight();
				// An empty view (lineCount 0) still lays out one page, then breaks because line is
				// at least 1.
				while ((line < lineCount || lineCount == 0) && index <= lastIndex)
				{
					PageView page = this.GetOrCreatePage(index);
					page.Gap = line;
					int linesPerPage = Math.Max((lineHeight > 0) ? (page.ContentArea.Height / lineHeight) : 1, 1);
					page.Scale = line + linesPerPage - 1;
					// Pages are shifted right when the vertical ruler is visible, and the first
					// page is shifted down when the horizontal ruler is visible.
					int left = (this.visibleBars & RulerBars.Vertical) != 0 ? Defaults.TitleHeight : 0;
					int barHeight = (index == 0 && (this.visibleBars & RulerBars.Horizontal) != 0) ? Defaults.TitleHeight : 0;
					// Vertical offset is the footer height when gaps are shown in page layout;
					// otherwise it is 4 for the first page in page layout and 0 for the rest.
					page.Origin = new Point((pageLayout ? page.HeaderHeight : 0) + left, top + (withGaps ? page.FooterHeight : ((index == 0 && pageLayout) ? 4 : 0)) + barHeight);
					top = top + page.ComputeBounds(true).Height + barHeight;
					line += linesPerPage;
					// Stops with index on the last page that received lines.
					if (line >= lineCount)
					{
						break;
					}
					index++;
				}
				// Pages after the last filled one are removed only for a layout to the end while
				// the view reports being at its last line.
				if (lastIndex == int.MaxValue && ((TextEditor)(host.GetView())).IsAtLastLine())
				{
					for (int i = this.PageCount() - 1; i > index; i--)
					{
						this.pages.RemoveAt(i);
					}
				}
				if (rebuild)
				{
					this.AlignBarsToPage();
				}
			}
			finally
			{
				this.updateCount--;
			}
		}

		protected virtual void OnBarChanged(object sender, EventArgs e)
		{
			if (this.host == null || (!(sender is IRulerSettings)))
				return;
			int first, last;
			// Pages to update: all of them, the page at the caret, or those spanned by the
			// selection rectangle's corners.
			if (this.IsSelectingAll())
			{
				first = 0;
				last = this.PageCount() - 1;
			}
			else if (this.host.GetSelection().IsSelectionNone())
			{
				// The point is matched against page line ranges, so its Y is compared with line
				// numbers.
				first = this.NearestPageIndexAtPoint(this.host.GetView().GetPointFromPoint(this.host.GetCaretPosition()));
				last = first;
			}
			else
			{
				Rectangle rectangle = this.host.GetSelection().GetSelectionRectangle();
				first = this.NearestPageIndexAtPoint(this.host.GetView().GetPointFromPoint(rectangle.Location));
				last = this.NearestPageIndexAtPoint(this.host.GetView().GetPointWithScroll(rectangle.Right, rectangle.Bottom));
			}
			this.BeginUpdate();
			try
			{
				IRulerSettings ruler = (IRulerSettings)sender;
				RulerMarker marker = ((ValueEventArgs)e).Value as RulerMarker;
				// An empty list gives last = -1, so the loop does not run.
				for (int index = System.Math.Max(first, 0); index <= last; index++)
				{
					PageView page = GetPage(index) as PageView;
					if (ruler.GetIsVertical())
					{
						// Side 0 is the leading marker: top on the vertical ruler, left on the
						// horizontal one.
						if (marker.GetSide() == 0)
						{
							page.TopMargin = marker.GetOffset();
						}
						else
						{
							page.BottomMargin = marker.GetOffset();
						}
					}
					else
					{
						if (marker.GetSide() == 0)
						{
							page.LeftMargin = marker.GetOffset();
						}
						else
						{
							page.RightMargin = marker.GetOffset();
						}
					}
				}
				((SyntaxEditor)host).RefreshLayout();
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		/// With both rulers visible, each starts past the other's thickness and fills the rest of
		/// the client area; with one visible, it spans the full width or height from zero.
		/// </summary>
		protected internal void LayoutBars()
		{
			Rectangle clientRect = host.ClientRectangle;

			if ((this.visibleBars & RulerBars.Horizontal) != 0 && (this.visibleBars & RulerBars.Vertical) != 0)
			{
				TopBar().Top = LeftBar().Height;
				TopBar().Height = clientRect.Height - TopBar().Top;
				LeftBar().Left = TopBar().Width;
				LeftBar().Width = clientRect.Width - LeftBar().Left;
				return;
			}
			if ((this.visibleBars & RulerBars.Horizontal) != 0)
			{
				LeftBar().Left = 0;
				LeftBar().Width = clientRect.Width;
				return;
			}
			else
			{
				if ((this.visibleBars & RulerBars.Vertical) != 0)
				{
					TopBar().Top = 0;
					TopBar().Height = clientRect.Height;
				}
				return;
			}
		}

		/// <summary>
		/// True means drawing is held back: either deferred refresh was requested or the host's
		/// paint is locked. Without a host and without deferral it is false.
		/// </summary>
		protected internal bool CanDraw(bool useDeferred)
		{
			if (useDeferred && this.deferredRefresh)
			{
				return true;
			}
			else if (host != null)
				return host.IsPaintLocked();
			return false;
		}

		protected void RefreshHost()
		{
			((RichTextScrollManager)((SyntaxEditor)host).GetScrollManager()).RefreshScrollState();
		}

		/// <summary>
		/// Reloads printer defaults if still pending, relays out all pages, repaints, then
		/// refreshes host layout and scrolling.
		/// </summary>
		protected void ResetLayout()
		{
			this.RefreshPageSettings();
			RelayoutAll();
			this.InvalidatePageRegion((PageItem)null);
			if (host != null)
			{
				((SyntaxEditor)host).RefreshLayout();
				this.RefreshHost();
			}
		}

		/// <summary>
		/// The PageMarkers bit is set on each existing ruler only in page layout with PageMarkers
		/// in barOptions, and cleared otherwise; other option bits are kept.
		/// </summary>
		protected void ApplyBarStyle()
		{
			if (leftBar != null)
			{
				if (layoutMode == VelneNo.Editor.LayoutMode.PageLayout && ((barOptions & ControlSplit.PageMarkers) != 0))
				{
					IRulerSettings bar = leftBar;
					bar.SetOptions(bar.GetOptions() | ControlSplit.PageMarkers);
				}
				else
				{
					IRulerSettings bar = leftBar;
					bar.SetOptions(bar.GetOptions() & ~ControlSplit.PageMarkers);
				}
			}
			if (topBar != null)
			{
				if (layoutMode == VelneNo.Editor.LayoutMode.PageLayout && ((barOptions & ControlSplit.PageMarkers) != 0))
				{
					IRulerSettings bar = topBar;
					bar.SetOptions(bar.GetOptions() | ControlSplit.PageMarkers);
				}
				else
				{
					IRulerSettings bar = topBar;
					bar.SetOptions(bar.GetOptions() & ~ControlSplit.PageMarkers);
				}
			}
		}

		/// <summary>
		/// Changes only the document-level fields; pages pick them up through
		/// ApplyPageSettingsToPages.
		/// </summary>
		public void SetDocumentPageSettings(PageSettings pageSettings)
		{
			ApplyPageSettings(pageSettings, true);
		}

		public void PaintPages(Canvas canvas, Rectangle rectangle)
		{
			if (PageCount() == 0)
				return;
			int bottom = 0;
			// Starts at the page under the rectangle's top, or page 0 when the lookup returns -1.
			for (int index = System.Math.Max(PageIndexAtPoint(rectangle.Location), 0); index < PageCount(); index++)
			{
				PageItem page = GetPage(index);
				page.Paint(canvas);
				// Stops once a page's bottom (plus 1, plus 2 more with gaps) reaches the rectangle
				// bottom.
				bottom = page.ClientArea.Bottom + 1;
				if (showGaps)
					bottom += 2;
				if (bottom >= rectangle.Bottom)
					return;
			}
			// The leftover strip is filled only in page layout when drawing is not held back; with
			// bottom 800 and a last page ending at 600 with gaps, the fill runs from 603 with
			// height 197.
			if (!((layoutMode == VelneNo.Editor.LayoutMode.PageLayout) && (bottom < rectangle.Bottom)) || CanDraw(true))
				return;
			Rectangle fillRect = new Rectangle(rectangle.Left, bottom, rectangle.Width, rectangle.Bottom - bottom);
			Color oldColor = canvas.GetBackColor();
			canvas.SetBackColor(PaperColor());
			try
			{
				canvas.FillRectangle(fillRect);
			}
			finally
			{
				// Restores the canvas color even if the fill throws.
				canvas.SetBackColor(oldColor);
			}
		}

		public int AddPage(PageItem page)
		{
			((PageView)page).Document = this;
			((PageView)page).PageIndex = this.PageCount();
			return this.pages.Add(page);
		}

		public void RemovePage(PageItem page)
		{
			((PageView)page).Document = (PrintPreviewPageList)null;
			pages.Remove(page);
		}

		public void ClearPages()
		{
			pages.Clear();
		}

		/// <summary>
		/// Each call must be paired with EndUpdate; the return value is the new depth.
		/// </summary>
		public int BeginUpdate()
		{
			updateCount++;
			return updateCount;
		}

		public int EndUpdate()
		{
			this.updateCount--;
			// Only the outermost EndUpdate triggers the full relayout and repaint.
			if (this.updateCount == 0)
				RelayoutAll();
			return updateCount;
		}

		public void InvalidatePage(PageItem page)
		{
			// Uses a non-rebuild layout, so it runs even inside an update.
			RelayoutFromPage(page, false);
		}

		public void InvalidatePageRegion(PageItem page)
		{
			if (updateCount == 0)
			{
				if (page != null)
					((PaintSurface)host).Invalidate(((PageView)page).PrintArea);
				else
					((PaintSurface)host).Invalidate();
			}
		}

		public void RelayoutFromPage(PageItem page, bool rebuild)
		{
			this.LayoutPages(page.PageIndex, int.MaxValue, rebuild);
		}

		public void RelayoutAll()
		{
			this.LayoutPages(0, int.MaxValue, true);
			this.InvalidatePageRegion((PageItem)null);
		}

		public PageItem AddNewPage()
		{
			PageItem page = new PageView(this);
			AddPage(page);
			return page;
		}

		public int PageIndexAtCoordinates(int x, int y)
		{
			// x is ignored. A miss above the first page gives 0, and any other miss gives the last
			// index, which is -1 for an empty list.
			int index = pages.BinarySearch(y, verticalComparer);
			if (index >= 0)
				return index;
			if (PageCount() > 0)
			{
				if (y < ((PageView)GetPage(0)).PrintArea.Top)
					return 0;
			}
			return PageCount() - 1;
		}

		public int PageIndexAtPoint(Point point)
		{
			return this.PageIndexAtCoordinates(point.X, point.Y);
		}

		public int NearestPageIndexAt(int x, int y)
		{
			// A miss below zero gives 0, and any other miss gives the last index.
			int index = this.pages.BinarySearch(y, this.indexComparer);
			if (index >= 0)
				return index;
			if (y < 0)
				return 0;
			return this.PageCount() - 1;
		}

		public int NearestPageIndexAtPoint(Point point)
		{
			return NearestPageIndexAt(point.X, point.Y);
		}

		public int GetCurrentPageIndex()
		{
			// -1 without a host; the Get* wrappers below turn that into page 0.
			if (host == null)
				return -1;
			return this.NearestPageIndexAtPoint(this.host.GetView().GetPointFromPoint(this.host.GetCaretPosition()));
		}

		/// <summary>
		/// All Get* lookups go through GetOrCreatePage, so they create a page when the list is
		/// empty.
		/// </summary>
		public PageItem GetNearestPage(int x, int y)
		{
			return this.GetOrCreatePage(NearestPageIndexAt(x, y));
		}

		public PageItem GetNearestPageAtPoint(Point point)
		{
			return this.GetOrCreatePage(this.NearestPageIndexAtPoint(point));
		}

		public PageItem GetCurrentPage()
		{
			return this.GetOrCreatePage(this.GetCurrentPageIndex());
		}

		public PageItem GetPageAtCoordinates(int x, int y)
		{
			return this.GetOrCreatePage(this.PageIndexAtCoordinates(x, y));
		}

		public PageItem GetPageAtPoint(Point point)
		{
			return this.GetOrCreatePage(PageIndexAtPoint(point));
		}

		public void RaiseTextRequested(ref string text)
		{
			if (textRequested == null)
				return;
			TextEventArgs2 args = new TextEventArgs2(text);
			this.textRequested((this), args);
			// A handler replaces the text by setting IsHandled; its Tag becomes the new text.
			if (args.IsHandled)
				text = args.Tag;
		}

		public void ResetBars()
		{
			if (leftBar != null)
				leftBar.EndDrag();
			if (topBar != null)
				topBar.EndDrag();
		}

		/// <summary>
		/// Each Reset method restores the same default that the matching HasCustom method compares
		/// against.
		/// </summary>
		public void ResetLayoutMode()
		{
			this.SetLayoutMode(VelneNo.Editor.LayoutMode.Normal);
		}

		public void ResetPaperColor()
		{
			this.SetPaperColor(Defaults.DarkFaceColor);
		}

		public void ResetBorderColor()
		{
			this.SetBorderColor(Defaults.FrameColor);
		}

		public void ResetPageGap()
		{
			this.SetShowGaps(true);
		}

		public void ResetBorderStyle()
		{
			this.SetBorderStyle(RulerUnits.Standard);
		}

		public void ResetBarOptions()
		{
			this.SetBarOptions(Defaults.DefaultFillFlags);
		}

		public void ResetVisibleBars()
		{
			this.SetVisibleBars(RulerBars.None);
		}

		public void ResetBarBackColor()
		{
			this.SetBarBackColor(Defaults.PaleBlueColor);
		}

		public void ResetBarForeColor()
		{
			this.SetBarForeColor(Defaults.BlueTintColor);
		}

		public bool HasCustomPaperColor()
		{
			return this.paperColor != Defaults.DarkFaceColor;
		}

		public bool HasCustomBorderColor()
		{
			return this.borderColor != Defaults.FrameColor;
		}

		public bool HasCustomBarOptions()
		{
			return this.barOptions != Defaults.DefaultFillFlags;
		}

		/// <summary>
		/// Compares the first page's paper kind with the document-level kind; it creates a first
		/// page if none exists.
		/// </summary>
		public bool HasCustomPaperKind()
		{
			return this.PaperKind() != this.PaperKindSetting();
		}

		public bool HasCustomBarBackColor()
		{
			return this.BarBackColor() != Defaults.PaleBlueColor;
		}

		public bool HasCustomBarForeColor()
		{
			return this.BarForeColor() != Defaults.BlueTintColor;
		}

		protected internal EditorHost2 Host()
		{
			return host;
		}

		protected internal Size PageSize()
		{
			return pageSize;
		}

		protected internal Margins PageMargins()
		{
			return pageMargins;
		}

		protected internal bool Landscape()
		{
			return landscape;
		}

		protected internal PaperKind PaperKindSetting()
		{
			return paperKind;
		}

		protected internal Size DefaultSize()
		{
			return displayResolution;
		}

		public PageItem GetPage(int index)
		{
			return pages[index] as PageItem;
		}

		/// <summary>
		/// Assigning the same page again does nothing; otherwise the page is attached to this list
		/// and all pages are relaid out.
		/// </summary>
		public void SetPage(int index, PageItem page)
		{
			if (pages[index] == page)
				return;
			pages[index] = page;
			((PageView)page).Document = this;
			RelayoutAll();
		}

		public LayoutMode LayoutMode()
		{
			return layoutMode;
		}

		/// <summary>
		/// Pages receive settings before the reset layout, and the ruler style follows because
		/// PageMarkers depends on the mode.
		/// </summary>
		public void SetLayoutMode(LayoutMode mode)
		{
			if (layoutMode == mode)
				return;
			layoutMode = mode;
			this.ApplyPageSettingsToPages();
			this.ResetLayout();
			this.ApplyBarStyle();
		}

		public PageItem FirstPage()
		{
			if (PageCount() == 0)
				AddNewPage();
			return GetPage(0);
		}

		public void AddToFirstPage(PageItem page)
		{
			FirstPage().CopyFrom(page);
		}

		public bool ShowGaps()
		{
			return showGaps;
		}

		public void SetShowGaps(bool value)
		{
			if (showGaps == value)
				return;
			showGaps = value;
			RelayoutAll();
		}

		public Color PaperColor()
		{
			return paperColor;
		}

		public void SetPaperColor(Color color)
		{
			if (paperColor == color)
				return;
			paperColor = color;
			((PaintSurface)host).Invalidate();
		}

		public Color BorderColor()
		{
			return borderColor;
		}

		public void SetBorderColor(Color color)
		{
			if (borderColor == color)
				return;
			borderColor = color;
			((PaintSurface)host).Invalidate();
		}

		/// <summary>
		/// With a client width of 794 and a header height of 20, this gives 794 + 2*20 = 834.
		/// </summary>
		public int PageWidth()
		{
			return (FirstPage().ClientArea.Width + (FirstPage().HeaderHeight * 2));
		}

		public int TotalHeight()
		{
			// With no pages, FirstPage creates one to measure.
			PageItem lastPage = PageCount() > 0 ? GetPage(PageCount() - 1) : FirstPage();
			return lastPage.Origin.Y + lastPage.ClientArea.Height + lastPage.FooterHeight;
		}

		/// <summary>
		/// Reads from whichever ruler exists without creating one; the setter below creates both.
		/// </summary>
		public Color BarBackColor()
		{
			if (leftBar != null)
				return leftBar.BackColor;
			if (topBar != null)
				return topBar.BackColor;
			return Defaults.PaleBlueColor;
		}

		public void SetBarBackColor(Color color)
		{
			LeftBar().BackColor = color;
			TopBar().BackColor = color;
		}

		public Color BarForeColor()
		{
			if (leftBar != null)
				return leftBar.GetRulerColor();
			if (topBar != null)
				return topBar.GetRulerColor();
			return Defaults.BlueTintColor;
		}

		public void SetBarForeColor(Color color)
		{
			LeftBar().SetRulerColor(color);
			TopBar().SetRulerColor(color);
		}

		public IRulerSettings LeftBar()
		{
			if (leftBar == null)
			{
				// Created hidden, behind sibling controls, spanning the text width and anchored to
				// stretch horizontally, with marker changes routed to OnBarChanged.
				leftBar = new RulerControl();
				leftBar.Visible = false;
				leftBar.Parent = (SyntaxEditor)host;
				((RulerControl)leftBar).SendToBack();
				leftBar.Location = new Point(0, 0);
				leftBar.Width = host.GetTextBounds().Width;
				((RulerControl)leftBar).Anchor = AnchorStyles.Left | AnchorStyles.Right | AnchorStyles.Top;
				leftBar.AddActivated(new EventHandler(this.OnBarChanged));
				ApplyBarStyle();
			}
			return leftBar;
		}

		public IRulerSettings TopBar()
		{
			if (topBar == null)
			{
				// Same setup as the horizontal ruler, but vertical and anchored to stretch
				// vertically.
				topBar = new RulerControl();
				topBar.SetIsVertical(true);
				topBar.Visible = false;
				topBar.Parent = (SyntaxEditor)host;
				((RulerControl)topBar).SendToBack();
				topBar.AddActivated(new EventHandler(this.OnBarChanged));
				topBar.Location = new Point(0, 0);
				topBar.Height = host.GetTextBounds().Height;
				((RulerControl)topBar).Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Top;
				ApplyBarStyle();
			}
			return topBar;
		}

		public RulerUnits BorderStyle()
		{
			return borderStyle;
		}

		public void SetBorderStyle(RulerUnits style)
		{
			if (borderStyle == style)
				return;
			borderStyle = style;
			if (leftBar != null)
				leftBar.SetUnit(style);
			if (topBar != null)
				topBar.SetUnit(style);
		}

		public ControlSplit BarOptions()
		{
			return barOptions;
		}

		/// <summary>
		/// Rulers receive options as given, so their PageMarkers bit follows options until
		/// ApplyBarStyle runs again.
		/// </summary>
		public void SetBarOptions(ControlSplit options)
		{
			if (barOptions == options)
				return;
			barOptions = options;
			if (leftBar != null)
				leftBar.SetOptions(options);
			if (topBar != null)
				topBar.SetOptions(options);
		}

		public RulerBars VisibleBars()
		{
			return visibleBars;
		}

		public void SetVisibleBars(RulerBars bars)
		{
			if (visibleBars == bars)
				return;
			visibleBars = bars;
			// Requested rulers are created if needed and shown; unrequested ones are hidden only
			// if they exist.
			if ((visibleBars & RulerBars.Horizontal) != 0)
				LeftBar().Visible = true;
			else if (leftBar != null)
				leftBar.Visible = false;
			if ((visibleBars & RulerBars.Vertical) != 0)
				TopBar().Visible = true;
			else if (topBar != null)
				topBar.Visible = false;
			LayoutBars();
			// With any ruler now visible, this reset also loads the printer defaults if they are
			// still pending.
			this.ResetLayout();
		}

		public int PageCount()
		{
			return this.pages.Count;
		}

		public System.Collections.IList PageList()
		{
			return pages;
		}

		public PaperKind PaperKind()
		{
			// Read from the first page, not from the document-level field.
			return this.FirstPage().PaperKind;
		}

		/// <summary>
		/// Needs printerSettings set. If no printer paper size matches kind, size stays empty and
		/// nothing changes; otherwise every page gets the kind and size, with one relayout at the
		/// end.
		/// </summary>
		public void SetPaperKind(PaperKind kind)
		{
			LoadDefaultPageSettings(true);
			Size size = new Size(0, 0);
			foreach (PaperSize paperSize in printerSettings.PaperSizes)
			{
				if (paperSize.Kind == kind)
				{
					size = new Size(paperSize.Width, paperSize.Height);
					break;
				}
			}
			if (size.IsEmpty)
				return;
			this.BeginUpdate();
			try
			{
				foreach (PageItem page in this)
				{
					page.PaperKind = kind;
					page.PaperSize = size;
				}
			}
			finally
			{
				this.EndUpdate();
			}
		}

		public bool IsSelectingAll()
		{
			return selectingAll;
		}

		public void SetSelectingAll(bool value)
		{
			this.selectingAll = value;
		}

		public bool DeferredRefresh()
		{
			return deferredRefresh;
		}

		public void SetDeferredRefresh(bool value)
		{
			if (deferredRefresh == value)
				return;
			deferredRefresh = value;
			// Only an actual change makes the host update its styles.
			if (host != null)
				((SyntaxEditor)host).UpdateStyles();
		}

		/// <summary>
		/// Synchronized locks on this instance for the delegate combine and remove.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddLayoutChanged(TextRequestedEventHandler handler)
		{
			this.textRequested = (TextRequestedEventHandler)System.Delegate.Combine(this.textRequested, handler);
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveLayoutChanged(TextRequestedEventHandler handler)
		{
			this.textRequested = (TextRequestedEventHandler)System.Delegate.Remove(this.textRequested, handler);
		}

		public object CreateState()
		{
			return new EditorOptionsBinder(this);
		}

		/// <summary>
		/// Expects an object produced by CreateState.
		/// </summary>
		public void RestoreState(object state)
		{
			((EditorOptionsBinder)state).Attach(this);
		}
		/// <summary>
		/// Сравнивает вертикальное положение страницы с заданной координатой с целью поиска страницы по координате.
		/// </summary>
		private class VerticalPageComparer : IComparer
		{
			#region IComparer Method(s)
			/// <summary>
			/// x is a page and y an int. The result is 0 when Top &lt;= y &lt; Bottom; with a
			/// PrintArea of 100 to 1200, y = 50 gives 1, y = 600 gives 0 and y = 1200 gives -1.
			/// </summary>
			public int Compare(object x, object y)
			{
				Rectangle area = ((PageView)x).PrintArea;
				int value = (int)y;
				if (area.Top > value)
					return 1;
				if (area.Bottom <= value)
					return -1;
				return 0;
			}
			#endregion

			public VerticalPageComparer()
			{
			}
		}

		private class PageIndexComparer : IComparer
		{
			#region IComparer Method(s)
			/// <summary>
			/// Both ends are inclusive; with Gap 62 and Scale 123, values 62 and 123 give 0 and 124
			/// gives -1.
			/// </summary>
			public int Compare(object x, object y)
			{
				int first = ((PageView)x).Gap;
				int value = (int)y;
				if (first > value)
					return 1;
				if (((PageView)x).Scale < value)
					return -1;
				return 0;
			}
			#endregion

			public PageIndexComparer()
			{
			}
		}
	}
}

/*
 * Keeps the ordered list of pages for a document host, lays them out top to bottom by giving each
 * page a run of buffer lines and a screen position, and paints them. Page setup (size, paper kind,
 * margins, orientation) comes either from printer settings or from a default scaled by screen
 * metrics, and is pushed onto the pages. BeginUpdate and EndUpdate keep a nesting counter. When
 * EndUpdate brings it back to zero, ForceLayout lays out every page and invalidates the host. Two
 * comparers let a binary search find a page by vertical pixel or by line number, and the Get
 * lookups grow the list when the index they find is past its end. Rulers are created lazily as
 * child controls of the host, placed from the page under the cursor, and their moved events apply
 * a value to a range of pages.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

using VelneNo.Common;

namespace VelneNo.Editor
{
	/// <summary>
	/// List order is layout order. AddPage hands each new page the count taken before the add,
	/// which equals the position Add returns.
	/// </summary>
	[DefaultMember("Item")]
	internal class PageCollection : dx, IEnumerable
	{
		/// <summary>
		/// Null after the parameterless constructor. UpdateRulers, IsRedrawRequired,
		/// GetCurrentPageIndex, ResetLayout, OnRulerMoved and SetIsBusy check for this before
		/// touching the host.
		/// </summary>
		private Document host;
		private ArrayList pages;
		/// <summary>
		/// Nesting depth of BeginUpdate/EndUpdate. LayoutPages also raises it while it runs. While
		/// it is above zero, InvalidateView and FindPaperSize do nothing and a top-level
		/// LayoutPages call returns at once.
		/// </summary>
		private int updateCount;
		/// <summary>
		/// Used by FindPageIndexAtY to binary search by vertical pixel position, so pages must stay
		/// sorted by Top.
		/// </summary>
		private IComparer yComparer;
		/// <summary>
		/// Used by FindPageIndexByRange to binary search by line number, so page line ranges must
		/// stay ascending.
		/// </summary>
		private IComparer indexComparer;
		/// <summary>
		/// ColorScheme.c turns on horizontal page offsets, the page gap and the desktop fill below
		/// the last page.
		/// </summary>
		private ColorScheme viewMode;
		private PrinterSettings printerSettings;
		private Size pageSize;
		private bool landscape;
		private PaperKind paperKind;
		private ar leftRuler;
		private ar topRuler;
		private CursorState layoutFlags;
		private cw paintStyle;
		private cv rulerFlags;
		private bool isLoading;
		private bool isBusy;
		/// <summary>
		/// One-shot latch: once set, ApplyDefaultPageSettings never reloads from the printer again.
		/// </summary>
		private bool pageSettingsLoaded;
		private Size screenSize;
		private SyntaxNode textRequested;
		private bool showPageGap = true;
		private Color desktopColor = EditorConstants.a3;
		private Color borderColor = EditorConstants.a4;
		/// <summary>
		/// Overwritten at once by ResetPageSettings in the constructor.
		/// </summary>
		private Margins margins = new Margins(EditorConstants.b8, EditorConstants.b8, EditorConstants.b8, EditorConstants.b8);

		// Methods
		public PageCollection()
		{
			this.pages = new ArrayList();
			this.yComparer = new PageYComparer();
			this.indexComparer = new PageIndexComparer();
			this.paintStyle = cw.b;
			this.layoutFlags = EditorConstants.p;
			// Must come before ResetPageSettings, which scales the default page size from
			// screenSize.
			this.screenSize = this.GetDefaultScreenSize();
			this.ResetPageSettings();
		}

		public PageCollection(Document A_0) : this()
		{
			this.host = A_0;
		}

		[Description("Returns an enumerator that can iterate through a collection.")]
		public IEnumerator GetEnumerator()
		{
			return this.pages.GetEnumerator();
		}

		private Size GetDefaultScreenSize()
		{
			return PageSizing.e();
		}

		protected internal void ResetPageSettings()
		{
			// Integer division truncates. A screen size of (96, 96) gives (827*96/100,
			// 1169*96/100) = (793, 1122), and (100, 100) gives (827, 1169).
			this.pageSize = new Size(827 * this.screenSize.Width / 100, 1169 * this.screenSize.Height / 100);
			this.paperKind = PaperKind.Custom;
			this.margins = new Margins(100, 100, 100, 100);
			this.landscape = false;
		}

		protected internal void ApplyPageSettingsToPages()
		{
			// Only pages whose azw() returns true take the settings. The whole loop runs inside
			// one update, so EndUpdate lays out once at the end.
			if (this.GetPageCount() > 0)
			{
				this.BeginUpdate();
				try
				{
					for (int i = 0; i < this.GetPageCount(); i++)
					{
						BatchCommand page = (BatchCommand) this.GetPage(i);
						if (page.azw())
						{
							page.aza(this.margins);
							page.azc(this.paperKind);
							page.ay8(this.pageSize);
							page.aze(this.landscape);
						}
					}
				}
				finally
				{
					this.EndUpdate();
				}
			}
		}

		protected internal void LoadPageSettings(PageSettings A_0, bool A_1)
		{
			try
			{
				// When A_1 is false, A_0 is ignored and the defaults are restored.
				if (A_1)
				{
					PaperSize paperSize = A_0.PaperSize;
					this.pageSize = new Size(paperSize.Width, paperSize.Height);
					this.paperKind = paperSize.Kind;
					this.margins = A_0.Margins;
					this.landscape = A_0.Landscape;
				}
				else
				{
					this.ResetPageSettings();
				}
			}
			catch
			{
				// Any exception while reading the page settings also falls back to the defaults,
				// so the fields are never left half-loaded from a failed read.
				this.ResetPageSettings();
			}
		}

		protected internal void SetPrinterSettings(PrinterSettings A_0)
		{
			this.printerSettings = A_0;
			// Stores the printer but loads the defaults. The printer's own values are applied
			// later by ApplyDefaultPageSettings.
			this.LoadPageSettings(A_0.DefaultPageSettings, false);
		}

		protected internal void RefreshPageSettings()
		{
			this.ApplyDefaultPageSettings(false);
		}

		protected internal void ApplyDefaultPageSettings(bool A_0)
		{
			if (!this.pageSettingsLoaded)
			{
				if (this.printerSettings != null)
				{
					// Loads only when the caller forces it, the view mode is non-zero, or any
					// ruler flag is set.
					if ((A_0 || this.GetViewMode() != 0) || this.rulerFlags != 0)
					{
						this.LoadPageSettings(this.printerSettings.DefaultPageSettings, true);
						this.pageSettingsLoaded = true;
					}
				}
			}
		}

		protected internal void FindPaperSize(PaperKind A_0, ref Size A_1)
		{
			// A_1 is left untouched during an update, without printer settings, or when no paper
			// size of that kind is listed. Only the first match is used, and only a match
			// refreshes the host view.
			if ((this.updateCount == 0) && (this.printerSettings != null))
			{
				foreach (PaperSize size in this.printerSettings.PaperSizes)
				{
					if (size.Kind == A_0)
					{
						A_1 = new Size(size.Width, size.Height);
						this.RefreshHostView();
						break;
					}
				}
			}
		}

		protected internal Page GetOrCreatePage(int A_0)
		{
			if (this.GetPageCount() == 0)
			{
				this.AddNewPage();
			}
			// Negative indexes clamp to 0. GetCurrentPageIndex returns -1 without a host, and that
			// ends up here as page 0.
			if (A_0 < 0)
			{
				A_0 = 0;
			}
			// The first-page check above guarantees count >= 2 after each add, so GetPageCount() -
			// 2 is the page just before the new one. Example: one page and A_0 = 2 adds page 1
			// with ay2(page 0), then page 2 with ay2(page 1).
			while (A_0 >= this.GetPageCount())
			{
				this.AddNewPage().ay2((BatchCommand) this.GetPage(this.GetPageCount() - 2));
			}
			return (this.GetPage(A_0) as Page);
		}

		protected internal void UpdateRulers()
		{
			if ((this.host == null) || (this.rulerFlags == 0))
			{
				return;
			}
			// The page is chosen from the cursor position mapped through the buffer, and it may be
			// created if the search lands past the end.
			BatchCommand page = this.GetPageAtPoint(this.host.GetBuffer().MapFromPoint(this.host.GetCursorPosition()));
			if (page != null)
			{
				Rectangle bounds = page.azo();
				Rectangle clientBounds = page.azp();
				if ((this.rulerFlags & cv.b) != 0)
				{
					ar ruler = this.GetLeftRuler();
					// Extents are made relative to the ruler's own Left/Top, so the ruler gets
					// them in its own coordinates. The cv.b ruler takes the horizontal extents and
					// the cv.c ruler the vertical ones.
					ruler.aae(bounds.Left - ruler.Left);
					ruler.aag(bounds.Width);
					ruler.aaa(clientBounds.Left - ruler.Left);
					ruler.aac(clientBounds.Width);
					ruler.z8(this.host.GetMetrics().r());
					ruler.Update();
				}
				if ((this.rulerFlags & cv.c) != 0)
				{
					ar ruler = this.GetTopRuler();
					ruler.aae(bounds.Top - ruler.Top);
					ruler.aag(bounds.Height);
					ruler.aaa(clientBounds.Top - ruler.Top);
					ruler.aac(clientBounds.Height);
					ruler.z8(this.host.GetMetrics().r());
					ruler.Update();
				}
			}
		}

		protected internal void LayoutPages(int A_0, int A_1, bool A_2)
		{
			// A_2 marks a top-level pass. While another pass or an update is in progress, such a
			// call is dropped, and the outer EndUpdate or pass covers it.
			if ((this.updateCount > 0) && A_2)
			{
				return;
			}
			this.updateCount++;
			try
			{
				// A_0 is the first page to lay out and A_1 the last. A_1 = int.MaxValue means "to
				// the end of the buffer".
				int num = Math.Max(A_0, 0);
				int num2 = this.host.GetBuffer().TotalLineCount();
				int y = 0;
				bool flag = this.viewMode == ColorScheme.c;
				bool flag2 = this.showPageGap ? flag : false;
				int num3 = 0;
				// When starting mid-list, both the line cursor and the pixel offset continue from
				// the previous page: its ay5() + 1 and its ay3(true).Bottom.
				if (num > 0)
				{
					Page page1 = this.GetPage(num - 1) as Page;
					Rectangle rectangle1 = page1.ay3(true);
					num3 = rectangle1.Bottom;
					y = page1.ay5() + 1;
				}
				if (A_2)
				{
					// Called only on top-level passes, with the first line this pass lays out.
					this.host.TryUndoAt(y, int.MaxValue);
				}
				int num4 = this.host.GetMetrics().s();
				// num2 == 0 lets an empty buffer still lay out. The y >= num2 check below then
				// stops after exactly one page.
				while (((y < num2) || (num2 == 0)) && (num <= A_1))
				{
					Page page2 = this.GetOrCreatePage(num);
					page2.e(y);
					int num7 = (num4 <= 0) ? 1 : (page2.azp().Height / num4);
					num7 = Math.Max(num7, 1);
					page2.f((y + num7) - 1);
					int num8 = ((this.rulerFlags & cv.c) != 0) ? EditorConstants.cy : 0;
					// The cv.c flag shifts every page right by EditorConstants.cy. The cv.b flag
					// shifts only the first page down by the same amount.
					int num9 = ((num == 0) && ((this.rulerFlags & cv.b) != 0)) ? EditorConstants.cy : 0;
					// The vertical gap is azh() on every page when the gap is shown in mode c.
					// Otherwise the first page alone gets 4 pixels in mode c, and no gap outside
					// mode c.
					page2.a(new Point((flag ? page2.azf() : 0) + num8, ((num3 + (flag2 ? page2.azh() : ((num == 0) && flag) ? 4 : 0)) + num9)));
					// num9 is added again here, so the running offset carries the first page's
					// ruler shift into all later pages.
					num3 += page2.ay3(true).Height + num9;
					y += num7;
					if (y >= num2)
					{
						break;
					}
					num++;
				}
				// Only a full pass over a buffer whose IsAtEnd() is true trims the pages after the
				// last one used, so stale trailing pages survive partial passes.
				if ((A_1 == int.MaxValue) && ((SpanLineCollection) this.host.GetBuffer()).IsAtEnd())
				{
					for (int i = this.GetPageCount() - 1; i > num; i--)
					{
						this.pages.RemoveAt(i);
					}
				}
				if (A_2)
				{
					this.UpdateRulers();
				}
			}
			finally
			{
				this.updateCount--;
			}
		}

		protected virtual void OnRulerMoved(object A_0, EventArgs A_1)
		{
			if ((this.host != null) && (A_0 is ar))
			{
				int num;
				int num2;
				// While loading, the change applies to every page.
				if (this.GetIsLoading())
				{
					num = 0;
					num2 = this.GetPageCount() - 1;
				}
				else if (this.host.GetSelectionManager().akq())
				{
					// With akq() true, only the page under the cursor changes.
					num = num2 = this.FindPageIndexByPoint(this.host.GetBuffer().MapFromPoint(this.host.GetCursorPosition()));
				}
				else
				{
					// Otherwise, the range runs from the page of the selection rectangle's start
					// to the page of its end.
					Rectangle rectangle = this.host.GetSelectionManager().akx();
					num = this.FindPageIndexByPoint(this.host.GetBuffer().MapFromPoint(rectangle.Location));
					num2 = this.FindPageIndexByPoint(this.host.GetBuffer().MapToPoint(rectangle.Right, rectangle.Bottom));
				}
				this.BeginUpdate();
				try
				{
					ar ruler = A_0 as ar;
					ConnectionContext context = ((ItemEventArgs) A_1).a as ConnectionContext;
					// Math.Max guards the -1 that the search returns on an empty list.
					for (int i = Math.Max(num, 0); i <= num2; i++)
					{
						Page page = this.GetPage(i) as Page;
						// One of four setters is picked by ruler.aan() and by whether context.d()
						// is 0. Each receives context.b().
						if (ruler.aan())
						{
							if (context.d() == 0)
							{
								page.c(context.b());
							}
							else
							{
								page.d(context.b());
							}
						}
						else if (context.d() == 0)
						{
							page.a(context.b());
						}
						else
						{
							page.b(context.b());
						}
					}
					((SyntaxEditor) this.host).j();
				}
				finally
				{
					// Ends the batch, so all changed pages are laid out in one pass.
					this.EndUpdate();
				}
			}
		}

		protected internal void LayoutRulers()
		{
			Rectangle clientRect = this.host.ClientRectangle;
			// With both rulers, each starts past the other's thickness, so they don't overlap in
			// the corner, and each takes the rest of the client extent.
			if (((this.rulerFlags & cv.b) != 0) && ((this.rulerFlags & cv.c) != 0))
			{
				this.GetTopRuler().Top = this.GetLeftRuler().Height;
				this.GetTopRuler().Height = clientRect.Height - this.GetTopRuler().Top;
				this.GetLeftRuler().Left = this.GetTopRuler().Width;
				this.GetLeftRuler().Width = clientRect.Width - this.GetLeftRuler().Left;
			}
			else if ((this.rulerFlags & cv.b) != 0)
			{
				this.GetLeftRuler().Left = 0;
				this.GetLeftRuler().Width = clientRect.Width;
			}
			else if ((this.rulerFlags & cv.c) != 0)
			{
				this.GetTopRuler().Top = 0;
				this.GetTopRuler().Height = clientRect.Height;
			}
		}

		protected internal bool IsRedrawRequired(bool A_0)
		{
			// True when A_0 is set and the collection is busy, or whenever the host is in printing
			// mode. PaintPages uses it to skip the desktop fill.
			return ((A_0 && this.isBusy) || ((this.host != null) && this.host.IsPrintingMode()));
		}

		protected void RefreshHostView()
		{
			((IFeatureChecker) ((SyntaxEditor) this.host).GetScrollPosition()).g();
		}

		protected void ResetLayout()
		{
			// Page settings are refreshed first so the full layout that follows uses them, and
			// only then is the view invalidated and refreshed.
			this.RefreshPageSettings();
			this.ForceLayout();
			this.InvalidateView(null);
			if (this.host != null)
			{
				((SyntaxEditor) this.host).j();
				this.RefreshHostView();
			}
		}

		protected void UpdateRulerFlags()
		{
			if (this.leftRuler != null)
			{
				// The CursorState.c bit is set on a ruler only when both the view mode is c and
				// layoutFlags carries c. Otherwise it is cleared, and the ruler's other bits are
				// kept.
				if ((this.viewMode == ColorScheme.c) && ((this.layoutFlags & CursorState.c) != 0))
				{
					ar ruler = this.leftRuler;
					ruler.aai(ruler.aah() | CursorState.c);
				}
				else
				{
					ar ruler = this.leftRuler;
					ruler.aai(ruler.aah() & ~CursorState.c);
				}
			}
			if (this.topRuler != null)
			{
				if ((this.viewMode == ColorScheme.c) && ((this.layoutFlags & CursorState.c) != 0))
				{
					ar ruler = this.topRuler;
					ruler.aai(ruler.aah() | CursorState.c);
				}
				else
				{
					ar ruler = this.topRuler;
					ruler.aai(ruler.aah() & ~CursorState.c);
				}
			}
		}

		public void ApplyPageSettings(System.Drawing.Printing.PageSettings A_0)
		{
			this.LoadPageSettings(A_0, true);
		}

		public void PaintPages(GraphicsContext A_0, Rectangle A_1)
		{
			if (this.GetPageCount() != 0)
			{
				int num = 0;
				// Painting starts at the page containing the clip's top edge, clamped to 0.
				int num2 = Math.Max(this.FindPageIndexAtPoint(A_1.Location), 0);
				while (num2 < this.GetPageCount())
				{
					BatchCommand page = (BatchCommand) this.GetPage(num2);
					page.ayx(A_0);
					// num estimates where the next page begins. The method returns as soon as that
					// reaches the clip bottom.
					num = page.azo().Bottom + 1;
					if (this.showPageGap)
					{
						num += 2;
					}
					if (num < A_1.Bottom)
					{
						num2++;
						continue;
					}
					return;
				}
				// When the pages run out before the clip bottom, the rest is filled with the
				// desktop color. Example: last page Bottom 1000 with the gap shown gives num =
				// 1003, so a clip bottom of 1200 fills 197 pixels.
				if (this.viewMode == ColorScheme.c && (num < A_1.Bottom && (!this.IsRedrawRequired(true))))
				{
					Rectangle rect22 = new Rectangle(A_1.Left, num, A_1.Width, A_1.Bottom - num);
					Color color = A_0.g();
					A_0.h(this.GetDesktopColor());
					try
					{
						A_0.q9(rect22);
					}
					finally
					{
						// The previous color is restored even if the fill throws.
						A_0.h(color);
					}
				}
			}
		}

		public int AddPage(BatchCommand A_0)
		{
			((Page) A_0).a(this);
			((Page) A_0).g(this.GetPageCount());
			return this.pages.Add(A_0);
		}

		public void RemovePage(BatchCommand A_0)
		{
			((Page) A_0).a((PageCollection) null);
			// The pages after it keep whatever they were given when added. Nothing is renumbered
			// or laid out here.
			this.pages.Remove(A_0);
		}

		public void ClearPages()
		{
			// Pages are neither detached nor laid out again.
			this.pages.Clear();
		}

		public int BeginUpdate()
		{
			this.updateCount += 1;
			return this.updateCount;
		}

		public int EndUpdate()
		{
			// Calls must pair with BeginUpdate. Reaching zero forces a full layout and repaint.
			this.updateCount -= 1;
			if (this.updateCount == 0)
			{
				this.ForceLayout();
			}
			return this.updateCount;
		}

		public void InvalidatePage(BatchCommand A_0)
		{
			this.LayoutFromPage(A_0, false);
		}

		public void InvalidateView(BatchCommand A_0)
		{
			// Ignored during updates. A null page invalidates the whole control, otherwise only
			// that page's n() rectangle.
			if (this.updateCount == 0)
			{
				if (A_0 != null)
				{
					((ViewControl) this.host).Invalidate(((Page) A_0).n());
				}
				else
				{
					((ViewControl) this.host).Invalidate();
				}
			}
		}

		public void LayoutFromPage(BatchCommand A_0, bool A_1)
		{
			// Lays out from the page's ay6() to the end of the buffer.
			this.LayoutPages(A_0.ay6(), 2147483647, A_1);
		}

		public void ForceLayout()
		{
			this.LayoutPages(0, 2147483647, true);
			this.InvalidateView(null);
		}

		public BatchCommand AddNewPage()
		{
			BatchCommand page = new Page(this);
			this.AddPage(page);
			return page;
		}

		public int FindPageIndexAtY(int A_0, int A_1)
		{
			// A_0 is unused. On a miss, the result is 0 when the point is above the first page,
			// and the last index otherwise (-1 when empty). Example: pages at 0–999 and 1003–2002
			// with y = 1001 give the last index.
			int index = this.pages.BinarySearch(A_1, this.yComparer);
			if (index < 0 && this.GetPageCount() > 0 && ((Page) this.GetPage(0)).n().Top > A_1)
			{
				index = 0;
			}
			else if (index < 0)
			{
				index = this.GetPageCount() - 1;
			}
			return index;
		}

		public int FindPageIndexAtPoint(Point A_0)
		{
			return this.FindPageIndexAtY(A_0.X, A_0.Y);
		}

		public int FindPageIndexByRange(int A_0, int A_1)
		{
			int result = this.pages.BinarySearch(A_1, this.indexComparer);
			// A_0 is unused. A miss maps a negative line to 0 and anything else to the last index.
			return (result >= 0) ? result : ((A_1 < 0) ? 0 : (this.GetPageCount() - 1));
		}

		public int FindPageIndexByPoint(Point A_0)
		{
			// Only the point's Y is searched, as a line number.
			return this.FindPageIndexByRange(A_0.X, A_0.Y);
		}

		public int GetCurrentPageIndex()
		{
			return (this.host == null) ? -1 : this.FindPageIndexByPoint(this.host.GetBuffer().MapFromPoint(this.host.GetCursorPosition()));
		}

		public BatchCommand GetPageByRange(int A_0, int A_1)
		{
			// These Get variants never return null for a search result: an index past the end, or
			// -1 on an empty list, creates the needed pages.
			return this.GetOrCreatePage(this.FindPageIndexByRange(A_0, A_1));
		}

		public BatchCommand GetPageAtPoint(Point A_0)
		{
			return this.GetOrCreatePage(this.FindPageIndexByPoint(A_0));
		}

		public BatchCommand GetCurrentPage()
		{
			return this.GetOrCreatePage(this.GetCurrentPageIndex());
		}

		public BatchCommand GetPageAtY(int A_0, int A_1)
		{
			return this.GetOrCreatePage(this.FindPageIndexAtY(A_0, A_1));
		}

		public BatchCommand GetPageAtPosition(Point A_0)
		{
			return this.GetOrCreatePage(this.FindPageIndexAtPoint(A_0));
		}

		public void RequestText(ref string A_0)
		{
			if (this.textRequested != null)
			{
				TextEventArgs args = new TextEventArgs(A_0);
				this.textRequested(this, args);
				// The text is replaced only when a handler set args.c, in which case args.b is
				// copied back.
				if (args.c)
				{
					A_0 = args.b;
				}
			}
		}

		public void RefreshRulers()
		{
			if (this.leftRuler != null)
			{
				this.leftRuler.z3();
			}
			if (this.topRuler != null)
			{
				this.topRuler.z3();
			}
		}

		public void UseNormalViewMode()
		{
			this.SetViewMode(ColorScheme.a);
		}

		public void ResetDesktopColor()
		{
			this.SetDesktopColor(EditorConstants.a3);
		}

		public void ResetBorderColor()
		{
			this.SetBorderColor(EditorConstants.a4);
		}

		public void EnablePageGap()
		{
			this.SetShowPageGap(true);
		}

		public void ResetPaintStyle()
		{
			this.SetPaintStyle(cw.b);
		}

		public void ResetLayoutFlags()
		{
			this.SetLayoutFlags(EditorConstants.p);
		}

		public void ResetRulerFlags()
		{
			this.SetRulerFlags(cv.a);
		}

		public void ResetRulerBackColor()
		{
			this.SetRulerBackColor(EditorConstants.ax);
		}

		public void ResetRulerForeColor()
		{
			this.SetRulerForeColor(EditorConstants.ay);
		}

		public bool HasDesktopColor()
		{
			// Each Has method reports whether the value differs from the default its matching
			// Reset method restores.
			return this.desktopColor != EditorConstants.a3;
		}

		public bool HasBorderColor()
		{
			return this.borderColor != EditorConstants.a4;
		}

		public bool HasLayoutFlags()
		{
			return this.layoutFlags != EditorConstants.p;
		}

		public bool HasCustomPaperKind()
		{
			// Compares the first page's own paper kind with the collection's stored one.
			return this.GetFirstPaperKind() != this.GetPaperKind();
		}

		public bool HasRulerBackColor()
		{
			return this.GetRulerBackColor() != EditorConstants.ax;
		}

		public bool HasRulerForeColor()
		{
			return this.GetRulerForeColor() != EditorConstants.ay;
		}

		protected internal Document GetHost()
		{
			return this.host;
		}

		protected internal Size GetPageSize()
		{
			return this.pageSize;
		}

		protected internal Margins GetMargins()
		{
			return this.margins;
		}

		protected internal bool GetLandscape()
		{
			return this.landscape;
		}

		protected internal PaperKind GetPaperKind()
		{
			return this.paperKind;
		}

		protected internal Size GetScreenSize()
		{
			return this.screenSize;
		}

		public dw GetPage(int A_0)
		{
			return (this.pages[A_0] as BatchCommand);
		}

		public void SetPage(int A_0, BatchCommand A_1)
		{
			// Assigning the same object does nothing. Otherwise the page is attached to this
			// collection and a full layout follows.
			if (this.pages[A_0] != A_1)
			{
				this.pages[A_0] = A_1;
				((Page) A_1).a(this);
				this.ForceLayout();
			}
		}

		public ColorScheme GetViewMode()
		{
			return this.viewMode;
		}

		public void SetViewMode(ColorScheme A_0)
		{
			if (this.viewMode != A_0)
			{
				// Settings reach the pages before ResetLayout so the new layout uses them, and the
				// ruler bits are synced last.
				this.viewMode = A_0;
				this.ApplyPageSettingsToPages();
				this.ResetLayout();
				this.UpdateRulerFlags();
			}
		}

		public BatchCommand GetFirstPage()
		{
			if (this.GetPageCount() == 0)
			{
				// Creates a page when the list is empty, so callers always get page 0.
				this.AddNewPage();
			}
			return (BatchCommand) this.GetPage(0);
		}

		public void SetFirstPage(BatchCommand A_0)
		{
			this.GetFirstPage().ay2(A_0);
		}

		public bool GetShowPageGap()
		{
			return this.showPageGap;
		}

		public void SetShowPageGap(bool A_0)
		{
			if (this.showPageGap != A_0)
			{
				this.showPageGap = A_0;
				this.ForceLayout();
			}
		}

		public Color GetDesktopColor()
		{
			return this.desktopColor;
		}

		public void SetDesktopColor(Color A_0)
		{
			if (this.desktopColor != A_0)
			{
				this.desktopColor = A_0;
				((ViewControl) this.host).Invalidate();
			}
		}

		public Color GetBorderColor()
		{
			return this.borderColor;
		}

		public void SetBorderColor(Color A_0)
		{
			if (this.borderColor != A_0)
			{
				this.borderColor = A_0;
				((ViewControl) this.host).Invalidate();
			}
		}

		public int GetContentWidth()
		{
			// The first page's azo() width plus azf() on both sides.
			return this.GetFirstPage().azo().Width + this.GetFirstPage().azf() * 2;
		}

		public int GetContentHeight()
		{
			// Uses the last page. When the list is empty, GetFirstPage creates one.
			BatchCommand page = (this.GetPageCount() > 0) ? (BatchCommand) this.GetPage(this.GetPageCount() - 1) : this.GetFirstPage();
			return page.azn().Y + page.azo().Height + page.azh();
		}

		public Color GetRulerBackColor()
		{
			// Reading prefers the left ruler, then the top one, then the default, and never
			// creates a ruler. The setters below create both.
			if (this.leftRuler != null)
			{
				return this.leftRuler.BackColor;
			}
			if (this.topRuler != null)
			{
				return this.topRuler.BackColor;
			}
			return EditorConstants.ax;
		}

		public void SetRulerBackColor(Color A_0)
		{
			this.GetLeftRuler().BackColor = A_0;
			this.GetTopRuler().BackColor = A_0;
		}

		public Color GetRulerForeColor()
		{
			if (this.leftRuler != null)
			{
				return this.leftRuler.aal();
			}
			if (this.topRuler != null)
			{
				return this.topRuler.aal();
			}
			return EditorConstants.ay;
		}

		public void SetRulerForeColor(Color A_0)
		{
			this.GetLeftRuler().aam(A_0);
			this.GetTopRuler().aam(A_0);
		}

		public ar GetLeftRuler()
		{
			if (this.leftRuler == null)
			{
				// Created hidden and sent behind the host's other children. It listens through
				// OnRulerMoved and then takes the current CursorState.c bit.
				this.leftRuler = new @as();
				this.leftRuler.Visible = false;
				this.leftRuler.Parent = (SyntaxEditor) this.host;
				((@as) this.leftRuler).SendToBack();
				this.leftRuler.Location = new Point(0, 0);
				this.leftRuler.Width = this.host.GetTextBounds().Width;
				((@as) this.leftRuler).Anchor = (AnchorStyles.Top | AnchorStyles.Right | AnchorStyles.Left);
				this.leftRuler.aaq(new EventHandler(this.OnRulerMoved));
				this.UpdateRulerFlags();
			}
			return this.leftRuler;
		}

		public ar GetTopRuler()
		{
			if (this.topRuler == null)
			{
				this.topRuler = new @as();
				// Differs from the left ruler by aao(true), a height taken from the text bounds,
				// and anchoring to the left side instead of the top.
				this.topRuler.aao(true);
				this.topRuler.Visible = false;
				this.topRuler.Parent = (SyntaxEditor) this.host;
				((@as) this.topRuler).SendToBack();
				this.topRuler.aaq(new EventHandler(this.OnRulerMoved));
				this.topRuler.Location = new Point(0, 0);
				this.topRuler.Height = this.host.GetTextBounds().Height;
				((@as) this.topRuler).Anchor = (AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left);
				this.UpdateRulerFlags();
			}
			return this.topRuler;
		}

		public cw GetPaintStyle()
		{
			return this.paintStyle;
		}

		public void SetPaintStyle(cw A_0)
		{
			if (this.paintStyle != A_0)
			{
				this.paintStyle = A_0;
				// Only rulers that already exist receive the style.
				if (this.leftRuler != null)
				{
					this.leftRuler.aak(A_0);
				}
				if (this.topRuler != null)
				{
					this.topRuler.aak(A_0);
				}
			}
		}

		public CursorState GetLayoutFlags()
		{
			return this.layoutFlags;
		}

		public void SetLayoutFlags(CursorState A_0)
		{
			if (this.layoutFlags != A_0)
			{
				this.layoutFlags = A_0;
				// The whole value is forwarded to existing rulers.
				if (this.leftRuler != null)
				{
					this.leftRuler.aai(A_0);
				}
				if (this.topRuler != null)
				{
					this.topRuler.aai(A_0);
				}
			}
		}

		public cv GetRulerFlags()
		{
			return this.rulerFlags;
		}

		public void SetRulerFlags(cv A_0)
		{
			if (this.rulerFlags != A_0)
			{
				this.rulerFlags = A_0;
				// Shows requested rulers, creating them if needed, and hides the others without
				// creating them, before re-laying out rulers and pages.
				if ((this.rulerFlags & cv.b) != 0)
				{
					this.GetLeftRuler().Visible = true;
				}
				else if (this.leftRuler != null)
				{
					this.leftRuler.Visible = false;
				}
				if ((this.rulerFlags & cv.c) != 0)
				{
					this.GetTopRuler().Visible = true;
				}
				else if (this.topRuler != null)
				{
					this.topRuler.Visible = false;
				}
				this.LayoutRulers();
				this.ResetLayout();
			}
		}

		public int GetPageCount()
		{
			return this.pages.Count;
		}

		public IList GetPageList()
		{
			return this.pages;
		}

		public PaperKind GetFirstPaperKind()
		{
			return this.GetFirstPage().azb();
		}

		public void SetPaperKind(PaperKind A_0)
		{
			// Loads printer defaults once. printerSettings must have been set, since its paper
			// list is read directly.
			this.ApplyDefaultPageSettings(true);
			Size size = new Size(0, 0);
			foreach (PaperSize paperSize in this.printerSettings.PaperSizes)
			{
				if (paperSize.Kind == A_0)
				{
					size = new Size(paperSize.Width, paperSize.Height);
					break;
				}
			}
			// An unknown kind leaves the size empty, and then nothing changes. Otherwise every
			// page gets the kind and size inside one update.
			if (!size.IsEmpty)
			{
				this.BeginUpdate();
				try
				{
					foreach (BatchCommand page in this)
					{
						page.azc(A_0);
						page.ay8(size);
					}
				}
				finally
				{
					this.EndUpdate();
				}
			}
		}

		public bool GetIsLoading()
		{
			return this.isLoading;
		}

		public void SetIsLoading(bool A_0)
		{
			this.isLoading = A_0;
		}

		public bool GetIsBusy()
		{
			return this.isBusy;
		}

		public void SetIsBusy(bool A_0)
		{
			if (this.isBusy != A_0)
			{
				this.isBusy = A_0;
				// The host is notified only on a real change.
				if (this.host != null)
				{
					((SyntaxEditor) this.host).aj();
				}
			}
		}

		/// <summary>
		/// Synchronized locks this instance, so the read-combine-write of the handler chain can't
		/// interleave with another add or remove.
		/// </summary>
		[MethodImpl(MethodImplOptions.Synchronized)]
		public void AddTextRequested(SyntaxNode A_0)
		{
			SyntaxNode handler = this.textRequested;
			handler = (SyntaxNode) Delegate.Combine(handler, A_0);
			this.textRequested = handler;
		}

		[MethodImpl(MethodImplOptions.Synchronized)]
		public void RemoveTextRequested(SyntaxNode A_0)
		{
			SyntaxNode handler = this.textRequested;
			handler = (SyntaxNode) Delegate.Remove(handler, A_0);
			this.textRequested = handler;
		}

		/// <summary>
		/// The returned object is meant only for RestoreState, which casts it back to PageState.
		/// </summary>
		public object SaveState()
		{
			return new PageState(this);
		}

		public void RestoreState(object A_0)
		{
			((PageState) A_0).a(this);
		}

		private class PageYComparer : IComparer
		{
			// Methods
			public int Compare(object x, object y)
			{
				Rectangle rectangle = ((Page) x).n();
				int num = (int) y;
				// Returns 1 when the page starts below y, 0 when Top <= y < Bottom, and -1
				// otherwise. Example: Top 1003, Bottom 2003 and y = 1500 give 0.
				return ((rectangle.Top > num) ? 1 : ((rectangle.Bottom > num) ? 0 : -1));
			}
		}

		private class PageIndexComparer : IComparer
		{
			// Methods
			public int Compare(object x, object y)
			{
				Page page = (Page) x;
				int num = (int) y;
				// Lines from ay4() to ay5() inclusive match, with ay5() being the value
				// LayoutPages reads as a page's last line.
				return ((page.ay4() > num) ? 1 : ((page.ay5() >= num) ? 0 : -1));
			}
		}
	}
}

/*
 * Lets status bar items shrink when the bar is too narrow, and adds two docking-view hooks. Before
 * each layout pass, StatusBarControlViewInfo measures every visible link at full width, orders the
 * StatusItemLink ones by shorten priority and index, and assigns shortened widths until the links
 * fit. StatusLinkViewInfo then reads a link's shortened width back while sizing, narrowing both
 * the link and its caption, and trims the caption with an ellipsis; ShortenableStatusBar installs
 * that control when docked. SplitterResizingListener and TabbedViewActivationController call into
 * a dE5s view after a splitter drop and before a document is activated.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Controls;
using DevExpress.XtraBars.InternalItems;
using DevExpress.XtraBars.ViewInfo;

namespace fE2I
{
	/// <summary>
	/// Statuses can be shorten when space in status bar doesn't enough
	/// </summary>
	class StatusLinkViewInfo : BarStaticLinkViewInfo
	{
		/// <summary>
		/// Caption and link widths recorded on the last unshortened pass; CalcCaptionSize uses
		/// their difference to keep the padding around the caption fixed when the link is
		/// shortened.
		/// </summary>
		int fullCaptionWidth;
		int fullLinkWidth;

		public StatusLinkViewInfo(BarDrawParameters parameters, BarItemLink link)
			: base(parameters, link)
		{
		}

		StringFormat captionFormat = null;
		public override StringFormat LinkCaptionStringFormat
		{
			get
			{
				if (captionFormat == null)
				{
					// Cloned once so the ellipsis trimming does not change the format returned by
					// the base class.
					captionFormat = (StringFormat)base.LinkCaptionStringFormat.Clone();
					captionFormat.Trimming = StringTrimming.EllipsisCharacter;
				}
				return captionFormat;
			}
		}

		StatusItemLink GetStatusLink()
		{
			return Link as StatusItemLink;
		}

		protected override Size CalcLinkHorizontalSize(DevExpress.Utils.Drawing.GraphicsCache cache, object obj)
		{
			// A shortened width above zero is set only by the bar's pre-calculation for the layout
			// it starts; otherwise the full width is stored for CalcCaptionSize.
			Size size = base.CalcLinkHorizontalSize(cache, obj);
			if (GetStatusLink().GetShortenedWidth() > 0) // when in calc size process
			{
				size.Width = GetStatusLink().GetShortenedWidth();
			}
			else
			{
				fullLinkWidth = size.Width;
			}
			return size;
		}

		protected override Size CalcLinkVerticalSize(DevExpress.Utils.Drawing.GraphicsCache cache, object obj)
		{
			if (IsDrawVerticalRotated)
			{
				throw new NotImplementedException("StatusItem in VerticalBar is not imp-lemented");
			}
			return base.CalcLinkVerticalSize(cache, obj);
		}

		protected override Size CalcCaptionSize(GraphicsCache graphicsCache)
		{
			Size size = base.CalcCaptionSize(graphicsCache);
			if (GetStatusLink().GetShortenedWidth() > 0) // when in calc size process
			{
				// Shrinks the caption by the same amount as the link: with shortened 70, full link
				// 120 and full caption 100, the caption gets 50.
				size.Width = GetStatusLink().GetShortenedWidth() + fullCaptionWidth - fullLinkWidth;
			}
			else
			{
				fullCaptionWidth = size.Width;
			}
			return size;
		}
	}

	class StatusItemLink : BarStaticItemLink
	{
		/// <summary>
		/// Links with lower priority are shortened first; the default puts a link last.
		/// </summary>
		short shortenPriority = short.MaxValue;
		int index;
		int fullWidth;
		int shortenedWidth;
		/// <summary>
		/// Width a link keeps after shortening; SetMinWidth raises values below 10 to 10.
		/// </summary>
		short minWidth = 35;

		public StatusItemLink(BarItemLinkReadOnlyCollection links, BarItem item, object data)
			: base(links, item, data, true)
		{
		}

		public short GetShortenPriority()
		{
			return shortenPriority;
		}

		public void SetShortenPriority(short value)
		{
			shortenPriority = value;
		}

		public short GetMinWidth()
		{
			return minWidth;
		}

		public void SetMinWidth(short value)
		{
			minWidth = System.Math.Max(value, (short)10);
		}

		/// <summary>
		/// Orders by priority, then index: priority 1 at index 3 gives 32770, which sorts before
		/// any priority-2 link while indexes stay below 32767. The default priority gives 32767 *
		/// 32767 plus the index, which still fits in an int.
		/// </summary>
		internal int GetSortKey()
		{
			return GetShortenPriority() * 32767 + GetIndex();
		}

		internal int GetIndex()
		{
			return index;
		}

		internal void SetIndex(int value)
		{
			index = value;
		}

		internal int GetFullWidth()
		{
			return fullWidth;
		}

		internal void SetFullWidth(int value)
		{
			fullWidth = value;
		}

		internal int GetShortenedWidth()
		{
			return shortenedWidth;
		}

		internal void SetShortenedWidth(int value)
		{
			// Zero means not shortened; StatusBarControlViewInfo resets it to zero before each
			// measurement.
			shortenedWidth = value;
		}
	}

	class ShortenableStatusBar : Bar
	{
		/// <summary>
		/// The first base call docks the bar with its default control; after the control is
		/// replaced with StatusBarControl, the second call applies the docking to the new one.
		/// </summary>
		protected override void ApplyDocking(BarDockInfo dockInfo)
		{
			base.ApplyDocking(dockInfo);
			this.BarControl = new StatusBarControl(base.Manager, this);
			base.ApplyDocking(dockInfo);
		}

		class StatusBarControl : DockedBarControl
		{
			public StatusBarControl(BarManager manager, Bar bar)
				: base(manager, bar)
			{
			}

			protected override CustomViewInfo CreateViewInfo()
			{
				return new StatusBarControlViewInfo(Manager, Manager.GetController().PaintStyle.DrawParameters, this);
			}

			// Статусы сортируемые по GetSortKey удлиняются, и при малом размере все их части можно сократить
			// выравнивание происходит от начала строки, тем самым создаётся ilusion, что GetSortKey итемы, будут выровнены по правому краю от делимитера |.

			class StatusBarControlViewInfo : DevExpress.XtraBars.ViewInfo.SkinDockedBarControlViewInfo
			{
				// si149707
				private Wintellect.PowerCollections.OrderedSet<StatusItemLink> shortenableLinks = new Wintellect.PowerCollections.OrderedSet<StatusItemLink>(delegate(StatusItemLink x, StatusItemLink y) { return x.GetSortKey() - y.GetSortKey(); });

				public StatusBarControlViewInfo(BarManager manager, BarDrawParameters parameters, CustomControl control)
					: base(manager, parameters, control)
				{
				}

				/// <summary>
				/// Shortened widths are reset first so CalcLinkSize below measures every link at
				/// full width. When maxWidth is positive, indents, the quick customization button,
				/// link widths and separators are subtracted from it; a negative result means links
				/// are shortened in sort-key order, each by up to its full width minus its minimum,
				/// until the deficit is gone. The base layout then picks up the new widths through
				/// StatusLinkViewInfo.
				/// </summary>
				protected override System.Collections.ArrayList PreCalcMultiLineSize(DevExpress.Utils.Drawing.GraphicsCache cache, object obj, int maxWidth, ref int value)
				{
					ClearHash();
					// si149707

					shortenableLinks.ForEach(delegate(StatusItemLink link) // ?LINKS CLEANING (BUG FIX) si149704
					{
						link.SetShortenedWidth(0);
					});
					shortenableLinks.Clear();

					if (maxWidth > 0)
					{
						int availableWidth = maxWidth - (this.CalcIndent(BarIndent.Horizontal) + this.CalcIndent(BarIndent.AfterBarName) + this.CalcIndent(BarIndent.BeforeImage) + this.CalcIndent(BarIndent.AfterCaption));

						bool hasCustomizationLink = this.ReallyVisibleLinks.Count > 0 && ReallyVisibleLinks[ReallyVisibleLinks.Count - 1] is BarQBarCustomizationItemLink;
						if (IsAllowQuickCustomization(obj) | hasCustomizationLink)
						{
							availableWidth -= DrawParameters.Constants.BarQuickButtonWidth;
						}

						int remainingWidth = availableWidth;
						StatusItemLink statusLink;

						// CALC LINKS MIN WIDTH
						foreach (BarItemLink link in this.ReallyVisibleLinks)
						{
							int linkWidth = this.CalcLinkSize(link, cache, obj).Width;

							// si149707
							if ((statusLink = link as StatusItemLink) != null)
							{
								// The set treats links with equal sort keys as one item, so a link
								// whose key collides with one already added takes its position in
								// Links as its index before it is added.
								if (shortenableLinks.Contains(statusLink))
								{
									statusLink.SetIndex(statusLink.Links.IndexOf(statusLink));
								}

								shortenableLinks.Add(statusLink);
								statusLink.SetFullWidth(linkWidth); // si149707
							}

							remainingWidth -= linkWidth;
							if (link.BeginGroup)
							{
								remainingWidth -= DrawParameters.Constants.BarSeparatorWidth;
							}
						}

						if (remainingWidth < 0)
						{
							foreach (StatusItemLink shortenable in shortenableLinks)
							{
								// Example: a deficit of 50 and a link of full width 120 with
								// minimum 35 shrinks it by 50 to 70 and stops; with full width 60
								// only 25 can go, and the remaining deficit of 25 passes to the
								// next link.
								int shrink = System.Math.Max(0, System.Math.Min(shortenable.GetFullWidth() - shortenable.GetMinWidth(), -remainingWidth));
								shortenable.SetShortenedWidth(shortenable.GetFullWidth() - shrink);

								remainingWidth += shrink;
								if (remainingWidth >= 0)
								{
									break;
								}
							}
						}
					}
					return base.PreCalcMultiLineSize(cache, obj, maxWidth, ref value);
				}
			}
		}
	}

	class SplitterResizingListener : DevExpress.XtraBars.Docking2010.Dragging.DocumentManagerUIViewResizingListener
	{
		/// <summary>
		/// After the base drop handling, a dragged splitter that has an owner makes that owner,
		/// cast to dE5s, run DE5z().
		/// </summary>
		public override void OnDrop(Point point, DevExpress.XtraBars.Docking2010.DragEngine.ILayoutElement element)
		{
			base.OnDrop(point, element);

			DevExpress.XtraBars.Docking2010.FreeLayoutEngine.Elements.ISplitterInfo splitter = GetSplitter(element);

			if (splitter != null && ((DevExpress.XtraBars.Docking2010.Views.IBaseElementInfo)splitter).Owner != null)
			{
				(((DevExpress.XtraBars.Docking2010.Views.IBaseElementInfo)splitter).Owner as dE5s).DE5z();
			}
		}

		private static DevExpress.XtraBars.Docking2010.FreeLayoutEngine.Elements.ISplitterInfo GetSplitter(DevExpress.XtraBars.Docking2010.DragEngine.ILayoutElement element)
		{
			return ((DevExpress.XtraBars.Docking2010.Dragging.IDocumentLayoutElement)element).GetElementInfo() as DevExpress.XtraBars.Docking2010.FreeLayoutEngine.Elements.ISplitterInfo;
		}
	}

	class TabbedViewActivationController : DevExpress.XtraBars.Docking2010.Views.Tabbed.TabbedViewController
	{
		public TabbedViewActivationController(dE5s view) : base(view) { }

		/// <summary>
		/// wELu is called on the dE5s view before the base controller activates the document.
		/// </summary>
		public override bool Activate(DevExpress.XtraBars.Docking2010.Views.BaseDocument document)
		{
			((dE5s)base.View).wELu(document);
			return base.Activate(document);
		}
	}
}

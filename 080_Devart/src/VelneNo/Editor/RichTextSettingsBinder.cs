/*
 * Keeps scroll and pane settings for a RichTextScrollManager, storing them in fields while
 * detached and forwarding them once attached. The scalar settings follow the usual getter and
 * setter pattern, but the two pane lists are copied rather than shared. The binder owns two
 * NotifyingItemList instances with no owner; Refresh copies the manager's horizontal and vertical
 * pane lists into them, and Attach copies them back into the manager's lists with ReplaceAll. Each
 * copy makes new snippets, so edits to the binder's lists reach the manager only through a later
 * Attach or set.
 */
using System.Security;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class RichTextSettingsBinder
	{
		private RichTextScrollManager scrollManager;

		private int horizontalOffset;

		private int verticalOffset;

		private RichTextBoxScrollBars scrollBars = RichTextBoxScrollBars.Both;

		/// <summary>
		/// Backs the manager's fallback extent and defaults to Defaults.MaxByteValue; scroll bars
		/// default to Both.
		/// </summary>
		private int zoomFactor = Defaults.MaxByteValue;

		private cn range = Defaults.DefaultScrollFlags;

		/// <summary>
		/// Created with a null owner, so filling these lists makes no BeginUpdate, EndUpdate or
		/// CommitUpdate calls.
		/// </summary>
		private NotifyingItemList primaryItems = new NotifyingItemList(null);

		private NotifyingItemList secondaryItems = new NotifyingItemList(null);

		public RichTextSettingsBinder()
		{
		}

		public RichTextSettingsBinder(RichTextScrollManager scrollManager)
			: this()
		{
			this.scrollManager = scrollManager;
		}

		public virtual void Refresh()
		{
			if (scrollManager != null)
			{
				horizontalOffset = this.HorizontalOffset();
				verticalOffset = this.VerticalOffset();
				scrollBars = this.ScrollBars();
				zoomFactor = this.ZoomFactor();
				range = this.Range();
				// Copying rather than assigning keeps the binder's lists separate from the
				// manager's live ones.
				primaryItems.ReplaceAll(this.PrimaryItems());
				secondaryItems.ReplaceAll(this.SecondaryItems());
			}
		}

		public virtual void Attach(RichTextScrollManager scrollManager)
		{
			// Setting the manager first makes the setters forward; the two list setters then skip
			// their self-copy, because the argument is the binder's own list, and only fill the
			// manager's lists.
			this.scrollManager = scrollManager;
			this.SetHorizontalOffset(horizontalOffset);
			this.SetVerticalOffset(verticalOffset);
			this.SetScrollBars(scrollBars);
			this.SetZoomFactor(zoomFactor);
			this.SetRange(range);
			this.SetPrimaryItems(primaryItems);
			this.SetSecondaryItems(secondaryItems);
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int HorizontalOffset()
		{
			if (scrollManager == null)
			{
				return horizontalOffset;
			}
			return scrollManager.GetHorizontalOffset();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetHorizontalOffset(int value)
		{
			horizontalOffset = value;
			if (scrollManager != null)
			{
				scrollManager.SetHorizontalOffset(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int VerticalOffset()
		{
			if (scrollManager == null)
			{
				return verticalOffset;
			}
			return scrollManager.GetVerticalOffset();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetVerticalOffset(int value)
		{
			verticalOffset = value;
			if (scrollManager != null)
			{
				scrollManager.SetVerticalOffset(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RichTextBoxScrollBars ScrollBars()
		{
			if (scrollManager == null)
			{
				return scrollBars;
			}
			return scrollManager.GetScrollBars();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetScrollBars(RichTextBoxScrollBars value)
		{
			scrollBars = value;
			if (scrollManager != null)
			{
				scrollManager.SetScrollBars(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public int ZoomFactor()
		{
			if (scrollManager == null)
			{
				return zoomFactor;
			}
			return scrollManager.GetFallbackExtent();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetZoomFactor(int value)
		{
			zoomFactor = value;
			if (scrollManager != null)
			{
				scrollManager.SetFallbackExtent(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public cn Range()
		{
			if (scrollManager == null)
			{
				// Detached, this returns the stored range, which starts as the default flags.
				return range;
			}
			return scrollManager.GetFlags();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetRange(cn value)
		{
			range = value;
			if (scrollManager != null)
			{
				scrollManager.SetFlags(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public NotifyingItemList PrimaryItems()
		{
			if (scrollManager == null)
			{
				return primaryItems;
			}
			// When attached this returns the manager's live list, so changes made to it act on the
			// manager directly.
			return scrollManager.HorizontalPaneList();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetPrimaryItems(NotifyingItemList value)
		{
			// Copying a list into itself would empty it, because ReplaceAll clears before it
			// copies, so the self-copy is skipped.
			if (primaryItems != value)
			{
				primaryItems.ReplaceAll(value);
			}
			if (scrollManager != null)
			{
				// The manager's list gets its own copy as well, so both lists hold the same items
				// as separate snippets.
				scrollManager.HorizontalPaneList().ReplaceAll(value);
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public NotifyingItemList SecondaryItems()
		{
			if (scrollManager == null)
			{
				return secondaryItems;
			}
			return scrollManager.VerticalPaneList();
		}

		[System.Runtime.CompilerServices.SpecialName]
		public void SetSecondaryItems(NotifyingItemList value)
		{
			if (secondaryItems != value)
			{
				secondaryItems.ReplaceAll(value);
			}
			if (scrollManager != null)
			{
				scrollManager.VerticalPaneList().ReplaceAll(value);
			}
		}
	}
}

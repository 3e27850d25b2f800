/*
 * Keeps the flags and four colors that style a marked editor line, plus an optional fixed line
 * number, and repaints the host editor when they change. Each setter ignores an unchanged value
 * and otherwise calls Refresh, which invalidates the whole host unless a BeginUpdate/EndUpdate
 * batch is open; CopyFrom batches its five assignments into one repaint. Changing the active line
 * repaints only the old and new line.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal class EditorStyle : LineMarkerOptions
	{
		private MarkerFlags FStyleFlags;
		/// <summary>
		/// Depth of open BeginUpdate calls; Refresh does nothing while it is above zero.
		/// </summary>
		private int FChangeCount;
		private EditorHost2 FHost;
		private Color FTextColor = Defaults.ScrollBarColor;
		private Color FHighlightColor = Color.Empty;
		private Color FBorderColor = Defaults.ControlTextColor;
		private Color FShadowColor = Defaults.MarginColor;
		/// <summary>
		/// Fixed line to mark; -1 means none, and IsLineSelected then follows the caret.
		/// </summary>
		private int FLineNumber = -1;

		public EditorStyle()
		{
		}

		public EditorStyle(EditorHost2 host)
			: this()
		{
			FHost = host;
		}

		private void InvalidateActiveLine()
		{
			if (FHost != null && FLineNumber >= 0)
			{
				Region rect = ((SyntaxEditor)FHost).RectToView(new Rectangle(0, FLineNumber, int.MaxValue, FLineNumber));
				if (rect != null)
				{
					((SyntaxEditor)FHost).Invalidate(rect, false);
					rect.Dispose();
				}
			}
		}

		/// <summary>
		/// Calls must pair with EndUpdate; pairs may nest and only the outermost EndUpdate
		/// repaints.
		/// </summary>
		protected internal void BeginUpdate()
		{
			FChangeCount++;
		}

		protected internal void EndUpdate()
		{
			FChangeCount--;
			if (FChangeCount == 0)
			{
				Refresh();
			}
		}

		protected internal void Refresh()
		{
			if (FChangeCount == 0 && FHost != null)
			{
				((PaintSurface)FHost).Invalidate();
			}
		}

		protected internal bool IsLineSelected(int a_row, bool right)
		{
			if (FHost != null && ((FStyleFlags & MarkerFlags.Visible) != 0 || FLineNumber >= 0) && ((right && FHost.GetDisplayLines().PointToDisplayPoint(FLineNumber >= 0 ? new Point(0, FLineNumber) : FHost.GetCaretPosition()).Y == a_row) || (!right && (FLineNumber >= 0 ? FLineNumber : FHost.GetCaretPosition().Y) == a_row)))
			{
				if ((FStyleFlags & MarkerFlags.FocusedOnly) != 0)
				{
					return FHost.Focused;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// ActiveLine is not copied, so the fixed line is kept.
		/// </summary>
		public void CopyFrom(LineMarkerOptions source)
		{
			BeginUpdate();
			try
			{
				StyleFlags = source.StyleFlags;
				HighlightColor = source.HighlightColor;
				TextColor = source.TextColor;
				BorderColor = source.BorderColor;
				ShadowColor = source.ShadowColor;
			}
			finally
			{
				EndUpdate();
			}
		}

		public bool IsFocusActive()
		{
			if (FHost != null && (FStyleFlags & MarkerFlags.Visible) != 0)
			{
				if ((FStyleFlags & MarkerFlags.FocusedOnly) != 0)
				{
					return FHost.Focused;
				}
				return true;
			}
			return false;
		}

		public bool IsSelectionVisible()
		{
			if ((FStyleFlags & MarkerFlags.Visible) != 0)
			{
				return (FStyleFlags & MarkerFlags.FocusedOnly) != 0;
			}
			return false;
		}

		public void SelectLine(int a_linenumber)
		{
			ActiveLine = a_linenumber;
		}

		public void ClearActiveLine()
		{
			ActiveLine = -1;
		}

		public virtual void ResetTextColor()
		{
			TextColor = Defaults.ScrollBarColor;
		}

		public virtual void ResetHighlightColor()
		{
			HighlightColor = Color.Empty;
		}

		public virtual void ResetBorderColor()
		{
			BorderColor = Defaults.ControlTextColor;
		}

		public virtual void ResetShadowColor()
		{
			ShadowColor = Defaults.MarginColor;
		}

		public virtual void ResetStyleFlags()
		{
			StyleFlags = MarkerFlags.None;
		}

		/// <summary>
		/// Each Has method reports whether the value differs from the default that its Reset method
		/// restores.
		/// </summary>
		public bool HasTextColor()
		{
			return FTextColor != Defaults.ScrollBarColor;
		}

		public bool HasHighlightColor()
		{
			return FHighlightColor != Color.Empty;
		}

		public bool HasBorderColor()
		{
			return FBorderColor != Defaults.ControlTextColor;
		}

		public bool HasShadowColor()
		{
			return FShadowColor != Defaults.MarginColor;
		}

		protected internal int ActiveLine
		{
			get
			{
				return FLineNumber;
			}
			set
			{
				// The old and new line are both invalidated, so the mark is erased where it was
				// and drawn where it goes.
				if (FLineNumber != value)
				{
					InvalidateActiveLine();
					FLineNumber = value;
					InvalidateActiveLine();
				}
			}
		}

		public MarkerFlags StyleFlags
		{
			get
			{
				return FStyleFlags;
			}
			set
			{
				if (FStyleFlags != value)
				{
					FStyleFlags = value;
					Refresh();
				}
			}
		}

		public Color TextColor
		{
			get
			{
				return FTextColor;
			}
			set
			{
				if (FTextColor != value)
				{
					FTextColor = value;
					Refresh();
				}
			}
		}

		public Color HighlightColor
		{
			get
			{
				return FHighlightColor;
			}
			set
			{
				if (FHighlightColor != value)
				{
					FHighlightColor = value;
					Refresh();
				}
			}
		}

		public Color BorderColor
		{
			get
			{
				return FBorderColor;
			}
			set
			{
				if (FBorderColor != value)
				{
					FBorderColor = value;
					Refresh();
				}
			}
		}

		public Color ShadowColor
		{
			get
			{
				return FShadowColor;
			}
			set
			{
				if (FShadowColor != value)
				{
					FShadowColor = value;
					Refresh();
				}
			}
		}

		public object CreateState()
		{
			return new StyleBinder(this);
		}

		/// <summary>
		/// The object must be a StyleBinder, as CreateState returns; another type throws
		/// InvalidCastException.
		/// </summary>
		public void RestoreState(object o)
		{
			((StyleBinder)o).Attach(this);
		}
	}
}

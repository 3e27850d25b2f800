/*
 * Holds the owner's ruler and guide settings: two pens, a column width, tab stops and several
 * display flags, each with a getter, a setter and usually a reset. Setters that affect display
 * call Refresh or Invalidate2, which repaint the owner unless a Suspend/Resume bracket is open, so
 * CopyFrom can change many values with one repaint. DrawGuide, MoveGuide and SetSuppressed track
 * one vertical guide at guideX/guideY, where -1 means none is drawn. Snapshot and Restore hand the
 * settings to and from a RulerState.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal partial class RulerOptions : RulerBase
	{
		private Pen linePen;
		private Pen dotPen;
		private bool showBorder;
		private bool showGuides;
		private bool showOutline;
		private bool suppressed;
		private EditorHost2 owner;

		private int columnWidth = Defaults.DefaultRulerWidth;
		private int[] tabStops = new int[] {Defaults.DefaultTabStop};
		private int updateCount = 0;
		private bool hideRuler;
		private int guideX = -1;
		private int guideY = -1;

		public RulerOptions()
		{
			linePen = new Pen(Defaults.RulerColor, 1);
			dotPen = new Pen(Defaults.RulerDotColor, 1);
			dotPen.DashStyle = DashStyle.Dot;
		}

		public RulerOptions(EditorHost2 owner) : this()
		{
			this.owner = owner;
		}

		/// <summary>
		/// The finalizer disposes whichever pens are current at that time, including pens handed in
		/// through SetLinePen or SetDotPen.
		/// </summary>
		~RulerOptions()
		{
			linePen.Dispose();
			dotPen.Dispose();
		}

		protected internal void Suspend()
		{
			updateCount++;
		}

		/// <summary>
		/// Suspend and Resume must be paired. The final Resume brings the count back to 0 and
		/// performs one Refresh(true), while an unpaired Resume leaves the count below zero and
		/// blocks every repaint until it climbs back to 0.
		/// </summary>
		protected internal void Resume()
		{
			updateCount--;
			if (updateCount == 0)
				this.Refresh(true);
		}

		protected internal void Refresh(bool rewrap)
		{
			if (updateCount == 0 && this.owner != null)
			{
				((PaintSurface) this.owner).Invalidate();
				// Word wrap is cleared only when the caller asks for it and both owner checks
				// pass. Invalidate2 passes false, so pen and flag changes repaint without
				// rewrapping.
				if (rewrap && this.owner.al1() && this.owner.al3())
					this.owner.ClearWordWrap();
			}
		}

		protected internal void Invalidate2()
		{
			this.Refresh(false);
		}

		protected internal void DrawGuide(int x, int y, bool erase)
		{
			// The position is stored before any check, so a later erase targets it even when no
			// page was found here.
			guideX = x;
			this.guideY = y;
			if (this.owner != null)
			{
				SyntaxEditor editor = (SyntaxEditor) (object) this.owner;
				PageItem page;
				Rectangle bounds;
				if (editor.apj().ayd() == LayoutMode.c)
				{
					page = editor.apj().axz(x, y);
					if (page == null)
						return;
					bounds = page.aw7();
				}
				else
				{
					bounds = editor.GetTextBounds();
				}

				// Erasing invalidates a one-pixel-wide column over the page or text bounds so that
				// the next paint removes the line. Drawing goes straight through CreateGraphics,
				// outside the paint cycle, so the line disappears at the next repaint.
				if (erase)
				{
					editor.Invalidate(new Rectangle(x, bounds.Top, 1, bounds.Height));
				}
				else
				{
					Graphics graphics = editor.CreateGraphics();
					try
					{
						graphics.DrawLine(linePen, x, bounds.Top, x, bounds.Bottom - 1);
					}
					finally
					{
						graphics.Dispose();
					}
				}
			}
		}

		protected internal int NextTabStop(int position)
		{
			int count = tabStops.Length;
			if (count == 0)
				return Defaults.DefaultTabStop;
			// Past the last stop, further stops repeat at the spacing of the last two stops, or of
			// the single stop. With {16}, position 20 gives delta 4, step 16 and 16 + (0 + 1) * 16
			// = 32; with {4, 10}, position 12 gives step 6 and 16. Equal last two stops give a
			// step of 0, and the division throws.
			int delta = position - tabStops[count - 1];
			int step = 0;
			if (delta >= 0)
			{
				if (count == 1)
					step = tabStops[0];
				else step = tabStops[count - 1] - tabStops[count - 2];
				return tabStops[count - 1] + (delta/step + 1)*step;
			}

			step = 0;
			// Position is below the last stop here, so the scan ends at the first stop greater
			// than it; with {4, 10}, position 5 returns 10. This depends on the stops being
			// ascending.
			for (; position >= tabStops[step]; step++)
			{
			}

			return tabStops[step];
		}

		public void CopyFrom(RulerBase source)
		{
			// Suspending defers the repaints of the individual setters, and Resume in the finally
			// block performs one refresh even if a copy step throws.
			this.Suspend();
			try
			{
				GetLinePen().Width = source.GetLinePen().Width;
				GetLinePen().Color = source.GetLinePen().Color;
				GetDotPen().Width = source.GetDotPen().Width;
				GetDotPen().Color = source.GetDotPen().Color;
				SetColumnWidth(source.GetColumnWidth());
				SetTabStops(source.GetTabStops());
				SetShowBorder(source.GetShowBorder());
				SetShowGuides(source.GetShowGuides());
				SetHideRuler(source.GetHideRuler());
				SetShowOutline(source.GetShowOutline());
			}
			finally
			{
				this.Resume();
			}
		}

		public bool IsOnEdge(int x, int y)
		{
			if (this.owner != null)
			{
				PageItem page;
				if (this.owner.apj().ayd() == LayoutMode.c)
				{
					page = this.owner.apj().axz(x, y);
					if (page == null || !page.aw7().Contains(x, y))
						return false;
				}

				Point position = this.owner.aoa(x, y);
				Point point = ((SyntaxEditor) (object) this.owner).c(GetColumnWidth(), position.Y, true);
				int edge = point.X;
				// A hit is a pointer X in (edge - 4, edge + 4]; with the edge at 500, X from 497
				// to 504 hits.
				if (x <= edge - Defaults.HitTolerance)
					return false;
				return x <= edge + Defaults.HitTolerance;
			}

			return false;
		}

		public void MoveGuide(int x, int y)
		{
			if (guideX >= 0)
				this.DrawGuide(guideX, this.guideY, true);
			this.DrawGuide(x, y, false);
		}

		public void ClearHover()
		{
			SetSuppressed(false);
		}

		public void DrawDefaultGuide(VelneNo.Common.Canvas canvas, Rectangle rect)
		{
			if (!this.suppressed)
				canvas.o8(rect.Left, 0, rect.Left, rect.Bottom, linePen.Color, (int) linePen.Width, linePen.DashStyle);
		}

		public void DrawAlternateGuide(VelneNo.Common.Canvas canvas, Rectangle rect)
		{
			// A dotted pen goes through o9 with its color only; any other dash style goes through
			// o8 with the pen's width and style.
			if (dotPen.DashStyle == DashStyle.Dot)
			{
				canvas.o9(rect.Left, 0, rect.Left, rect.Bottom, dotPen.Color);
				return;
			}
			canvas.o8(rect.Left, 0, rect.Left, rect.Bottom, dotPen.Color, (int) dotPen.Width, dotPen.DashStyle);
		}

		public virtual void ResetLineColor()
		{
			SetLineColor(Defaults.RulerColor);
		}

		public virtual void ResetDotColor()
		{
			SetDotColor(Defaults.RulerDotColor);
		}

		public virtual void ResetColumnWidth()
		{
			SetColumnWidth(Defaults.DefaultRulerWidth);
		}

		public virtual void ResetTabStops()
		{
			int[] stops = new int[1];
			stops[0] = Defaults.DefaultTabStop;
			SetTabStops(stops);
		}

		public virtual void ResetShowBorder()
		{
			SetShowBorder(false);
		}

		public virtual void ResetShowGuides()
		{
			SetShowGuides(false);
		}

		public void ResetHideRuler()
		{
			SetHideRuler(false);
		}

		public void ResetShowOutline()
		{
			SetShowOutline(false);
		}

		public bool HasCustomWidth()
		{
			return !(columnWidth == Defaults.DefaultRulerWidth);
		}

		public bool HasCustomTabs()
		{
			// Only a single stop equal to the default counts as not customized; an empty array or
			// a list of several stops counts as customized.
			if (tabStops.Length == 1)
				return !(tabStops[0] == Defaults.DefaultTabStop);
			return true;
		}

		public bool HasCustomLineColor()
		{
			// System.Drawing.Color equality also compares names, so a color built with FromArgb
			// from Gray's components still counts as customized.
			return GetLineColor() != Defaults.RulerColor;
		}

		public bool HasCustomDotColor()
		{
			return GetDotColor() != Defaults.RulerDotColor;
		}

		public int GetColumnWidth()
		{
			return columnWidth;
		}

		public void SetColumnWidth(int value)
		{
			if (columnWidth != value)
			{
				columnWidth = value;
				this.Refresh(true);
			}
		}

		public int[] GetTabStops()
		{
			return tabStops;
		}

		public void SetTabStops(int[] value)
		{
			// The input is copied, so later changes to the caller's array do not reach the ruler;
			// a null input throws at value.Length. Each stop must exceed the one before it, and
			// the first must be above 0. A failing stop is passed to ErrorLog.a, but the array is
			// kept and nothing is repainted; for {8, 8}, the second 8 is reported.
			tabStops = new int[value.Length];
			System.Array.Copy(value, tabStops, value.Length);
			int previous = 0;
			foreach (int stop in tabStops)
			{
				if (stop <= previous)
					ErrorLog.a(new System.Exception(string.Format(CommonResources.m, value.ToString())));
				previous = stop;
			}
		}

		public Pen GetLinePen()
		{
			return linePen;
		}

		public void SetLinePen(Pen value)
		{
			if ((object) linePen != (object) value)
			{
				linePen = value;
				this.Invalidate2();
			}
		}

		public Pen GetDotPen()
		{
			return dotPen;
		}

		public void SetDotPen(Pen value)
		{
			if ((object) dotPen != (object) value)
			{
				dotPen = value;
				this.Invalidate2();
			}
		}

		public bool GetShowBorder()
		{
			return showBorder;
		}

		public void SetShowBorder(bool value)
		{
			if (showBorder != value)
			{
				showBorder = value;
				this.Invalidate2();
			}
		}

		public bool GetShowGuides()
		{
			return showGuides;
		}

		public void SetShowGuides(bool value)
		{
			if (showGuides != value)
			{
				showGuides = value;
				this.Invalidate2();
			}
		}

		public Color GetLineColor()
		{
			return linePen.Color;
		}

		public void SetLineColor(Color value)
		{
			// The pen is changed in place, with no repaint.
			linePen.Color = value;
		}

		public Color GetDotColor()
		{
			return dotPen.Color;
		}

		public void SetDotColor(Color value)
		{
			dotPen.Color = value;
		}

		public bool GetHideRuler()
		{
			return hideRuler;
		}

		public void SetHideRuler(bool value)
		{
			hideRuler = value;
		}

		public bool GetShowOutline()
		{
			return this.showOutline;
		}

		public void SetShowOutline(bool value)
		{
			this.showOutline = value;
		}

		public bool GetSuppressed()
		{
			return this.suppressed;
		}

		public void SetSuppressed(bool value)
		{
			if (this.suppressed != value)
			{
				this.suppressed = value;
				// On a change, the drawn guide is erased, the whole owner is repainted and the
				// guide is reset to none.
				if (guideX >= 0)
					this.DrawGuide(guideX, this.guideY, true);
				((PaintSurface) this.owner).Invalidate();
				guideX = -1;
				this.guideY = -1;
			}
		}

		public object Snapshot()
		{
			// The returned state stays bound to this ruler, so its getters read live values.
			return new RulerState(this);
		}

		public void Restore(object state)
		{
			((RulerState) state).Attach(this);
		}
	}
}

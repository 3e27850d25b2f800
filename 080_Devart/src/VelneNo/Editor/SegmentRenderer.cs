/*
 * Builds and paints the wrapped text of one item, with a page indicator (two arrow boxes and a
 * counter) in front of the first row when the source holds several items. CalculateSize rebuilds
 * the segments from the item's text and then its key through the base AppendLines. Each line it
 * produces reaches AppendSegment, which wraps it at Defaults.HalfScreenWidth and keeps room for
 * the indicator on the first segment. DrawLines fills the background and then draws every segment,
 * one row apart. SetSourceAndIndex must run before CalculateSize so that the segments reflect the
 * chosen item.
 */
using VelneNo.Common;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;

namespace VelneNo.Editor
{
	internal class SegmentRenderer: WrappingRenderer
	{
		private const int TopOffset = 1;
		
		private System.Collections.ArrayList segments;
		
		private const int RowPadding = 4;
		
		private const int TextTop = 2;
		
		private int index;
		
		private const int ArrowSize = 9;
		
		private const int ArrowHeight = 11;
		
		private const int ArrowLeft = 3;
		
		private const int ArrowMiddle = 6;
		
		/// <summary>
		/// Starts empty, so the first nonempty item text counts as a change.
		/// </summary>
		private string lastText = string.Empty;
		
		public SegmentRenderer(VelneNo.Common.Canvas canvas, Control control): base(canvas, control)
		{
			segments = new System.Collections.ArrayList();
		}
		
		protected override void AppendSegment(string text, short[] styles)
		{
			bool flag = segments.Count == 0;
			// An empty line still adds one empty segment, so blank lines keep their row.
			if (text == string.Empty)
			{
				segments.Add(new Segment(string.Empty));
				return;
			}
			int i = 0;
			int length = text.Length;
			int num = Defaults.HalfScreenWidth;
			if (flag)
			{
				// Only the first segment of a build, when the list is empty on entry, is narrowed,
				// because the indicator shares row 0.
				num = num - GetIndicatorWidth();
			}
			while (i < length)
			{
				int num3;
				// The result is stored as the segment Width, and num3 is used as the number of
				// characters taken.
				int num2 = LayoutText(text, styles, i, length, num, out num3, true, false, true);
				if (i + num3 < length)
				{
					// When the fitted run stops short of the end, this walks back to the nearest
					// break char and cuts after it. For "alpha beta" with 8 characters fitting, j
					// = 6 finds the space, so the segment becomes "alpha " and its width is laid
					// out again.
					for (int j = num3; j > 0; j = j - 1)
					if (IsBreakChar(text, i + j - 1)) 
					{
						num3 = j;
						int num4;
						num2 = LayoutText(text, styles, i, j, num, out num4, true, false, true);
						break;
					}
				}
				// Takes at least one character so that the loop always advances.
				if (num3 <= 0) num3 = 1;
				num3 = System.Math.Min(num3, length - i);
				Segment segment = new Segment(text.Substring(i, num3));
				segment.Width = num2;
				if (styles != null) System.Array.Copy(styles, i, segment.pw(), 0, num3);
				segments.Add(segment);
				i = i + num3;
				num = Defaults.HalfScreenWidth;
			}
		}
		
		protected virtual void BuildSegments()
		{
			segments.Clear();
			if (Source() != null && index >= 0 && index < Source().Count)
			{
				// The item text comes first, then the nonempty key, both starting from the
				// Definition.cb() state or 0. Source must be an ItemCollection for these casts to
				// succeed.
				AppendLines(GetCurrentText(), Definition != null?Definition.cb():0, true);
				string s = ((VelneNo.Syntax.ItemCollection)Source()).GetItemKey(index);
				if (s != null && s != string.Empty) AppendLines(s, Definition != null?Definition.cb():0, true);
			}
		}
		
		private int GetIndicatorWidth()
		{
			if (HasMultipleItems())
			{
				string s = string.Format(CommonResources.e, index + 1, Source().Count);
				// For example, if graphics.ok returns 30, the width is 30 + 9 + 9 + 8 = 56.
				return graphics.ok(s) + ArrowSize + ArrowSize + 8;
			}
			return 0;
		}
		
		private void DrawIndicator()
		{
			string s = string.Format(CommonResources.e, index + 1, Source().Count);
			int num = graphics.ok(s);
			graphics.z(Defaults.GuideColor);
			graphics.os(2, 3, ArrowSize, ArrowHeight);
			// The right box starts after the left area, the counter and one arrow width: with 30
			// this is 6 + 30 + 9 = 45.
			int num2 = ArrowMiddle + num + ArrowSize;
			graphics.os(num2, 3, ArrowSize, ArrowHeight);
			// The points (3,9), (6,6), (9,9) form an upward triangle; the second set, (num2+1,7),
			// (num2+4,10), (num2+7,7), forms a downward one.
			System.Drawing.Point point = new System.Drawing.Point(ArrowLeft, ArrowSize);
			System.Drawing.Point point2 = new System.Drawing.Point(ArrowMiddle, ArrowMiddle);
			System.Drawing.Point point3 = new System.Drawing.Point(ArrowSize, ArrowSize);
			System.Drawing.Point[] points = new Point[] {
				point,
				point2,
				point3
			};
			System.Drawing.Point[] points2 = points;
			graphics.pd(points2, Defaults.BorderColor);
			point = new System.Drawing.Point(num2 + 1, 7);
			point2 = new System.Drawing.Point(num2 + 4, 7 + 3);
			point3 = new System.Drawing.Point(num2 + ArrowSize - 2, 7);
			System.Drawing.Point[] points3 = new Point[] {
				point,
				point2,
				point3
			};
			System.Drawing.Point[] points4 = points3;
			graphics.pd(points4, Defaults.BorderColor);
			graphics.pe(s, s.Length, 13, TextTop);
		}
		
		protected internal bool HasMultipleItems()
		{
			if (Source() != null) return Source().Count > 1;
			return false;
		}
		
		/// <summary>
		/// Only the left box, which ItemPager treats as the step-back target.
		/// </summary>
		protected internal System.Drawing.Rectangle GetIndicatorBounds()
		{
			return new System.Drawing.Rectangle(2, 3, ArrowSize, ArrowHeight);
		}
		
		protected internal string GetCurrentText()
		{
			string str = string.Empty;
			// Without sub-items this is the item's own text; otherwise the nonempty texts of
			// flagged sub-items are joined by single spaces, so "a", "" and "c" give "a c".
			if (Source() != null && index >= 0 && index < Source().Count)
			if (Source().GetSubItemCount() == 0) str = ((VelneNo.Syntax.ItemCollection)Source()).GetItemText(index);
			else
			{
				str = string.Empty;
				for (int j = 0; j < Source().GetSubItemCount(); j = j + 1)
				if (Source().HasSubItem(j))
				{
					string str2 = Source().GetSubItemText(index, j);
					if (str2 != null && str2 != string.Empty)
					if (str == string.Empty) str = str2;
					else str = str + ' ' + str2;
				}
			}
			return str;
		}
		
		protected override void GetLineText(int line, ref string text, ref short[] styles)
		{
			Segment segment = segments[line] as Segment;
			text = segment.pu();
			styles = segment.pw();
		}
		
		protected internal Size CalculateSize()
		{
			BuildSegments();
			int num = 0;
			for (int i = 0; i < segments.Count; i = i + 1)
			{
				int width = ((Segment)segments[i]).Width;
				if (i == 0) width = width + GetIndicatorWidth();
				num = System.Math.Max(num, width);
			}
			// The width is the widest row (row 0 includes the indicator) plus ArrowMiddle. The
			// height is (ak() + 4) per row, at least one row, plus 1; for example, ak() = 13 with
			// 2 segments gives 35.
			return new Size(num + ArrowMiddle, (graphics.ak() + RowPadding) * System.Math.Max(segments.Count, 1) + 1);
		}
		
		protected internal void SetSourceAndIndex(VelneNo.Syntax.IItemCollection items, int itemIndex)
		{
			SetSource(items);
			index = itemIndex;
		}
		
		protected internal bool TextChanged(VelneNo.Syntax.IItemCollection items, int itemIndex)
		{
			// Records the new text, so a second call with nothing changed returns false.
			string s = GetCurrentText();
			if (lastText != s)
			{
				lastText = s;
				return true;
			}
			return false;
		}
		
		public override void DrawLineRuns(int line, string text, short[] styles, Point point, Rectangle rect)
		{
			if (line == 0 && HasMultipleItems()) DrawIndicator();
			base.DrawLineRuns(line, text, styles, point, rect);
		}
		
		public override void DrawLines(VelneNo.Common.Canvas canvas, int first, int last, Point point, Rectangle rect, bool stopAtBottom)
		{
			// The background always fills the whole rectangle; with no source, that is all that
			// gets painted.
			canvas.z(Defaults.TooltipColor);
			canvas.x(FontStyle.Regular);
			canvas.os(0, 0, rect.Width, rect.Height);
			if (Source() != null)
			{
				canvas.ad(hostControl.ForeColor);
				canvas.ah(false);
				int x = 0;
				int num = TopOffset;
				for (int i = 0; i < segments.Count; i = i + 1)
				{
					// The indicator row starts its text past the indicator; every other row uses a
					// 2 px margin.
					if (i == 0 && Source().Count > 1)
					{
						DrawIndicator();
						x = GetIndicatorWidth() + 2;
					}
					else x = 2;
					DrawLine(i, new System.Drawing.Point(x, num), rect);
					// The row step matches the one CalculateSize uses, so the drawn height agrees
					// with the preferred size.
					num = num + (canvas.ak() + RowPadding);
				}
			}
		}
		
		public System.Collections.ArrayList GetSegments()
		{
			return segments;
		}
		private class Segment: Line
		{
			public int Width;
			
			public Segment(string text): base(text)
			{
			}
		}
	}
}

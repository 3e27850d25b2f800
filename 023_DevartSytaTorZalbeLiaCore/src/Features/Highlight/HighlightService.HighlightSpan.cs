/*
 * A highlight made of one or more text spans that share one intensity, caret trigger position and
 * navigation target. The bounds come from the first and last part, so the parts are expected in
 * text order. Ordering and equality both go through Position, which is the end for BackEdge spans
 * and the start otherwise. CompareTo orders by line, then column. Equals holds when one span's
 * position lies inside the other.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Highlight
{
	public class HighlightSpan : IComparable<HighlightSpan>
	{
		/// <summary>
		/// The single-span constructors always add one part; an empty sequence passed to the
		/// sequence constructor leaves the list empty, and then the bounds throw.
		/// </summary>
		private readonly LinkedList<TextSpan> _parts;
		private readonly HighlightIntensity _intensity;
		private readonly SpanPosition _cursonPositionForHighlight;
		private readonly NavigationTarget _navigateTo;

		public HighlightSpan(int left, int top, int right, int bottom, HighlightIntensity intensity = HighlightIntensity.None, SpanPosition cursonPositionForHighlight = SpanPosition.WholeSpan, NavigationTarget navigateTo = NavigationTarget.ToFrontEdge)
			: this(new TextSpan(left, top, right, bottom), intensity, cursonPositionForHighlight, navigateTo)
		{
		}

		public HighlightSpan(Point position, HighlightIntensity intensity = HighlightIntensity.None, SpanPosition cursonPositionForHighlight = SpanPosition.WholeSpan, NavigationTarget navigateTo = NavigationTarget.ToFrontEdge)
			: this(new TextSpan(position, position), intensity, cursonPositionForHighlight, navigateTo)
		{
		}

		public HighlightSpan(TextSpan span, HighlightIntensity intensity = HighlightIntensity.None, SpanPosition cursonPositionForHighlight = SpanPosition.WholeSpan, NavigationTarget navigateTo = NavigationTarget.ToFrontEdge)
			: this(Enumerable.Empty<TextSpan>(), intensity, cursonPositionForHighlight, navigateTo)
		{
			_parts.AddLast(span);
		}

		public HighlightSpan(IEnumerable<TextSpan> spans, HighlightIntensity intensity = HighlightIntensity.None, SpanPosition cursonPositionForHighlight = SpanPosition.WholeSpan, NavigationTarget navigateTo = NavigationTarget.ToFrontEdge)
		{
			_parts = new LinkedList<TextSpan>(spans);
			_intensity = intensity;
			_cursonPositionForHighlight = cursonPositionForHighlight;
			_navigateTo = navigateTo;
		}

		public int Left => _parts.First.Value.Left;

		public int Top => _parts.First.Value.Top;

		public int Right => _parts.Last.Value.Right;

		public int Bottom => _parts.Last.Value.Bottom;

		public Point Start => _parts.First.Value.Start;

		public Point End => _parts.Last.Value.End;

		/// <summary>
		/// True for zero-width spans, such as those built from a single Point.
		/// </summary>
		public bool IsEmpty => Start == End;

		public IEnumerable<TextSpan> Parts => _parts;

		public HighlightIntensity Intensity => _intensity;

		public SpanPosition CursonPositionForHighlight => _cursonPositionForHighlight;

		public NavigationTarget NavigateTo => _navigateTo;

		private Point Position
		{
			get
			{
				if (CursonPositionForHighlight == SpanPosition.BackEdge)
					return End;

				return Start;
			}
		}

		#region IComparable Members
		public int CompareTo(HighlightSpan other)
		{
			// Overlapping spans compare as 0 even when their positions differ.
			if (Equals(other))
				return 0;

			Point loc1 = Position;
			Point loc2 = other.Position;

			// Example: positions (5,2) and (1,3) give a Y difference of -1, so this span sorts
			// first; on the same line the X difference decides.
			int temp = loc1.Y - loc2.Y;
			return temp == 0 ? loc1.X - loc2.X : temp;
		}

		/// <summary>
		/// Negative when pt lies before Start, positive when it lies after End, and 0 inside, with
		/// both ends inclusive. Example: Start (4,2) and End (10,2) give -3 for pt (1,2) and 1 for
		/// pt (3,3).
		/// </summary>
		public int Contains(Point pt)
		{
			int temp = pt.Y - Start.Y;
			if (temp < 0)
				return temp;

			if (temp == 0)
				temp = pt.X - Start.X;

			if (temp < 0)
				return temp;

			temp = pt.Y - End.Y;
			if (temp > 0)
				return temp;

			if (temp == 0)
				temp = pt.X - End.X;

			if (temp > 0)
				return temp;

			return 0;
		}

		/// <summary>
		/// FrontEdge matches only the exact top-left point and BackEdge only the exact bottom-right
		/// point; WholeSpan matches any point for which some part's Contains returns 0.
		/// </summary>
		public bool ContainsPoint(Point pt)
		{
			switch (CursonPositionForHighlight)
			{
				case SpanPosition.FrontEdge:
					return pt.X == Left && pt.Y == Top;

				case SpanPosition.BackEdge:
					return pt.X == Right && pt.Y == Bottom;

				default:
					return _parts.Any(val => val.Contains(pt) == 0);
			}
		}

		#endregion

		public override bool Equals(object obj)
		{
			HighlightSpan sp = obj as HighlightSpan;

			// An empty argument is tested as a point inside this span; otherwise this span's
			// position must lie inside the argument, so the result depends on which span is the
			// argument.
			return sp != null && (sp.IsEmpty ? ContainsPoint(sp.Position) : sp.ContainsPoint(Position));
		}

		public override int GetHashCode()
		{
			// A constant hash stays consistent with the position-based Equals, with every span
			// sharing one hash value.
			return 0;
		}

		public override string ToString()
		{
			// Prints the bounds as {Left,Top,Right,Bottom}.
			return string.Format("{{{0},{1},{2},{3}}}", Left, Top, Right, Bottom);
		}
	}
}

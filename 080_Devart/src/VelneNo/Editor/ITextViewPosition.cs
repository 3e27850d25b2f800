/*
 * Holds a text position as line, column and character offset, and extends it with a link index and
 * an attached range item for positions tied to linked segments. CopyLinkFrom first copies the
 * three coordinates through CopyPositionFrom, then the link fields.
 */
using System.Drawing;
using VelneNo.Common;

namespace VelneNo.Editor
{
	internal class LinkedSegment : CaretPosition
	{
		private CellRange FItem;
		private int FLinkIndex;

		public LinkedSegment()
		{
		}

		public LinkedSegment(int line, int column, int offset) : base(line, column, offset)
		{
		}

		public LinkedSegment(int line, int column, int offset, int linkIndex, CellRange item) : this(line, column, offset)
		{
			FLinkIndex = linkIndex;
			FItem = item;
		}

		public virtual void CopyLinkFrom(LinkedSegment source)
		{
			base.CopyPositionFrom(source);
			FLinkIndex = source.LinkIndex;
			FItem = source.Item;
		}

		public CellRange Item
		{
			get { return FItem; }
			set { FItem = value; }
		}

		/// <summary>
		/// Reads the same field as Item, cast to MutableTextSpan; the cast throws
		/// InvalidCastException when a non-null item is another type.
		/// </summary>
		public MutableTextSpan ItemBase
		{
			get { return (MutableTextSpan)FItem; }
			set { FItem = value; }
		}

		public int LinkIndex
		{
			get { return FLinkIndex; }
			set { FLinkIndex = value; }
		}
	}

	internal partial class CaretPosition : AnnotationBase
	{
		private int FLine;
		private int FColumn;
		private int FOffset;

		public CaretPosition(int line, int column, int offset)
		{
			FLine = line;
			FColumn = column;
			FOffset = offset;
		}

		public CaretPosition() : this(0, 0, 0)
		{
		}

		public virtual void CopyPositionFrom(AnnotationBase source)
		{
			Line = source.Line;
			Column = source.Column;
			Offset = source.Offset;
		}

		public int Line
		{
			get { return FLine; }
			set { FLine = value; }
		}

		public int Column
		{
			get { return FColumn; }
			set { FColumn = value; }
		}

		public int Offset
		{
			get { return FOffset; }
			set { FOffset = value; }
		}

		public Point AsPoint
		{
			get { return new Point(FColumn, FLine); }
		}
	}
}

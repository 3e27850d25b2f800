namespace Devart.Data.Internal.Parser {
	/// <summary>
	/// Start and end are value-type fields. The Set*Line and Set*Column methods therefore change
	/// this span, while GetStart and GetStop hand out copies that do not write back.
	/// </summary>
	internal class TokenSpan {
		#region Members
		private TextPosition start;
		private TextPosition end;
		#endregion

		#region Constructor
		public TokenSpan(TextPosition start, TextPosition end) {
			this.start = start;
			this.end = end;
		}

		public TokenSpan(int StartLine, int StartCol, int EndLine, int EndCol) : this(new TextPosition(StartLine, StartCol), new TextPosition(EndLine, EndCol)) {}

		public TokenSpan() {
		}
		#endregion

		#region Properties
		public int GetStopColumn() { return end.GetColumn(); }
		public void SetStopColumn(int value) { end.SetColumn(value); }

		public bool IsEmpty() { return TextPosition.AreEqual(start, end); }

		public TextPosition GetStop() { return end; }
		public void SetStop(TextPosition value) { end = value; }

		public int GetStartLine() { return start.GetLine(); }
		public void SetStartLine(int value) { start.SetLine(value); }

		public int GetStopLine() { return end.GetLine(); }
		public void SetStopLine(int value) { end.SetLine(value); }

		public TextPosition GetStart() { return start; }
		public void SetStart(TextPosition value) { start = value; }

		public int GetStartColumn() { return start.GetColumn(); }
		public void SetStartColumn(int value) { start.SetColumn(value); }
		#endregion

		#region Methods

		/// <summary>
		/// Returns a negative result before the start, 0 from the start up to but not including the
		/// stop, and 1 at or after the stop. The stop is exclusive here.
		/// </summary>
		public int CompareToStart(TextPosition p) {
			int CompareResult = ComparePositions(p, GetStart());
			if (CompareResult <= 0) return CompareResult;
			CompareResult = ComparePositions(p, GetStop());
			if (CompareResult >= 0) return 1;
			return 0;
		}

		/// <summary>
		/// Unlike CompareToStart, the end is inclusive: a position equal to end returns 0. A
		/// negative result is the distance before start and a positive one the distance past end.
		/// </summary>
		public int CompareToPosition(TextPosition p) {
			int CompareResult = p.GetLine() - start.GetLine();
			if (CompareResult < 0) return CompareResult;
			if (CompareResult == 0)
				CompareResult = p.GetColumn() - start.GetColumn();
			if (CompareResult < 0) return CompareResult;

			int EndComp = p.GetLine() - end.GetLine();
			if (EndComp > 0) return EndComp;
			if (EndComp == 0)
				EndComp = p.GetColumn() - end.GetColumn();
			if (EndComp > 0) return EndComp;
			return 0;
		}

		/// <summary>
		/// Works on a new span holding copies of both positions, so this span is left unchanged.
		/// </summary>
		public TokenSpan OffsetStop(int LineDelta, int ColumnDelta) {
			TokenSpan Result = new TokenSpan(start, end);
			Result.end.Shift(LineDelta, ColumnDelta);
			return Result;
		}

		public TokenSpan WithStopOf(TokenSpan Other) {
			return new TokenSpan(start, Other.end);
		}

		public TokenSpan Offset(int LineDelta, int ColumnDelta) {
			TokenSpan Result = new TokenSpan(start, end);
			Result.start.Shift(LineDelta, ColumnDelta);
			Result.end.Shift(LineDelta, ColumnDelta);
			return Result;
		}

		/// <summary>
		/// True when either span contains an end point of the other, with the end points included.
		/// </summary>
		public bool Overlaps(TokenSpan Other) {
			if (this.CompareToPosition(Other.GetStart()) != 0 && this.CompareToPosition(Other.GetStop()) != 0 && Other.CompareToPosition(this.GetStart()) != 0)
				return Other.CompareToPosition(this.GetStop()) == 0;
			return true;
		}

		private static int ComparePositions(TextPosition P1, TextPosition P2) {
			if (P1.GetLine() != P2.GetLine()) return P1.GetLine() - P2.GetLine();
			return P1.GetColumn() - P2.GetColumn();
		}
		#endregion
	}
}

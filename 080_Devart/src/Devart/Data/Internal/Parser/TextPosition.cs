namespace Devart.Data.Internal.Parser {
	/// <summary>
	/// Mutable value type. Copies returned from getters or passed as arguments are independent, so
	/// a setter changes only the variable it is called on.
	/// </summary>
	internal partial struct TextPosition {
		private int line;
		private int column;
		public static readonly TextPosition Empty;
		static TextPosition() {
			Empty = new TextPosition();
		}

		public TextPosition(int Line, int Column) {
			line = Line;
			column = Column;
		}

		public int GetLine() {
			return line;
		}
		public void SetLine(int value) {
			line = value;
		}
		public int GetColumn() {
			return column;
		}
		public void SetColumn(int value) {
			column = value;
		}

		public void CopyFrom(TextPosition p) {
			SetLine(p.GetLine());
			SetColumn(p.GetColumn());
		}

		public void Shift(int LineDelta, int ColumnDelta) {
			SetLine(GetLine() + LineDelta);
			SetColumn(GetColumn() + ColumnDelta);
		}

		public static bool AreEqual(TextPosition P1, TextPosition P2) {
			return P1.GetLine() == P2.GetLine() && P1.GetColumn() == P2.GetColumn();
		}

		public static bool AreNotEqual(TextPosition P1, TextPosition P2) {
			return !AreEqual(P1, P2);
		}

		public override bool Equals(object obj) {
			if (!(obj is TextPosition)) return false;
			TextPosition other = (TextPosition)obj;
			return other.GetLine() == this.GetLine() && other.GetColumn() == this.GetColumn();
		}

		/// <summary>
		/// Equal positions always produce equal hashes, as Equals requires.
		/// </summary>
		public override int GetHashCode() {
			return line ^ column;
		}
	}
}

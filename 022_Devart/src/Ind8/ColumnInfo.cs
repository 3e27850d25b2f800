/*
 * Describes one column of a list: its name, hnEs kind and configured ColumnWidth with optional min
 * and max bounds, plus visibility and resize flags, alongside layout values (left edge, actual
 * width, visible index, indent, absolute index) that are stored as given. No member derives one
 * value from another or validates it, and every setter just replaces its field.
 */
namespace Ind8
{
	internal class ColumnInfo
	{
		private ColumnWidth width;
		private readonly string name;
		private hnEs kind;
		private int left;
		private int actualWidth;
		private int visibleIndex;
		private int indent;
		private int absoluteIndex;
		private bool isFixed;
		/// <summary>
		/// Min and max start at -1 pixels, the same value the two-argument constructor passes for
		/// the width.
		/// </summary>
		private ColumnWidth minWidth = new ColumnWidth(-1);
		private ColumnWidth maxWidth = new ColumnWidth(-1);
		private bool isVisible = true;
		private bool allowResize = true;
		public ColumnInfo(string columnName, hnEs columnKind, int columnWidth){
			name = columnName;
			SetKind(columnKind);
			width = new ColumnWidth(columnWidth);
		}
		public ColumnInfo(string columnName, hnEs columnKind) : this(columnName, columnKind, -1) {
		}
		public string Name => name;
		public hnEs GetKind() {
			return kind;
		}
		public void SetKind(hnEs value) {
			kind = value;
		}
		/// <summary>
		/// ColumnWidth is a struct, so this returns a copy: calling SetValue on it leaves the
		/// stored width unchanged, and a new width must go through SetWidth.
		/// </summary>
		public ColumnWidth GetWidth() {
			return width;
		}
		public void SetWidth(ColumnWidth value) {
			width = value;
		}
		public ColumnWidth GetMinWidth() {
			return minWidth;
		}
		public void SetMinWidth(ColumnWidth value) {
			minWidth = value;
		}
		public ColumnWidth GetMaxWidth() {
			return maxWidth;
		}
		public void SetMaxWidth(ColumnWidth value) {
			maxWidth = value;
		}
		public bool IsVisible() {
			return isVisible;
		}
		public void SetVisible(bool value) {
			isVisible = value;
		}
		public bool AllowResize() {
			return allowResize;
		}
		public void SetAllowResize(bool value) {
			allowResize = value;
		}
		public int GetLeft() {
			return left;
		}
		public void SetLeft(int value) {
			left = value;
		}
		public int GetActualWidth() {
			return actualWidth;
		}
		public void SetActualWidth(int value) {
			actualWidth = value;
		}
		public int GetVisibleIndex() {
			return visibleIndex;
		}
		public void SetVisibleIndex(int value) {
			visibleIndex = value;
		}
		public int GetIndent() {
			return indent;
		}
		public void SetIndent(int value) {
			indent = value;
		}
		public int GetAbsoluteIndex() {
			return absoluteIndex;
		}
		public void SetAbsoluteIndex(int value) {
			absoluteIndex = value;
		}
		public bool IsFixed() {
			return isFixed;
		}
		public void SetFixed(bool value) {
			isFixed = value;
		}
	}
}

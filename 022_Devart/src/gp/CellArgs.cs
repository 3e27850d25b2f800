/*
 * Carries the context of one cell operation: the tree, fixed at construction, plus a column, row
 * index and row item that callers set afterwards; any field never set keeps its default value.
 */
namespace gp
{
	internal class CellArgs
	{
		#region Fields
		private anN column;
		private readonly KVr tree;
		#endregion
		private int rowIndex;
		private ModelItem row;

		/// <summary>
		/// Creates a new instance of the <see cref="CellArgs"/> class
		/// </summary>
		public CellArgs(KVr tree)
		{
			this.tree = tree;
		}

		#region Public properties
		public anN GetColumn()
		{
			return this.column;
		}
		public void SetColumn(anN value)
		{
			this.column = value;
		}

		public KVr GetTree()
		{
			return this.tree;
		}

		public int GetRowIndex()
		{
			return this.rowIndex;
		}

		public void SetRowIndex(int value)
		{
			this.rowIndex = value;
		}

		public ModelItem GetRow()
		{
			return this.row;
		}
		public void SetRow(ModelItem value)
		{
			this.row = value;
		}
		#endregion
	}
}

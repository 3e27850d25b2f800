/*
 * Stores column sets in a fixed-size array in the order they are added, and can remember one
 * position (set by the marking Add) to read back through MarkedSlot.
 */
namespace Devart.Data.MySql
{
	internal class RecordBuffer
	{
		private ColumnCollection[] items;

		private int markedIndex;

		private int count;

		internal RecordBuffer(int capacity)
		{
			items = new ColumnCollection[capacity];
			this.count = 0;
		}

		internal void Add(ColumnCollection item)
		{
			// There is no bounds check, so adding more items than the constructor capacity throws
			// IndexOutOfRangeException.
			items[this.count++] = item;
		}

		internal void Add(ColumnCollection item, bool mark)
		{
			if (mark)
			{
				markedIndex = this.count;
			}
			items[this.count++] = item;
		}

		public ColumnCollection[] Items
		{
			get { return items; }
		}

		public ColumnCollection MarkedSlot
		{
			get
			{
				// The marked index is 0 until an item is marked, and a slot that has not been
				// filled returns null.
				if (items != null && items.Length > markedIndex)
				{
					return items[markedIndex];
				}
				return null;
			}
		}

	}
}

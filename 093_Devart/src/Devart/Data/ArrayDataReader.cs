/*
 * Exposes an in-memory array as a forward-only, single-column record stream: each CanAdvance call
 * moves to the next element, and the typed getters read that element as column 0. Once the array
 * runs out or the reader is disposed, the shared closed flag makes every getter throw.
 */
using System;
using Devart.Data;

namespace Devart.Data
{
	internal sealed class ArrayDataReader<TItem> : DataRecordBase
	{
		internal ArrayDataReader(ColumnBindingList columns, int behavior, params TItem[] items)
			: base(columns, behavior)
		{
			this.items = items;
		}

		/// <summary>
		/// Copies the element at position into current and then increments, so the first call
		/// yields items[0]; with three items the fourth call returns false and closes the reader.
		/// </summary>
		public override bool CanAdvance()
		{
			if (this.position < this.items.Length)
			{
				this.current = this.items[this.position++];
				return true;
			}
			this.closed = true;
			return false;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsReadable()
		{
			return this.closed;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsExhausted()
		{
			return this.items.Length > 0;
		}
		protected override void Dispose3(bool disposing)
		{
			this.closed = true;
			base.Dispose3(disposing);
		}
		public override string GetString(int i)
		{
			this.CheckOrdinal(i);
			return this.current.ToString();
		}
		public override object GetValue(int i)
		{
			this.CheckOrdinal(i);
			return this.current;
		}
		public override int GetInt32(int i)
		{
			this.CheckOrdinal(i);
			return Convert.ToInt32(this.current);
		}
		public override long GetInt64(int i)
		{
			this.CheckOrdinal(i);
			return Convert.ToInt64(this.current);
		}
		public override bool IsDBNull(int i)
		{
			this.CheckOrdinal(i);
			if (this.current != null)
				return this.current is DBNull;
			return true;
		}
		public override System.Guid GetGuid(int i)
		{
			this.CheckOrdinal(i);
			return (System.Guid)((object)this.current);
		}
		/// <summary>
		/// Guards every getter. Reading after the end or after dispose throws
		/// InvalidOperationException, and any ordinal other than 0 throws IndexOutOfRangeException
		/// because there is one column.
		/// </summary>
		private void CheckOrdinal(int ordinal)
		{
			if (this.closed)
				throw new System.InvalidOperationException();
			if (ordinal != 0)
				throw new System.IndexOutOfRangeException();
		}
		private bool closed;
		private int position;
		private TItem current;
		private TItem[] items;
	}
}

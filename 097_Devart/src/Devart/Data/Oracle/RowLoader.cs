/*
 * Implements the row, commit and value-setting parts of ILoaderStrategy on top of a batch. Typed
 * setters funnel into one checked SetValue, each completed row is bound and counted in RowIndex,
 * and once the count reaches the owner's batch size, FlushPending sends the batch and restarts the
 * count. Commit binds a last partly filled row, sends what remains and then always calls Abort.
 * Derived classes supply binding, sending and the per-column store.
 */
using System;
using Devart.Data.Oracle;
using System.ComponentModel;

namespace Devart.Data.Oracle
{
	/// <summary>
	/// Base for loaders that bind rows into a batch and send it when full. HasPendingRows is set by
	/// SetValue and cleared by CompleteRow.
	/// </summary>
	internal abstract class RowLoader : ILoaderStrategy
	{
		/// <summary>
		/// Rows completed since the last batch reset; starts at -1 and returns to 0 after each
		/// attempted send.
		/// </summary>
		private int rowIndex;
		private bool hasPendingRows;
		abstract protected void ResetRow();
		/// <summary>
		/// Clears the current row through ResetRow, then completes it, so the row is bound and
		/// counted like any other.
		/// </summary>
		public override void AddRow()
		{
			this.ResetRow();
			this.CompleteRow();
		}
		/// <summary>
		/// Completes the current row, then returns early until RowIndex reaches RowLimit. Example:
		/// with a batch size of 100 and RowIndex back at 0, the hundredth call sends the batch if
		/// IsBatchFull. The finally block resets RowIndex whether the send succeeds, is swallowed
		/// by the error handler or throws.
		/// </summary>
		protected override void FlushPending()
		{
			this.CompleteRow();
			if (this.RowIndex < this.RowLimit)
			{
				return;
			}

			try
			{
				if (this.IsBatchFull)
				{
					this.SendBatch();
				}
			}
			catch (OracleException exception)
			{
				if (this.ErrorHandler != null)
				{
					LoadErrorEventArgs args = new LoadErrorEventArgs(exception, -1, -1);
					this.ErrorHandler.Invoke(this.Owner, args);
					if (args.d())
					{
						return;
					}
				}
				throw;
			}
			finally
			{
				this.RowIndex = 0;
			}
		}
		abstract protected void BindRow();
		protected virtual void CompleteRow()
		{
			this.BindRow();
			int index = this.RowIndex;
			this.RowIndex = index + 1;
			this.HasPendingRows = false;
		}
		/// <summary>
		/// Binds the current row only if values were set since the last completed row, without
		/// counting it, then sends a full batch followed by the final batch. Abort runs in finally
		/// on every path, including a swallowed or rethrown OracleException.
		/// </summary>
		public override void Commit()
		{
			if (this.HasPendingRows)
			{
				this.BindRow();
			}

			try
			{
				if (this.IsBatchFull)
				{
					this.SendBatch();
				}
				this.SendFinalBatch();
			}
			catch (OracleException exception)
			{
				if (this.ErrorHandler != null)
				{
					LoadErrorEventArgs args = new LoadErrorEventArgs(exception, -1, -1);
					this.ErrorHandler.Invoke(this.Owner, args);
					if (args.d())
					{
						return;
					}
				}
				throw;
			}
			finally
			{
				this.Abort();
			}
		}
		protected int RowIndex
		{
			get
			{
				return this.rowIndex;
			}
			private set
			{
				this.rowIndex = value;
			}
		}
		/// <summary>
		/// Starting at -1 means the first completed row brings RowIndex to 0.
		/// </summary>
		public RowLoader(OracleDbLoader owner, System.ComponentModel.EventHandlerList events) : base(owner, events)
		{
			this.RowIndex = -1;
		}
		abstract protected void SendBatch();
		abstract protected void SendFinalBatch();
		protected bool HasPendingRows
		{
			get
			{
				return this.hasPendingRows;
			}
			set
			{
				this.hasPendingRows = value;
			}
		}
		abstract protected bool IsBatchFull { get; }
		abstract protected void SetValue(int index, object value);
		/// <summary>
		/// Every typed overload boxes its value into SetValue.
		/// </summary>
		public override void SetInt32Value(int index, int value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetDoubleValue(int index, double value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetNumberValue(int index, Devart.Data.Oracle.OracleNumber value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetStringValue(int index, string value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetDateTimeValue(int index, System.DateTime value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetTimeStampValue(int index, Devart.Data.Oracle.OracleTimeStampValue value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetIntervalValue(int index, object value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		public override void SetObjectValue(int index, Devart.Data.Oracle.LoaderStringValue value, LoaderColumnCollection columns)
		{
			this.SetValue(index, value, columns);
		}
		/// <summary>
		/// Rejects an index at or past the column count with an IndexOutOfRangeException built from
		/// a localized message; a negative index is not checked here. The value is stored through
		/// the derived two-argument SetValue, and then the row is marked pending.
		/// </summary>
		public override void SetValue(int index, object value, LoaderColumnCollection columns)
		{
			if (index >= columns.Count)
			{
				throw new System.IndexOutOfRangeException(string.Format(Devart.Common.ResourceLookup.a("ColumnWithIndexDoesNotExist"), index));
			}
			this.SetValue(index, value);
			this.HasPendingRows = true;
		}
		/// <summary>
		/// Nothing to reset at this level.
		/// </summary>
		public override void Reset()
		{
		}
		/// <summary>
		/// Every column is accepted, so ValidateColumns never throws for row-based loaders.
		/// </summary>
		protected override bool IsSupportedColumn(Devart.Data.Oracle.ColumnDefinition column)
		{
			return true;
		}
	}
}

/*
 * Event data for a progress notification: the count the raiser supplies, which ILoaderStrategy
 * takes from Flush calls since the last event, plus a settable Cancel flag.
 */
using System;
using Devart.Data.Oracle;

namespace Devart.Data.Oracle
{
	internal class LoadProgressEventArgs : System.EventArgs
	{
		private int rowCount;
		private bool cancel;
		public int RowCount
		{
			get
			{
				return this.rowCount;
			}
			private set
			{
				this.rowCount = value;
			}
		}
		public bool Cancel
		{
			get
			{
				return this.cancel;
			}
			set
			{
				this.cancel = value;
			}
		}
		public LoadProgressEventArgs(int rowCount)
		{
			this.RowCount = rowCount;
		}
	}
}

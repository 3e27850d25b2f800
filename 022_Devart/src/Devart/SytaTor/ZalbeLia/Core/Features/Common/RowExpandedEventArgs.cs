/*
 * Immutable event data pairing a row with whether it was expanded or collapsed; both values are
 * fixed by the constructor.
 */
using System;
using oG1w;

namespace Devart.SytaTor.ZalbeLia.Core.Features.Common
{
	internal class RowExpandedEventArgs : EventArgs
	{
		private readonly bool isExpanded;
		private readonly SDG4 row;
		public RowExpandedEventArgs(SDG4 row, bool isExpanded)
		{
			this.isExpanded = isExpanded;
			this.row = row;
		}

		public bool IsExpanded
		{
			get { return isExpanded; }
		}

		public SDG4 Row
		{
			get { return row; }
		}
	}
}

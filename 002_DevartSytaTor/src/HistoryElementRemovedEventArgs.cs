namespace Devart.SytaTor
{
	using System;

	/// <summary>
	/// Contains information about the <see cref="SqlProfilerHistory"/> event.
	/// </summary>
	internal class HistoryElementRemovedEventArgs : EventArgs
	{
		/// <summary>
		/// Defines the index of a removed element.
		/// </summary>
		/// <value>
		/// The index of a removed element.
		/// </value>
		public int Index { get; set; }

		/// <summary>
		/// Initializes a new instance of the <see cref="HistoryElementRemovedEventArgs"/> class.
		/// </summary>
		/// <param name="index">The element index.</param>
		public HistoryElementRemovedEventArgs(int index)
		{
			// The index is the element's position before removal, so listeners holding a parallel
			// list can remove the same slot.
			this.Index = index;
		}
	}
}

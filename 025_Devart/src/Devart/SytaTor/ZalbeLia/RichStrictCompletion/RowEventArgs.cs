/*
 * Event data pairing a row item with a boolean value, both fixed at construction.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.RichStrictCompletion
{
	internal class RowEventArgs : EventArgs
	{
		public RowEventArgs(object item, bool value)
		{
			this.item = item;
			this.value = value;
		}

		public object Item
		{
			get
			{
				return this.item;
			}
		}

		public bool Value
		{
			get
			{
				return this.value;
			}
		}

		private object item;

		private bool value;
	}
}

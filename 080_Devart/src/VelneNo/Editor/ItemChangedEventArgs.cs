/*
 * Event data with an item name, index and enabled flag; the constructor always overwrites the true
 * default of Enabled.
 */
using System;

namespace VelneNo.Editor
{
	internal class ItemChangedEventArgs : EventArgs
	{
		public string Name;
		public int Index;
		public bool Enabled = true;
		public ItemChangedEventArgs(string name, bool enabled, int index) : base()
		{
			this.Name = name;
			this.Enabled = enabled;
			this.Index = index;
		}
	}
}

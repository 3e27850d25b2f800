/*
 * Event data pairing a name with an enabled flag.
 */
using System;

namespace VelneNo.Editor
{
	internal class NameChangedEventArgs : EventArgs
	{
		public string Name;
		public bool Enabled;
		public NameChangedEventArgs(string name, bool enabled) : base()
		{
			this.Name = name;
			this.Enabled = enabled;
		}
	}
}

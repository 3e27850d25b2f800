/*
 * Carries the enabled flag and changed item given to the constructor, plus visible, changed and
 * text fields for the caller to set, with isVisible starting true.
 */
using System;


namespace VelneNo.Syntax
{
	internal class ValueChangedEventArgs : EventArgs
	{
		public bool isEnabled;

		public bool isVisible = true;

		public bool isChanged;

		public string text;

		public IItemCollection item;

		public ValueChangedEventArgs(bool enabled, IItemCollection changedItem)
		{
			this.isEnabled = enabled;
			this.item = changedItem;
		}
	}
}

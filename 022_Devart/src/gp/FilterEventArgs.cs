/*
 * Event data carrying a filter string and the list of ModelItem objects it applies to; the filter
 * and the list are fixed at construction, while the handled flag and an index are set by whoever
 * handles the event.
 */
using System;

namespace gp
{
	internal class FilterEventArgs : EventArgs
	{
		public FilterEventArgs(string filter, System.Collections.Generic.IList<ModelItem> models)
		{
			this.filter = filter;
			this.models = models;
		}

		public bool IsHandled()
		{
			return this.handled;
		}

		public void SetHandled(bool value)
		{
			this.handled = value;
		}

		public string GetFilter()
		{
			return this.filter;
		}

		public System.Collections.Generic.IList<ModelItem> GetModels()
		{
			return this.models;
		}

		public int GetIndex()
		{
			return this.index;
		}

		public void SetIndex(int value)
		{
			this.index = value;
		}

		private bool handled;
		private readonly string filter;
		private readonly System.Collections.Generic.IList<ModelItem> models;
		private int index;
	}
}

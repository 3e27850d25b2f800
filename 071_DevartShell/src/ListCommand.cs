/*
 * Extends Command with a list of text items, each with an optional image index, plus a selected
 * index, a highlighted item and a fill flag, for commands that present a list.
 */
using System.Collections.Generic;

namespace Devart.Shell
{
	internal sealed class ListCommandItem : IListCommandItem
	{
		#region Constructor
		public ListCommandItem(string text, int imageIndex = -1)
		{
			this.Text = text;
			this.ImageIndex = imageIndex;
		}
		#endregion
		#region Properties
		public string Text { get; set; }
		public int ImageIndex { get; set; }
		#endregion
		#region Methods
		public override string ToString()
		{
			return this.Text;
		}
		#endregion
	}

	internal sealed class ListCommand : Command, IListCommand
	{
		private string highlightItem;
		private bool fillItems;
		private List<IListCommandItem> items;
		/// <summary>
		/// -1 means no selection; the setter does not check the value against the items.
		/// </summary>
		private int selectedIndex = -1;
		#region Constructor

		public ListCommand(string name, string group, string category, string text,
			string toolTip, int imageId, CommandBehaviour flags)
			: base(name, group, category, text, toolTip, imageId, flags)
		{
			this.items = new List<IListCommandItem>();
		}
		#endregion

		#region Properties

		public int SelectedIndex
		{
			get { return this.selectedIndex; }
			set { this.selectedIndex = value; }
		}

		public bool FillItems
		{
			get { return this.fillItems; }
			set { this.fillItems = value; }
		}

		public IListCommandItem[] Items
		{
			// Returns a copy, so callers cannot change the list through it.
			get { return this.items.ToArray(); }
		}

		public string HighlightItem
		{
			get { return this.highlightItem; }
			set
			{
				// Only text that matches an existing item is kept. Anything else, including text
				// set before the items are added, sets the highlight to null.
				if (items != null && ContainsItem(value))
				{
					this.highlightItem = value;
					return;
				}
				this.highlightItem = null;
			}
		}

		public IImageCollection ImageList { get; set; }
		
		#endregion

		#region Methods
		public void AddItem(string text, int imageIndex = -1)
		{
			this.items.Add(new ListCommandItem(text, imageIndex));
		}

		public void Clear()
		{
			this.items.Clear();
		}

		private bool ContainsItem(string text)
		{
			foreach (IListCommandItem item in this.items)
			{
				// Exact, case-sensitive string comparison.
				if (item.Text == text)
				{
					return true;
				}
			}
			return false;
		}
		#endregion
	}
}

/*
 * ListCommandItem pairs a text with an image index, which defaults to -1. ListCommand extends
 * Command with an ordered item list, a selected index that starts at -1, a fill flag, an image
 * list and a highlight item. The highlight item is kept only if it matches an existing item's
 * text.
 */
using System.Collections.Generic;
using Devart.Shell;

namespace sX34
{
	sealed class ListCommandItem: IListCommandItem
	{
		private string text;
		private int imageIndex;

		public ListCommandItem( string text, int  imageIndex = -1)
		{
				this.Text = text;
				this.ImageIndex = imageIndex;
		}

		public string Text
		{
			get
			{
				return text;
			}
			set
			{
				text = value;
			}
		}

		public int ImageIndex
		{
			get { return imageIndex; }
			set { imageIndex = value; }
		}

		public override string ToString()
		{
			return this.Text;
		}
	}


	sealed class ListCommand: Command, IListCommand
	{
		private string highlightItem;
    private bool fillItems;
		private System.Collections.Generic.List<IListCommandItem> items;
    private IImageCollection imageList;
		/// <summary>
		/// -1 means no selection; the setter does no range check.
		/// </summary>
		private int selectedIndex = -1;

		public ListCommand( string name, string text, string description, string toolTip, string hotKey, int imageIndex, CommandBehaviour behaviour )
			: base( name, text, description, toolTip, hotKey, imageIndex, behaviour )
		{
			this.items = new System.Collections.Generic.List<IListCommandItem>();
		}

		public int SelectedIndex
		{
			get
			{
				return selectedIndex;
			}
			set
			{
				selectedIndex = value;
			}
		}

		public bool FillItems
		{
			get
			{
        return fillItems;
			}
			set
			{
        fillItems= value;
			}
		}

		public IListCommandItem[] Items
		{
			get
			{
				// Returns a new array, so changing the array does not change the command's list.
				return this.items.ToArray();
			}
		}

		public string HighlightItem
		{
			get
			{
				return highlightItem;
			}
			set
			{
				// A value with no exactly matching item text is stored as null. For example, with
				// items "a" and "b", setting "c" stores null. Clear does not reset the highlight.
				if( this.items == null || !this.ContainsItem( value ) )
				{
					highlightItem = null;
				}
				else
				{
					highlightItem = value;
				}
			}
		}

    public IImageCollection ImageList
    {
      get
      {
        return imageList;
      }
      set
      {
        imageList = value;
      }
    }

		private bool ContainsItem( string text )
		{
			// Linear scan using string ==, which is ordinal and case-sensitive, so "A" does not
			// match "a".
			foreach( IListCommandItem item in items )
			{
				if( item.Text == text )
				{
					return true;
				}
			}

			return false;
		}

		public void AddItem( string text, int imageIndex  = -1)
		{
			// Duplicate texts are allowed; each call appends a new item.
			this.items.Add( new ListCommandItem( text, imageIndex ) );
		}

		public void Clear()
		{
			this.items.Clear();
		}
	}
}

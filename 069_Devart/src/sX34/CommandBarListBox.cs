/*
 * Shows a list command's items as a list box inside a popup container. The constructor wires the
 * control's item click to the parent's InvokeCommand. RefreshItems copies each command item's text
 * into the control, sizes the hosting popup to the control's visible height and selects the first
 * item. Most other members forward to the ListBoxInfoControl, while Position, Shortcut and ToolTip
 * return fixed values.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using DevExpress.XtraBars;

namespace sX34
{
	class CommandBarListBox: ICommandBarListBox
	{
		protected fLhn parent;
		protected CommandBarControlType type;
		private ListBoxInfoControl listBox;
		private IListCommand command;
		private System.String caption;
		private System.Boolean captionVisible;
		
		public CommandBarListBox( fLhn parent, CommandBarControlType type, IListCommand command )
		{
			this.command = command;
			this.parent = parent;
			this.type = type;
			this.listBox = new ListBoxInfoControl();
			// Undo mode is switched on only when the command name is exactly "UndoListPopup"; any
			// other name leaves it off.
			this.listBox.Undo = command.Name == "UndoListPopup";
			this.listBox.Dock = DockStyle.Fill;
			this.listBox.ItemClick += OnItemClick;
		}

		public ListBoxInfoControl ListBox
		{
			get
			{
				return listBox;
			}
		}

		public void RefreshItems()
		{
			this.listBox.Items.Clear();
			foreach( IListCommandItem item in this.command.Items )
			{
				this.listBox.Items.Add( item.Text );
			}

			( ( this.parent as bLhG ).NativeItem as PopupControlContainer ).Height = this.listBox.VisibleHeight;
			this.SelectedIndex = 0;            
		}

		public string Caption
		{
			get
			{
				return caption;
			}
			set
			{
				caption = value;
			}
		}

		public bool CaptionVisible
		{
			get
			{
				return captionVisible;
			}
			set
			{
				captionVisible = value;
			}
		}

		public ICommand Command
		{
			get
			{
				return command;
			}
		}

		public bool Enabled
		{
			get
			{
				return listBox.Enabled;
			}
			set
			{
				listBox.Enabled = value;
			}
		}

		/// <summary>
		/// The getter always returns -1, and the setter always throws.
		/// </summary>
		public int Position
		{
			get
			{
				return -1;
			}
			set
			{
				throw new InvalidOperationException( "Position changing is not allowed." );
			}
		}

		public IShortcutTableEntry Shortcut
		{
			get
			{
				return null;
			}
			set
			{
			}
		}

		public string ToolTip
		{
			get
			{
				return "";
			}
			set
			{
			}
		}

		public CommandBarControlType Type
		{
			get
			{
				return type;
			}
		}

		public bool Visible
		{
			get
			{
				return listBox.Visible;
			}
			set
			{
				listBox.Visible = value;
			}
		}

    public ICommandBar ParentBar
    {
      get { return parent; }
    }

    public string this[ int position ]
    {
      get
      {
        // Returns null for an item that is not a string.
        return listBox.Items[ position ] as string;
      }
      set
      {
        listBox.Items[ position ] = value;
      }
    }

    public int ItemCount
    {
      get { return listBox.Items.Count; }
    }

    public int SelectedIndex
    {
      get
      {
        return this.listBox.SelectedIndex;
      }
      set
      {
        this.listBox.SelectedIndex = value;
      }
    }

		public int Width
		{
			get
			{
				return this.listBox.Width;
			}
			set
			{
				this.listBox.Width = value;
			}
		}

		public int AddItem( string str )
		{
			// Returns the index that Items.Add gives the new entry.
			return this.listBox.Items.Add( str );
		}

		public void ClearItems()
		{
			this.listBox.Items.Clear();
		}

		public void RemoveItem( int index )
		{
			this.listBox.Items.RemoveAt( index );
		}

		/// <summary>
		/// Passes this wrapper to the parent, not the inner control.
		/// </summary>
		private void OnItemClick( object sender, EventArgs e )
		{
			this.parent.InvokeCommand( this );
		}
	}
}

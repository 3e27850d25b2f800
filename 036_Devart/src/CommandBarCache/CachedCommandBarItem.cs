using System.Collections.Generic;
using Devart.Shell;
using Devart.Shell.Utils;

namespace CommandBarCache
{
	/// <summary>Describes a command bar item that holds child items and can be cached</summary>
	internal class CachedCommandBarItem : global::Addin.Menus.CommandBarControlBase, ICacheable
	{
		#region Fields

		private bool _isVisible;
		private List<global::Addin.Menus.CommandBarControlBase> _menuItems;

		/// <summary>New group if true</summary>
		private bool _BeginGroup;

		/// <summary>Type of the command bar</summary>
		private CommandBarType _commandBarType;

		/// <summary>Caption of the item</summary>
		private string _caption;

		/// <summary>Tool tip of the item</summary>
		private string _toolTip;

		/// <summary>Position of the item</summary>
		private int _position;

		/// <summary>Temporary indicator</summary>
		private bool _isTemporary;

		/// <summary>Names of the item</summary>
		private readonly List<string> _namesList = new List<string>();

		#endregion

		#region Constructor

		public CachedCommandBarItem()
		{
			_menuItems = new List<global::Addin.Menus.CommandBarControlBase>();
		}

		/// <summary>Initialize the item</summary>
		public CachedCommandBarItem(CommandBarType commandBarType, string name, string caption, string toolTip, int position,
		                        bool isTemporary)
		{
			_commandBarType = commandBarType;
			_namesList.Add(name);
			_caption = caption;
			_toolTip = toolTip;
			_position = position;
			_isTemporary = isTemporary;
			_menuItems = new List<global::Addin.Menus.CommandBarControlBase>();
		}

		#endregion

		#region Properties

		public bool GetIsVisible()
		{
			return _isVisible;
		}

		public void SetIsVisible(bool value)
		{
			_isVisible = value;
		}

		/// <summary>Gets child items</summary>
		public List<global::Addin.Menus.CommandBarControlBase> GetChildren()
		{
			return _menuItems;
		}

		private void SetChildren(List<global::Addin.Menus.CommandBarControlBase> value)
		{
			_menuItems = value;
		}

		/// <summary>Begins a new group </summary>
		public bool BeginGroup
		{
			get { return _BeginGroup; }
			set { _BeginGroup = value; }
		}

		/// <summary>Gets type of Command bar</summary>
		public CommandBarType GetBarType()
		{
			return _commandBarType;
		}

		private void SetBarType(CommandBarType value)
		{
			_commandBarType = value;
		}

		/// <summary>Gets the first name of the item; setting adds a name</summary>
		public string Name
		{
			// Throws when no name has been added, as with an item made by the parameterless
			// constructor before it is loaded.
			get { return _namesList[0]; }
			set { _namesList.Add(value); }
		}

		/// <summary>Gets the tool tip of the item</summary>
		public string GetToolTip()
		{
			return _toolTip;
		}

		private void SetToolTip(string value)
		{
			_toolTip = value;
		}

		/// <summary>Gets the caption of the item</summary>
		public string GetCaption()
		{
			return _caption;
		}

		private void SetCaption(string value)
		{
			_caption = value;
		}

		/// <summary>Gets or sets the Position of the toolbar item </summary>
		public int Position
		{
			get { return _position; }
			set { _position = value; }
		}

		/// <summary>Gets whether the item is temporary</summary>
		public bool GetIsTemporary()
		{
			return _isTemporary;
		}

		/// <summary>Sets whether the item is temporary</summary>
		public void SetIsTemporary(bool value)
		{
			_isTemporary = value;
		}

		#endregion

		public bool HasName(string alias)
		{
			return _namesList.Contains(alias);
		}

		public void AddNameIfMissing(string alias)
		{
			if (!_namesList.Contains(alias))
			{
				_namesList.Add(alias);
			}
		}

		/// <summary>
		/// Inserts the item into the collection after the last item with a lower position
		/// </summary>
		/// <param name="item">Menu Item to be added</param>
		public void InsertChildSorted(global::Addin.Menus.CommandBarControlBase item)
		{
			// The new item goes after the last child whose position is strictly lower, so it lands
			// ahead of any children with an equal or higher position. Example: with positions 100,
			// 200, 200, 300, a new 200 is inserted at index 1, before both existing 200s.
			int index =
				_menuItems.FindLastIndex(delegate(global::Addin.Menus.CommandBarControlBase c) { return c.Position < item.Position; });
			// When no child has a lower position, or the match is the last child, the item goes at
			// the front of a non-empty list and at the end otherwise.
			if (index < 0 || index >= _menuItems.Count - 1)
			{
				if (index < 0 && _menuItems.Count > 0)
				{
					_menuItems.Insert(0, item);
				}
				else
				{
					_menuItems.Add(item);
				}
			}
			else
			{
				_menuItems.Insert(index + 1, item);
			}
		}

		/// <summary>
		/// Fixes positions of all menuItems that they start from 1 and are in increasing order
		/// </summary>
		private void FixPositions()
		{
			int prevGroup = 0;
			for (int i = 0; i < _menuItems.Count; i++)
			{
				global::Addin.Menus.CommandBarControlBase menuItem = _menuItems[i];
				// Positions are read in hundreds, so 205 and 290 share group 2 and 310 starts
				// group 3. Every item that moves into a different hundred gets BeginGroup,
				// including the first item when its position is 100 or more.
				int group = menuItem.Position / 100;
				if (prevGroup != group)
				{
					prevGroup = group;
					menuItem.BeginGroup = true;
				}
				// Renumbering follows list order, which means the group check above must run
				// before the position is overwritten.
				menuItem.Position = i + 1;
			}
		}

		#region ICacheable Members

		/// <summary>Discards the loaded data</summary>
		public void DiscardLoadedData()
		{
			// Only the children are cleared; names, caption and position stay.
			_menuItems.Clear();
		}

		/// <summary>Loads the item from specified stream</summary>
		public void LoadFromCache(System.IO.Stream stream)
		{
			SetBarType((CommandBarType)StreamHelper.ReadByte(stream));
			// The setter appends to the names list instead of replacing, so loading into an item
			// built with a name leaves that name first.
			Name = StreamHelper.ReadString(stream);
			// The tool tip is not stored in the stream, so an item loaded from the cache has no
			// tool tip.
			_caption = StreamHelper.ReadString(stream);
			_position = StreamHelper.ReadInt(stream);
			_isTemporary = StreamHelper.ReadBool(stream);
			BeginGroup = StreamHelper.ReadBool(stream);
			int count = StreamHelper.ReadInt(stream);
			for (int i = 0; i < count; i++)
			{
				global::Addin.Menus.CommandBarControlBase arg = null;
				// Each child starts with a flag that picks its concrete type. This must match the
				// flag SaveToCache writes in front of each child.
				bool arg_is_CachedCommandBarItem = StreamHelper.ReadBool(stream);
				if (arg_is_CachedCommandBarItem)
				{
					arg = new CachedCommandBarItem();
				}
				else
				{
					arg = new AddInCommandBarControl.CommandBarItem();
				}
				arg.LoadFromCache(stream);
				_menuItems.Add(arg);
			}
		}

		/// <summary>Saves the current item to the specified stream</summary>
		public void SaveToCache(System.IO.Stream stream)
		{
			// The field order here must stay the same as the read order in LoadFromCache.
			StreamHelper.WriteByte(stream, (byte)GetBarType());
			StreamHelper.WriteString(stream, Name);
			StreamHelper.WriteString(stream, GetCaption());
			StreamHelper.WriteInt(stream, Position);
			StreamHelper.WriteBool(stream, GetIsTemporary());
			StreamHelper.WriteBool(stream, BeginGroup);

			// This rewrites the children's positions and BeginGroup flags before they are written,
			// so saving changes the item in memory as well as the stream.
			FixPositions();
			StreamHelper.WriteInt(stream, GetChildren().Count);
			foreach (global::Addin.Menus.CommandBarControlBase arg in GetChildren())
			{
				StreamHelper.WriteBool(stream, arg is CachedCommandBarItem);
				arg.SaveToCache(stream);
			}
		}

		#endregion
	}
}

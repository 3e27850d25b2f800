using System.Collections.Generic;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Parent menu item info.
	/// </summary>
	public sealed class ParentContextMenuItemInfo : ContextMenuItemInfo
	{
		/// <summary>
		/// Created once and never replaced, so the Items reference stays valid for the life of the
		/// item.
		/// </summary>
		private readonly List<ContextMenuItemInfo> FItems = new List<ContextMenuItemInfo>();

		/// <summary>
		/// Initializes a new instance of <see cref="ParentContextMenuItemInfo"/> class.
		/// </summary>
		/// <param name="name">Menu item name</param>
		public ParentContextMenuItemInfo(string name)
			: this(name, -1)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ParentContextMenuItemInfo"/> class.
		/// </summary>
		/// <param name="name">Menu item name</param>
		/// <param name="imageIndex">The index of the image displayed on the item.</param>
		public ParentContextMenuItemInfo(string name, int imageIndex)
			: base(name, imageIndex)
		{
		}

		/// <summary>
		/// List of submenu items.
		/// </summary>
		public ICollection<ContextMenuItemInfo> Items
		{
			// Exposed as the live list: items added through this collection become the submenu
			// directly.
			get { return FItems; }
		}
	}
}

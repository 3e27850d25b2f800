using Devart.IoC;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Action-based context menu item info.
	/// </summary>
	public class ActionContextMenuItemInfo : ContextMenuItemInfo
	{
		/// <summary>
		/// Null is accepted here and kept as is; Enabled dereferences it, so a null action throws
		/// there.
		/// </summary>
		private IAction FAction;
		/// <summary>
		/// Null when built through the overloads without args, which pass null explicitly.
		/// </summary>
		private object[] FArgs;

		/// <summary>
		/// Initializes a new instance of <see cref="ActionContextMenuItemInfo"/> class.
		/// </summary>
		/// <param name="name">Menu item name</param>
		/// <param name="action">Action</param>
		public ActionContextMenuItemInfo(string name, IAction action)
			: this(name, -1, action, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ActionContextMenuItemInfo"/> class.
		/// </summary>
		/// <param name="name">Menu item name</param>
		/// <param name="action">Action</param>
		/// <param name="args">Action args</param>
		public ActionContextMenuItemInfo(string name, IAction action, params object[] args)
			: this(name, -1, action, args)
		{
		}
	
		/// <summary>
		/// Initializes a new instance of <see cref="ActionContextMenuItemInfo"/> class.
		/// </summary>
		/// <param name="name">Menu item name</param>
		/// <param name="imageIndex">The index of the image displayed on the item.</param>
		/// <param name="action">Action</param>
		public ActionContextMenuItemInfo(string name, int imageIndex, IAction action)
			: this(name, imageIndex, action, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="ActionContextMenuItemInfo"/> class.
		/// </summary>
		/// <param name="name">Menu item name</param>
		/// <param name="imageIndex">The index of the image displayed on the item.</param>
		/// <param name="action">Action</param>
		/// <param name="args">Action args</param>
		public ActionContextMenuItemInfo(string name, int imageIndex, IAction action, params object[] args)
			: base(name, imageIndex)
		{
			// No null check on the action; a null one fails only later, when Enabled is read.
			FAction = action;
			FArgs = args;
		}

		/// <summary>
		/// Gets or sets action.
		/// </summary>
		public IAction Action
		{
			get { return FAction; }
			set { FAction = value; }
		}

		/// <summary>
		/// Gets or sets action args.
		/// </summary>
		public object[] Args
		{
			// Returned as is, so a caller can change the items of the array this item holds.
			get { return FArgs; }
			set { FArgs = value; }
		}

		/// <summary>
		/// Returns <c>True</c>, if item is enabled; otherwise, <c>False</c>.
		/// </summary>
		public virtual bool Enabled
		{
			// Reads the action's own state each time, so the item follows the action without being
			// updated.
			get { return FAction.Enabled; }
		}
	}
}

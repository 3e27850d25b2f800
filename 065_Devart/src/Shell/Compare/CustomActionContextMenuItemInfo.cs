using System.Windows.Forms;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Custom context menu item info.
	/// </summary>
	public sealed class CustomActionContextMenuItemInfo : ContextMenuItemInfo
	{
		/// <summary>
		/// Plain stored flag, unlike the action-backed item, which asks its action; callers must
		/// update it themselves.
		/// </summary>
		private bool FEnabledState;
		/// <summary>
		/// Defaults to unchecked in the overload taking only a name.
		/// </summary>
		private bool FCheckedState;
		/// <summary>
		/// May be null; nothing here checks it before storing.
		/// </summary>
		private MethodInvoker FInvokeMethod;

		/// <summary>
		/// Initializes a new instance of <see cref="CustomActionContextMenuItemInfo"/> class with specified parameters.
		/// </summary>
		/// <param name="name">Name of context menu item</param>
		/// <param name="invokeMethod">Method to invoke in <c>Invoke</c> method</param>
		public CustomActionContextMenuItemInfo(string name, MethodInvoker invokeMethod)
			: this(name, -1, true, false, invokeMethod)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CustomActionContextMenuItemInfo"/> class with specified parameters.
		/// </summary>
		/// <param name="name">Name of context menu item</param>
		/// <param name="enabledState">True, if context menu item should be enabled, false otherwise</param>
		/// <param name="checkedState">True, if context menu item should be checked, false otherwise</param>
		/// <param name="invokeMethod">Method to invoke in <c>Invoke</c> method</param>
		public CustomActionContextMenuItemInfo(string name, bool enabledState, bool checkedState, MethodInvoker invokeMethod)
			: this(name, -1, enabledState, checkedState, invokeMethod)
		{
		}

		/// <summary>
		/// Initializes a new instance of <see cref="CustomActionContextMenuItemInfo"/> class with specified parameters.
		/// </summary>
		/// <param name="name">Name of context menu item</param>
		/// <param name="imageIndex">The index of the image displayed on the item</param>
		/// <param name="enabledState">True, if context menu item should be enabled, false otherwise</param>
		/// <param name="checkedState">True, if context menu item should be checked, false otherwise</param>
		/// <param name="invokeMethod">Method to invoke in <c>Invoke</c> method</param>
		public CustomActionContextMenuItemInfo(string name, int imageIndex, bool enabledState, bool checkedState, MethodInvoker invokeMethod)
			: base(name, imageIndex)
		{
			// The name-only overload passes true here and false for checked, so such items start
			// enabled and unchecked.
			FEnabledState = enabledState;
			FCheckedState = checkedState;
			FInvokeMethod = invokeMethod;
		}

		/// <summary>
		/// Gets or sets the value, indicating if context menu item should be enabled.
		/// </summary>
		public bool EnabledState
		{
			get { return FEnabledState; }
			set { FEnabledState = value; }
		}
		
		/// <summary>
		/// Gets or sets the value, indicating if context menu item should be checked.
		/// </summary>
		public bool CheckedState
		{
			get { return FCheckedState; }
			set { FCheckedState = value; }
		}

		/// <summary>
		/// Gets or sets method to invoke on context menu item click.
		/// </summary>
		public MethodInvoker InvokeMethod
		{
			// Replacing the delegate after construction changes what a click runs, with no
			// notification.
			get { return FInvokeMethod; }
			set { FInvokeMethod = value; }
		}
	}
}

using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// Indicates what action should be performed on the mouse click.
	/// </summary>
	public enum ClickExpandAction
	{
		/// <summary>
		/// No action is performed
		/// </summary>
		None,
		/// <summary>
		/// Expand the child diagram nodes on mouse click
		/// </summary>
		Expand,
		/// <summary>
		/// Toggle the display of the child diagram nodes on mouse click
		/// </summary>
		Toggle
	}
}

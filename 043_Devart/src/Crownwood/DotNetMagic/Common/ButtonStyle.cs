using Crownwood.DotNetMagic.Common;
using System.Linq;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Specifies the appearance of a control.
	/// </summary>
	public enum ButtonStyle
	{
		/// <summary>
		/// Specifies a normal pushbutton style of command button. When the user clicks a push button, it looks pressed in as long as the user holds down the left mouse button. As soon as the user releases the mouse button, the button pops back out and the command action is triggered.
		/// </summary>
		PushButton,
		/// <summary>
		/// Specifies a toggle button control that the user can click to select, the way SpeedButton controls are used in a toolbar. A toggle button is like a push button in that it appears pressed in or raised, but it retains the pressed in or raised state when the user clicks on and then releases the left mouse button. The toggle button's state changes when the user clicks on the button, either from pressed in to raised, or from raised to pressed in.
		/// </summary>
		ToggleButton
	}
}

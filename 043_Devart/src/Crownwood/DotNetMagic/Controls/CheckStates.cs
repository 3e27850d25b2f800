using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// Specifies whether the item is added to a TreeControl with a CheckBox, to TreeControl with a RadioButton or without any SpecialButton control.
	/// </summary>
	public enum CheckStates
	{
		/// <summary>
		/// The item will be added without any SpecialButton control.
		/// </summary>
		None = 0,
		/// <summary>
		/// The item will be added with a two state CheckBox.
		/// </summary>
		TwoStateCheck = 1,
		/// <summary>
		/// The item will be added with a  three state CheckBox.
		/// </summary>
		ThreeStateCheck = 2,
		/// <summary>
		/// The item will be added with a  RadioButton.
		/// </summary>
		Radio = 3
	}
}

using Crownwood.DotNetMagic.Controls;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// Specifies the different drawing styles of My Groups
	/// </summary>
	public enum DrawStyle
	{
		/// <summary>
		/// Plain mode
		/// </summary>
		Plain,
		/// <summary>
		/// Themed mode 
		/// </summary>
		Themed,
		/// <summary>
		/// Gradient mode
		/// </summary>
		Gradient
	}                   
}

using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Specifies the design of all related controls.
	/// </summary>
	public enum VisualStyle
	{
		/// <summary>
		/// Specifies the <see cref="Themes.PlainTheme"/> to be used.
		/// </summary>
		Plain = 0,
		/// <summary>
		/// Specifies the <see cref="Themes.Office2003Theme"/> to be used.		
		/// </summary>
		Office2003 = 1,
		/// <summary>
		/// Specifies the <see cref="Themes.IDE2005Theme"/> to be used.
		/// </summary>
		IDE2005 = 2,
		/// <summary>
		/// Specifies the <see cref="Themes.OfficeThemeBlue"/> to be used.
		/// </summary>
		Office2007Blue = 3,
		/// <summary>
		/// Specifies the <see cref="Themes.OfficeThemeSilver"/> to be used.
		/// </summary>
		Office2007Silver = 4,
		/// <summary>
		/// Specifies the <see cref="Themes.OfficeThemeBlack"/> to be used.
		/// </summary>
		Office2007Black = 5,
		/// <summary>
		/// Specifies the <see cref="Themes.OfficeThemeSeven"/> to be used.
		/// </summary>
		Office2007Seven = 6,
		/// <summary>
		/// Specifies the <see cref="Themes.IDE2005Theme"/> to be used. 
		/// </summary>
		IDE = 7
  }
}

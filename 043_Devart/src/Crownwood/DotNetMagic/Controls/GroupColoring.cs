using System.Linq;

namespace Crownwood.DotNetMagic.Controls
{
	/// <summary>
	/// Specifies the Color of MyGroup
	/// </summary>
	public enum GroupColoring	
	{
		/// <summary>
		/// Takes the MyGroup color from the control properties.
		/// </summary>
		ControlProperties,
		/// <summary>
		/// Light Blue color scheme comapatible with OutLook2003 theme
		/// </summary>
		Office2003Light,
		/// <summary>
		/// Dark Blue color scheme comapatible with OutLook2003 theme
		/// </summary>
		Office2003Dark,
		/// <summary>
		/// Light Blue color scheme comapatible with OutLook2007 theme
		/// </summary>
		Office2007BlueLight,
		/// <summary>
		/// Dark Blue color scheme comapatible with OutLook2007 theme
		/// </summary>
		Office2007BlueDark,
		/// <summary>
		/// Light Silver color scheme comapatible with OutLook2007 theme
		/// </summary>
		Office2007SilverLight,
		/// <summary>
		/// Dark Silver color scheme comapatible with OutLook2007 theme
		/// </summary>
		Office2007SilverDark,
		/// <summary>
		/// Light Black color scheme comapatible with OutLook2007 theme
		/// </summary>
		Office2007BlackLight,
		/// <summary>
		/// Dark Black color scheme comapatible with OutLook2007 theme
		/// </summary>
		Office2007BlackDark
	};
}

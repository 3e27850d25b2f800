using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Specifies the theme for the Office2007 visual style.	
	/// </summary>
	public enum Office2007Theme
	{
		/// <summary>
		/// Specifies the blue theme colors.
		/// </summary>
		Blue = 0,
		/// <summary>
		/// Specifies the silver theme colors.
		/// </summary>
		Silver = 1,
		/// <summary>
		/// Specifies the black theme colors.
		/// </summary>
		Black = 2,
		/// <summary>
		/// Specifies the seven theme colors.
		/// </summary>
		Seven = 3
	}
}

using Crownwood.DotNetMagic.Common;

namespace Crownwood.DotNetMagic.Common
{
	/// <summary>
	/// Specifies one edge of a control
	/// </summary>
	public enum Edge
	{
		/// <summary>
		/// Top edge of control
		/// </summary>
		Top = 0,
		/// <summary>
		/// Left edge of control
		/// </summary>
		Left = 1,
		/// <summary>
		/// Bottom edge of control
		/// </summary>
		Bottom = 2,
		/// <summary>
		/// Right edge of control
		/// </summary>
		Right = 3,
		/// <summary>
		/// Do not draw any edges
		/// </summary>
		None = 4
	}
}

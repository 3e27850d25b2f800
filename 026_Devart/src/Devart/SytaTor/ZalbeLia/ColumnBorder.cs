using System;

namespace Devart.SytaTor.ZalbeLia
{
	/// <summary>
	/// Enumerates possible border styles.
	/// </summary>
	[Flags]
	public enum ColumnBorder
	{
		/// <summary>
		/// No border.
		/// </summary>
		None = 0,

		/// <summary>
		/// Only Left border is displayed.
		/// </summary>
		Left = 1,

		/// <summary>
		/// Only Right border is displayed.
		/// </summary>
		Right = 2,

		/// <summary>
		/// Only Top border is displayed.
		/// </summary>
		Top = 4,
		
		/// <summary>
		/// Only Bottom border is displayed.
		/// </summary>
		Bottom = 8,

		/// <summary>
		/// Border in the middle of column is displayed.
		/// </summary>
		Line = 16,

		/// <summary>
		/// Left, Right, Top, Bottom and middle borders are displayed.
		/// </summary>
		All = 31
	}
}

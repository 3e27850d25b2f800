using System;
using Devart;

namespace Devart.SytaTor
{
	/// <summary>
	/// Extensions functions for the <see cref='DateTime'/>.
	/// </summary>
	public static class DateTimeExtensions
	{
		#region extensions
		/// <summary>
		/// Determines whether the specified value is between two dates.
		/// </summary>
		/// <param name="value">The specified value.</param>
		/// <param name="x">The first date in the time range.</param>
		/// <param name="y">The second date in the time range.</param>
		public static bool BelongToInterval(this DateTime value, DateTime x, DateTime y)
		{
			// The bounds may come in either order. Both ends are excluded, so a value equal to x
			// or y is not inside the interval.
			return (x < y)
				? value > x && value < y
				: value > y && value < x;
		}
		#endregion
	}
}

/*
 * Edits the fraction of a second in a masked date-time as one number: the fraction is scaled to
 * the mask's digit count, and applying a number rebuilds the time from its whole second.
 */
namespace Devart.SytaTor.UI.Editors
{
	using System;
	using System.Windows.Forms;

	using DevExpress.Utils;

	using DevExpress.XtraEditors;
	using DevExpress.XtraEditors.Controls;
	using DevExpress.XtraEditors.Mask;
	using DevExpress.XtraEditors.Registrator;
	using DevExpress.XtraEditors.Repository;
	using DevExpress.XtraEditors.ViewInfo;
	using DevExpress.XtraEditors.Popup;

using DevExpress.Data.Mask;
using System.Drawing.Design;
using System.Globalization;

#pragma warning disable 1591

	public class DateTimeMaskFormatElementMicrosecond : DateTimeNumericRangeFormatElementEditable
	{
		public DateTimeMaskFormatElementMicrosecond(string mask, DateTimeFormatInfo dateTimeFormatInfo)
			: base(mask, dateTimeFormatInfo, DateTimePart.Time)
		{
		}

		public int EditorMaxValue
		{
			get
			{
				// Largest number the field accepts, capped at six digits; a three-letter mask
				// gives 999.
				return (int)Math.Pow(10, Math.Min(Mask.Length, 6)) - 1;
			}
		}

		public int EditorCoeff
		{
			get
			{
				// Ticks per unit of the last digit: a second has 10^7 ticks, so three digits give
				// 10^4 = 10000.
				return (int)Math.Pow(10, 7 - Math.Min(Mask.Length, 6));
			}
		}

		public override DevExpress.Data.Mask.DateTimeElementEditor CreateElementEditor(DateTime editedDateTime)
		{
			var temp = new DateTime(editedDateTime.Year, editedDateTime.Month, editedDateTime.Day, editedDateTime.Hour, editedDateTime.Minute, editedDateTime.Second);
			// The sub-second tick count is under 10^7, so it fits an int; division truncates, so
			// 1234567 ticks with coefficient 10000 give 123.
			return new DateTimeNumericRangeElementEditor((int)(editedDateTime.Ticks - temp.Ticks) /
				EditorCoeff, 0, EditorMaxValue, Mask.Length, Mask.Length);
		}

		public override DateTime ApplyElement(int result, DateTime editedDateTime)
		{
			var temp = new DateTime(editedDateTime.Year, editedDateTime.Month, editedDateTime.Day, editedDateTime.Hour, editedDateTime.Minute, editedDateTime.Second);
			// Ticks finer than the mask's last digit are dropped here.
			return temp.AddTicks(result * EditorCoeff);
		}
		}
}
#pragma warning restore 1591

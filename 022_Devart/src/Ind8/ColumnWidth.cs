/*
 * Holds a column width as an integer in either UnEE.Pixels or UnEE.Percent and converts it to an
 * actual width against a total width.
 */
using System;

namespace Ind8
{
	internal struct ColumnWidth
	{
		private int value;
		private readonly UnEE unit;
		public ColumnWidth(int width) : this(width, UnEE.Pixels) {
		}
		public ColumnWidth(int width, UnEE widthUnit){
			// Every field must be assigned before SetValue can be called from inside a struct
			// constructor.
			value = -1;
			unit = widthUnit;
			SetValue(width);
		}
		public int GetValue(){
			return value;
		}
		public void SetValue(int width) {
			// Only Percent values above 100 are rejected; negative values pass in either unit.
			if (GetUnit() == UnEE.Percent && width > 100) {
				throw new ArgumentException("Unacceptable value for the property Width. Value is " + width.ToString());
			}
			value = width;
		}
		public UnEE GetUnit() {
			return unit;
		}
		public int GetActualWidth(int totalWidth) {
			if (GetUnit() != UnEE.Percent) {
				return value;
			}
			// For example, a total of 250 at 30 percent gives 2.5 * 30 = 75, and any fraction is
			// dropped by the cast.
			return (int)((double)totalWidth / 100.0 * (double)value);
		}
	}
}

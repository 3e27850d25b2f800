/*
 * Stores a width amount with a unit, which is pixels unless another unit is given; percent values
 * over 100 are rejected.
 */
using System;

namespace Devart.SytaTor.ZalbeLia.Layout
{
	internal struct ParameterWidth
	{
		private int value;

		private readonly WidthUnit unit;

		public ParameterWidth(int value)
			: this(value, WidthUnit.Pixels)
		{
		}

		public ParameterWidth(int value, WidthUnit unit)
		{
			// The struct must be fully assigned before the Value setter can run, so value first
			// gets a placeholder.
			this.value = -1;
			this.unit = unit;
			Value = value;
		}

		public int Value
		{
			get
			{
				return value;
			}
			set
			{
				if (Unit == WidthUnit.Percent && value > 100)
				{
					throw new ArgumentException("Unacceptable value for the property Width. Value is " + value);
				}
				this.value = value;
			}
		}

		public WidthUnit Unit
		{
			get
			{
				return unit;
			}
		}

		public int GetActualWidth(int availableWidth)
		{
			if (Unit != WidthUnit.Percent)
			{
				return value;
			}
			// For example, 30 percent of 250 is 75; any fraction is truncated.
			return (int)((double)availableWidth / 100.0 * (double)value);
		}
	}
}

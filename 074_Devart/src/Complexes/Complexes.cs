/*
 * Pairs two values into a struct and orders such pairs. The comparer first consults an optional
 * priority comparison, and only when that is absent or reports a tie does it fall back to
 * comparing Real, then Imaginary.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using Complexes;

namespace Complexes
{
	internal struct ComplexValue<TReal, TImaginary>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComplexValue(TReal real, TImaginary imaginary)
		{
			this.Real = real;
			this.Imaginary = imaginary;
		}

		public TReal Real;

		public TImaginary Imaginary;
	}
}

namespace ComplexComparers
{
	internal sealed class ComplexComparer<TReal, TImaginary> : IComparer<ComplexValue<TReal, TImaginary>> where TReal : IComparable<TReal> where TImaginary : IComparable<TImaginary>
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComplexComparer()
		{
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public ComplexComparer(Comparison<ComplexValue<TReal, TImaginary>> priorityComparer)
		{
			this.priorityComparison = priorityComparer;
		}

		/// <summary>
		/// Example: with no priority comparison, (1, 5) against (1, 2) ties on Real, so the result
		/// comes from Imaginary and is positive.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(ComplexValue<TReal, TImaginary> x, ComplexValue<TReal, TImaginary> y)
		{
			int result;
			if (this.priorityComparison != null)
			{
				result = this.priorityComparison(x, y);
				if (result != 0)
				{
					return result;
				}
			}
			result = x.Real.CompareTo(y.Real);
			if (result != 0)
			{
				return result;
			}
			return x.Imaginary.CompareTo(y.Imaginary);
		}

		private Comparison<ComplexValue<TReal, TImaginary>> priorityComparison;
	}
}

/*
 * Orders pairs of two independently comparable values. ComplexNumber only holds the two fields.
 * ComplexNumberComparer sorts pairs by an optional caller-supplied comparison first, then by Real,
 * then by Imaginary.
 */
using System;
using System.Collections.Generic;

namespace Devart.Shell.TextCompare
{
  internal struct ComplexNumber<TReal, TImaginary>
  {
    public TReal Real;
    public TImaginary Imaginary;

    public ComplexNumber(TReal real, TImaginary imaginary)
    {
      this.Real = real;
      Imaginary = imaginary;
    }
  }

  internal sealed class ComplexNumberComparer<TReal, TImaginary> : IComparer<ComplexNumber<TReal, TImaginary>>
    where TReal : IComparable<TReal>
    where TImaginary : IComparable<TImaginary>
  {
    private Comparison<ComplexNumber<TReal, TImaginary>> comparison;

    public ComplexNumberComparer()
    {
    }

    public ComplexNumberComparer(Comparison<ComplexNumber<TReal, TImaginary>> comparison)
    {
      this.comparison = comparison;
    }

    /// <summary>
    /// A non-zero result from the supplied comparison decides the order; zero, or no comparison
    /// (parameterless constructor), falls through to Real and then Imaginary. Example: (1, 5)
    /// against (1, 3) with no comparison ties on Real, then 5 against 3 gives a positive result.
    /// </summary>
    public int Compare(ComplexNumber<TReal, TImaginary> x, ComplexNumber<TReal, TImaginary> y)
    {
      int result;
      if (this.comparison != null)
      {
        result = this.comparison(x, y);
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
  }
}

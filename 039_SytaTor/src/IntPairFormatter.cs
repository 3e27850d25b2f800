using System;
using System.Resources;
using System.Globalization;

using Devart.Common;
using Devart.Shell;

internal sealed class IntPairFormatter : IFormatProvider, ICustomFormatter
{
  // Methods
  public IntPairFormatter(int iCurrent, int iTotal)
  {
    this.Current = iCurrent;
    this.Total = iTotal;
  }

  public object GetFormat(Type type)
  {
    return this;
  }

  public string Format(string format, object arg, IFormatProvider formatProvider)
  {
    return String.Format(ServiceManager.CultureInfo, b3.a(""), this.Current, this.Total);
  }

  internal static Type ResourceType = typeof(Devart.SytaTor.SR);

  // Fields
  private int Current;
  private int Total;
}

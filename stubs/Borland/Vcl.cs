// Stand-in for the Delphi for .NET VCL runtime (Borland.Vcl): the handle attribute, the BCD and SQL time stamp
// records that cross to native drivers, and the units the driver loader names (SysUtils' string helpers among them).
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Borland.Vcl
{
  /// <summary>Marks an IntPtr as a Windows handle (THandle).</summary>
  [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.ReturnValue)]
  public sealed class THandleAttribute : Attribute
  {
  }

  /// <summary>A binary coded decimal as native drivers pass it: precision, sign and scale, and 32 nibble pairs.</summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct TBcd
  {
    public byte Precision;
    public byte SignSpecialPlaces;
    [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
    public byte[] Fraction;
  }

  [StructLayout(LayoutKind.Sequential)]
  public struct TSQLTimeStamp
  {
    public short Year;
    public ushort Month;
    public ushort Day;
    public ushort Hour;
    public ushort Minute;
    public ushort Second;
    public uint Fractions;
  }
}

namespace Borland.Vcl.Units
{
  public sealed class SysUtils
  {
    public static string IntToStr(int value) => value.ToString(CultureInfo.InvariantCulture);

    public static int StrToIntDef(string text, int defaultValue) =>
      int.TryParse(text?.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;

    /// <summary>Drops leading and trailing spaces and control characters.</summary>
    public static string Trim(string text) => text?.Trim(' ', '\t', '\r', '\n', '\0');

    public static void FreeAndNil(ref object instance)
    {
      object freed = instance;
      instance = null;
      (freed as IDisposable)?.Dispose();
    }
  }

  public sealed class Classes { }

  public sealed class FMTBcd { }

  public sealed class SqlTimSt { }

  public sealed class Windows { }
}

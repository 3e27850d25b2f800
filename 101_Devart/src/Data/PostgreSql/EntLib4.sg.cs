/*
 * Static numeric helpers. Identity returns its argument unchanged, and ShiftRightArithmetic adds a
 * correction for negative input; long shift counts are cast to int.
 */
namespace Devart.Data.PostgreSql
{
  internal class ArithmeticShift
  {
    public static long Identity(long param)
    {
      return param;
    }

    public static ulong Identity(ulong param)
    {
      return param;
    }

    public static float Identity(float param)
    {
      return param;
    }

    public static double Identity(double param)
    {
      return param;
    }

    public static int ShiftRightArithmetic(int param, int bits)
    {
      if (param >= 0)
        return param >> bits;

      // For -8 >> 1 the shift gives -4; ~1 masks to 30, and 2 << 30 wraps to int.MinValue, so the
      // sum wraps to 2147483644, which is the zero-filled shift of -8.
      return (param >> bits) + (2 << ~bits);
    }

    public static int ShiftRightArithmetic(int param, long bits)
    {
      return ShiftRightArithmetic(param, (int)bits);
    }

    public static long ShiftRightArithmetic(long param, int bits)
    {
      if (param >= 0)
        return param >> bits;

      return (param >> bits) + (2L << ~bits);
    }

    public static long ShiftRightArithmetic(long param, long bits)
    {
      return ShiftRightArithmetic(param, (int)bits);
    }
  }
}

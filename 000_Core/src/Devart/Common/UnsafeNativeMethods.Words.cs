namespace Devart.Common
{
	/// <summary>
	/// The low and high words of a message's packed value (a point in a mouse message's LParam), signed,
	/// as screen coordinates left of or above the first monitor are negative.
	/// </summary>
	public static partial class UnsafeNativeMethods
	{
		public static int LoWord(int value)
		{
			return (short)(value & 0xFFFF);
		}

		public static int HiWord(int value)
		{
			return (short)((value >> 16) & 0xFFFF);
		}
	}
}

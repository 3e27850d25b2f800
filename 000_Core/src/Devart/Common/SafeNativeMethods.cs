namespace Devart.Common
{
	/// <summary>Windows constants of the GDI calls (UnsafeNativeMethods.BitBlt).</summary>
	public static class SafeNativeMethods
	{
		/// <summary>How BitBlt combines the source with the destination.</summary>
		public enum TernaryRasterOperations
		{
			/// <summary>Copies the source as it is.</summary>
			SRCCOPY = 0x00CC0020
		}
	}
}

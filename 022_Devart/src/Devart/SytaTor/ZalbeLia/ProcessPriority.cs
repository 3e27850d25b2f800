/*
 * Priority levels from 0 to 500 in steps of 100, held as plain int constants.
 */
namespace Devart.SytaTor.ZalbeLia
{
	public static class ProcessPriority
	{
		public const int None = 0x0;
		public const int Low = 0x64;
		public const int BelowMedium = 0xC8;
		public const int Medium = 0x12C;
		public const int AboveMedium = 0x190;
		public const int High = 0x1F4;		
	}	
}

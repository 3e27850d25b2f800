/*
 * Smart tag kinds as plain int constants rather than an enum: 0 means none, 1 to 5 are expansions,
 * and 101 and 102 are implementations.
 */
namespace Devart.SytaTor.ZalbeLia.Core.Features.SmartTag
{
	public static class SmartTagType
	{
		public const int None = 0;
		public const int ExpandAsterisk = 1;
		public const int ExpandInsertStatement = 2;
		public const int ExpandUpdateStatement = 3;
		public const int ExpandRoutineBody = 4;
		public const int ExpandExecStatement = 5;
		public const int ImplementPackage = 101;
		public const int ImplementPackageRoutine = 102;
	}
}

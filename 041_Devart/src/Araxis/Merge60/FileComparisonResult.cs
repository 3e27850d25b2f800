/*
 * The same int enum is declared in three namespaces, and the values 0 to 2 must match what each
 * GetResult returns.
 */
namespace Araxis.Merge60
{
	internal enum FileComparisonResult : int
	{
		fcrSame = 0,
		fcrDifferent = 1,
		fcrError = 2,
	}
}

namespace Araxis.Merge65
{
	internal enum FileComparisonResult : int
	{
		fcrSame = 0,
		fcrDifferent = 1,
		fcrError = 2,
	}
}

namespace Araxis.Merge70
{
	internal enum FileComparisonResult : int
	{
		fcrSame = 0,
		fcrDifferent = 1,
		fcrError = 2,
	}
}

/*
 * Two values, All = 0 and Any = 1; the default is All.
 */
namespace Devart.SytaTor {
	public enum MatchTypes {
		All = 0,
		Any = 1
	}
}

/*
 * Match record that adds a position and a found flag to MatchInfo.
 */
namespace FoDi
{
	internal class SimpleMatchInfo : MatchInfo
	{
		public int Position;
		public bool Found;
	}
}

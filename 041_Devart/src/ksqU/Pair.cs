/*
 * A mutable pair of two values held in public fields.
 */
namespace ksqU
{
	internal struct Pair<TFirst, TSecond>
	{
		public TFirst First;

		public TSecond Second;

		public Pair(TFirst first, TSecond second)
		{
			First = first;
			Second = second;
		}
	}
}

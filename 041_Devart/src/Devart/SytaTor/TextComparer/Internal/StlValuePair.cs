/*
 * A mutable pair of two values, ordered by StlValuePairComparer.
 */
namespace Devart.SytaTor.TextComparer.Internal;

internal struct StlValuePair<TFirst, TSecond>
{
	public TFirst First;

	public TSecond Second;

	public StlValuePair(TFirst first, TSecond second)
	{
		First = first;
		Second = second;
	}
}

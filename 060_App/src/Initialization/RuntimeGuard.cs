/*
 * Supplies an empty static Touch method that constructors call.
 */
using System.Runtime.CompilerServices;

namespace Initialization
{
	internal class RuntimeGuard
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		internal static void Touch()
		{
		}
	}
}

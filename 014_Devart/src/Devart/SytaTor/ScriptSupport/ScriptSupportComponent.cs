/*
 * Declares a script support component whose only member is an empty constructor.
 */
using System.Runtime.CompilerServices;

namespace Devart.SytaTor.ScriptSupport
{
	class ScriptSupportComponent
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ScriptSupportComponent()
		{
		}

	}
}

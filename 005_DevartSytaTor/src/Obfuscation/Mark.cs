/*
 * Holds a counter that SomeMethod raises by one on each call.
 */
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Obfuscation
{
	public class Mark
	{
		internal int Counter;
		public void SomeMethod()
		{
			Counter++;
		}
		public Mark()
		{ }
	}
}

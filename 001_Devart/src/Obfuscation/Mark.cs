/*
 * Holds an internal counter that SomeMethod raises by one on each call.
 */
namespace Obfuscation
{
	public class Mark
	{
		internal int count;
		public void SomeMethod ()
		{
			this.count++;
		}
		public Mark ()
		{
		}
	}
}

/*
 * Empty internal class with only a parameterless constructor; it holds no state or behavior.
 */
namespace Devart.SytaTor.ZalbeLia.Integration
{
	internal class ReservedTypeA
	{
		public ReservedTypeA()
		{
		}
	}
}

/*
 * Creates a WsdlReader and calls ReadWsdl on it once.
 */
namespace Devart.Data.Magento
{
	public static class WsdlReaderTest
	{
		public static void Do()
		{
			WsdlReader reader = new WsdlReader();
			reader.ReadWsdl();
		}
	}
}

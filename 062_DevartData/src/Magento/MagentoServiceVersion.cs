/*
 * Enumerates two Magento service versions, Ver1 and Ver2, as selectable values.
 */
using System.Reflection;

namespace Devart.Data.Magento
{
	[Obfuscation]
	public enum MagentoServiceVersion
	{
		Ver1,
		Ver2
	}
}

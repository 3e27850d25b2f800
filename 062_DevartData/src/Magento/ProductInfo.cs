using System;

namespace Devart.Data.Magento
{
	public class ProductInfo
	{
		public const string VersionBase = "1.0.0";
		public const string Version = VersionBase + ".0";
	}
}

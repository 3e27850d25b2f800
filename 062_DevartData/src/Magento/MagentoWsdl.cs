/*
 * Loads the bundled Magento type metadata once, in the static constructor: the embedded resource
 * is gzip-decompressed and read as JSON into Metadata.
 */
using System.Reflection;
using System.IO;
using System.Runtime.Serialization.Json;
using System.IO.Compression;

namespace Devart.Data.Magento
{
	[Obfuscation]
	internal static class MagentoWsdl
	{
		internal readonly static WsdlMetadata Metadata;

		static MagentoWsdl()
		{
			DataContractJsonSerializer ser = new DataContractJsonSerializer(typeof(WsdlMetadata));
			using (Stream s = typeof(MagentoWsdl).Assembly.GetManifestResourceStream("Devart.Data.Magento.Service.Magento.metadata"))
			using (GZipStream gsw = new GZipStream(s, CompressionMode.Decompress))
				Metadata = (WsdlMetadata)ser.ReadObject(gsw);
		}
	}
}

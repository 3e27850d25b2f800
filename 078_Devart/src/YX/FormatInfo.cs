/*
 * Holds in public fields a provider GUID, an extension GUID, an extension string and an image, all
 * set by its constructor.
 */
using System;
using System.Drawing;

namespace YX
{
	sealed class FormatInfo
	{
		public Guid _providerGuid;
		public Guid _extGuid;
		public string _ext;
		public Image _image;
	
		public FormatInfo(Guid providerGuid, Guid extGuid, string ext, Image image)
		{
			_providerGuid	= providerGuid;
			_extGuid		= extGuid;
			_ext			= ext;
			_image			= image;
		}
	}
}

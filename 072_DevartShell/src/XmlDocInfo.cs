/*
 * Holds one open-document entry read from an XML element's attributes. Load11 takes the attributes
 * as they are. Load10 reads the same way and then remaps the image id through AdjustImageId.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;

using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.Shell
{
	/// <summary>
	/// Summary description for XmlDocInfo.
	/// </summary>
	internal class XmlDocInfo
	{
		public string Name { get; set; }

		public string File { get; set; }

		public Encoding EncodingValue { get; set; }

		public bool IsModified { get; set; }

		public bool IsNew { get; set; }

		public string TempFile { get; set; }

		public Guid EditorFactory { get; set; }

		public Guid Category { get; set; }

		public int ImageId { get; set; }

		public bool IsActive { get; set; }

		public string Tooltip { get; set; }

		public static XmlDocInfo Load10(XmlTextReader xmlIn)
		{
			XmlDocInfo docInfo = XmlDocInfo.Load11(xmlIn);
			docInfo.ImageId = AdjustImageId(docInfo.ImageId);
			return docInfo;
		}

		public static XmlDocInfo Load11(XmlTextReader xmlIn)
		{
			// The modified, new and active flags are true whenever the attribute is present and
			// non-empty, so modified="false" still yields true. The editorFactory and imageId
			// attributes must be present and valid, because a missing one makes new Guid or
			// int.Parse throw.
			XmlDocInfo docInfo = new XmlDocInfo
			{
				Name = xmlIn.GetAttribute("name"),
				File = xmlIn.GetAttribute("file"),
				EncodingValue = null,
				IsModified = !String.IsNullOrEmpty(xmlIn.GetAttribute("modified")),
				IsNew = !String.IsNullOrEmpty(xmlIn.GetAttribute("new")),
				TempFile = xmlIn.GetAttribute("cachefile"),
				EditorFactory = new Guid(xmlIn.GetAttribute("editorFactory")),
				Category = Guid.Empty,
				ImageId = int.Parse(xmlIn.GetAttribute("imageId")),
				IsActive = !String.IsNullOrEmpty(xmlIn.GetAttribute("active")),
				Tooltip = xmlIn.GetAttribute("tooltip"),
			};

			// EncodingValue stays null unless encCodePage holds a code page number.
			string tmpAttr = xmlIn.GetAttribute("encCodePage");
			if (!String.IsNullOrEmpty(tmpAttr))
			{
				docInfo.EncodingValue = Encoding.GetEncoding(int.Parse(tmpAttr));
			}

			string categoryAttr = xmlIn.GetAttribute("categoryId");
			if (!String.IsNullOrEmpty(categoryAttr))
			{
				docInfo.Category = new Guid(categoryAttr);
			}
			return docInfo;
		}

		private static int AdjustImageId(int commandId)
		{
			switch (commandId)
			{
				case 1001:
					return 801;
				case 1019:
					return 3525;
				default:
					// Other ids are shifted by an offset chosen per block of one hundred. 1805
					// falls in block 1800 and becomes 1505, and 4150 falls in block 4100 and
					// becomes 10350. An id in an unlisted block, such as 500, is returned
					// unchanged.
					int index = 100 * (commandId / 100);
					int correction = 0;
					switch (index)
					{
						case 1000:
							correction = -200;
							break;
						case 1800:
							correction = -300;
							break;
						case 2600:
							correction = -700;
							break;
						case 4100:
							correction = 6200;
							break;
						case 4200:
							correction = -1600;
							break;
						case 4800:
							correction = -1800;
							break;
						case 10200:
							correction = -6700;
							break;
						case 20000:
							correction = -16900;
							break;
						case 30000:
							correction = -26300;
							break;
					}
					return commandId + correction;
			}
		}
	}
}

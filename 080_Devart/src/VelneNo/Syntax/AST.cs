/*
 * Typed list wrappers over GeometryHelper that the XML highlighter's node classes use. Each
 * indexer reads through the base indexer with an `as` cast, so an element of another type comes
 * back as null rather than throwing.
 */
using VelneNo.Common;

namespace VelneNo.Syntax
{
	internal class XmlNodeList : VelneNo.Common.GeometryHelper, IXmlNodeContainerCollection
	{
		public HighlightRun this[int nIndex] { get { return base[nIndex] as HighlightRun; } set { base[nIndex] = value; } }
		public XmlNodeList() : base() {}
	}

	internal class XmlItemList : VelneNo.Common.GeometryHelper, IXmlNodeCollection
	{
		public XmlNode this[int nIndex] { get { return base[nIndex] as XmlNode; } set { base[nIndex] = value; } }
		public XmlItemList() : base() {}
	}

	internal class XmlAttributeList : VelneNo.Common.GeometryHelper, IXmlElementCollection
	{
		public LineEntry this[int nIndex] { get { return base[nIndex] as LineEntry; } set { base[nIndex] = value; } }
		public XmlAttributeList() : base() {}
	}
}

/*
 * Pairs an element kind with its focus info, both fixed at construction; FilterLabelInfoViewInfo
 * reads the kind from text tags.
 */
using System;
namespace DevExpress.LegacyFiltering
{
	public class NodeElement
	{
		private FilterControlFocusInfo focusInfo;
		private ElementType elementType;
		public NodeElement(FilterControlFocusInfo focusInfo, ElementType type)
		{
			this.focusInfo = focusInfo;
			this.elementType = type;
		}
		public ElementType Type
		{
			get { return elementType; }
		}
		public FilterControlFocusInfo GetFocusInfo()
		{
			return focusInfo;
		}
	}
}

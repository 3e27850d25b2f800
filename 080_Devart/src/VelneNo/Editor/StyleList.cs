/*
 * ArrayList of styles; GetStyle yields null for an entry that is not an IStyle.
 */
using System.Collections;

namespace VelneNo.Editor
{
	[System.Reflection.DefaultMember("Item")]
	internal class StyleList: ArrayList, IStyleList
	{
		public IStyle GetStyle(int index)
		{
			return this[index] as IStyle;
		}
		
		public void SetStyle(int index, IStyle style)
		{
			this[index] = style;
		}
	}
}

using System.Collections;

namespace VelneNo.Editor
{
	/// <summary>
	/// An untyped list of styles. GetStyle yields null for an entry that is not an IStyle.
	/// </summary>
	[System.Reflection.DefaultMember("Item")]
	internal class StyleList: ArrayList, IStyleList
	{
		public IStyle GetStyle(int A_0)
		{
			return this[A_0] as IStyle;
		}
		
		public void SetStyle(int A_0, IStyle A_1)
		{
			this[A_0] = A_1;
		}
	}
}

/*
 * Exposes fixed Guid values as public static read-only fields so other code can refer to them by
 * name. The class holds no instance state.
 */
using System;

namespace Devart.SytaTor.Vs
{
	/// <summary>
	/// Const collection for all guids in application
	/// </summary>
	public class GuidList
	{
		public GuidList()
		{
		}

		/// <summary>
		/// Each Guid is parsed once from its string literal, when the class is first used.
		/// </summary>
		public static readonly Guid guidDbToolsPkg = new Guid("39E9E59C-8300-4c33-8891-EC7769533530");
		public static readonly Guid guidDbToolsMenuGrp = new Guid("3C13BEF3-605A-4f8c-B99B-9DCFCAFA9257");
		public static readonly Guid guidDbToolsCmdSet = new Guid("C64BC9B6-C3EC-4dfa-81CA-50F88271BB0F");
		public static readonly Guid guidDbToolsEditor = new Guid("0BB3D7C1-82F9-49b0-8EAA-04DF75EA98C6");
		public static readonly Guid TextEditorPopup = new Guid("84F96DFF-6A15-4a59-89E5-4C5A184479FE");
	}
}

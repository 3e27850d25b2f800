using System;

namespace Devart.Shell.Vs
{
	/// <summary>
	/// Keeps definitions for all guids used in the package
	/// </summary>
	class GuidList
	{
		/// <summary>
		/// Same value as CommandBars.PopupCodeEditorID; both must change together.
		/// </summary>
		public static readonly Guid TextEditorPopup = new Guid("84F96DFF-6A15-4a59-89E5-4C5A184479FE");
	}
}

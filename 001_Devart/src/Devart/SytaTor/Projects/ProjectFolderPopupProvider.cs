/*
 * Registers the menu entries for a project folder's context menu: add new file, add existing file,
 * and add folder. All three are in the Project group, at 310, 320 and 330.
 */
using System;

using Devart.Common;

using Devart.Shell;
using Devart.Shell.Utils;

namespace Devart.SytaTor.Projects
{	
	/// <summary>
	/// Provides context menu for project folders
	/// </summary>
	public class ProjectFolderPopupProvider : PopupProvider
	{
		protected const int SpecificMenuPosition = 300;
		
		#region Construction
		
		public ProjectFolderPopupProvider(Type objectType, string commandGroup) 
			: base(objectType, commandGroup, string.Empty)
		{ }
	
		#endregion
		
		#region Implementation
		
		protected override void Initialize(string commandGroup, string commandPrefix)
		{
			// Positions are offsets from SpecificMenuPosition, so the entries stay together in
			// that order.
			RegisterCommandInfo("AddNewFile", "Project", SpecificMenuPosition + 10, CommandBarControlType.Default);
			RegisterCommandInfo("AddExFile", "Project", SpecificMenuPosition + 20, CommandBarControlType.Default);
			RegisterCommandInfo("AddFolder", "Project", SpecificMenuPosition + 30, CommandBarControlType.Default);
		}

		#endregion Implementation
	}
}

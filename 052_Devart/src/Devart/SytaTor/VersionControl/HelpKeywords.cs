/*
 * Defines the help keywords for the version-control dialogs, wizard pages and documents, and
 * registers a web keyword table that maps each of them to a help topic name. Registration happens
 * in the static constructor, so it runs once, the first time any keyword field is read, for
 * example through RepositoryManagerForm.HelpKeyword.
 */
using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
	static class HelpKeywords
	{
		public static readonly string CreateFolderDialogBox = "Devart.SytaTor.VersionControl.CreateFolderForm";
		public static readonly string CheckDependencyForm = "Devart.SytaTor.VersionControl.CheckDependencyForm";
		public static readonly string SourceControlDocumentOptions = "Devart.SytaTor.VersionControl.SourceControlDocumentOptions";
		public static readonly string DatabaseScriptsFolder = "Devart.SytaTor.VersionControl.DatabaseScriptsFolderForm";
		public static readonly string RepositoryManagerDialogBox = "Devart.SytaTor.VersionControl.RepositoryManagerForm";
		public static readonly string RepositoryEditorDialogBox = "Devart.SytaTor.VersionControl.RepositoryEditorForm";
		public static readonly string NewWorkspaceWizard = "R2m5.O2RF";
		public static readonly string LinkWizardLinkPage = "Devart.SytaTor.VersionControl.LinkWizardLinkPage";
		public static readonly string LinkWizardProgressPage = "Devart.SytaTor.VersionControl.LinkWizardProgressPage";
		public static readonly string LinkWizardFinishPage = "Devart.SytaTor.VersionControl.LinkWizardFinishPage";
		public static readonly string ChangesHistory = "Devart.SytaTor.VersionControl.ChangesHistory";

		/// <summary>
		/// Field initializers run before this body, so every key below is already set when the
		/// table is built. Because the constructor is explicit, the table is registered on first
		/// access to any field and not at some earlier, unspecified time.
		/// </summary>
		static HelpKeywords()
		{
			// Keys must be distinct: a duplicate would make the collection initializer throw
			// ArgumentException, and that would surface as a TypeInitializationException on this
			// and every later use of the class. Each of the eleven fields above has exactly one
			// entry.
			CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>
				{
					{
						CreateFolderDialogBox,
						"Create_Folder_Dialog_Box"
					},
					{
						CheckDependencyForm,
						"Dependencies_Dialog_Box"
					},
					{
						DatabaseScriptsFolder,
						"Select_Database_Scripts_Folder_Dialog_Box"
					},
					{
						RepositoryManagerDialogBox,
						"Repository_Manager_Dialog_Box"
					},
					{
						ChangesHistory,
						"Changes_History_Document"
					},
                    {
						RepositoryEditorDialogBox,
						"Source_Control_Repository_Properties_Dialog_Box"
					},
					{
						NewWorkspaceWizard,
						"New_Workspace_Dialog_Box"
					},
					{
						LinkWizardLinkPage,
						"Link_Link_Database_To_Source_Control_Wizard"
					},
					{
						LinkWizardProgressPage,
						"Progress_Link_Database_To_Source_Control_Wizard"
					},
					{
						LinkWizardFinishPage,
						"Finish_Link_Database_To_Source_Control_Wizard"
					},
				    {
				        SourceControlDocumentOptions,
				        "Source_Control_Options_Dialog_Box"
				    }
				});
		}
	}
}

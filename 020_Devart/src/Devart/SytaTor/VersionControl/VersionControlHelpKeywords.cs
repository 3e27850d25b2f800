/*
 * Help keywords for version control forms and documents, each built from the namespace and a form
 * or page name. Before any member is first used, the static constructor registers these keywords
 * with CommonHelpKeywords in a table that maps each one to a web help topic name. Since
 * registration lives in the type initializer, it happens once per application domain.
 */
using System.Collections.Generic;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
	internal static class VersionControlHelpKeywords
	{
		public static readonly string CreateFolderForm = "Devart.SytaTor.VersionControl.CreateFolderForm";

		public static readonly string CheckDependencyForm = "Devart.SytaTor.VersionControl.CheckDependencyForm";

		public static readonly string SourceControlDocumentOptions = "Devart.SytaTor.VersionControl.SourceControlDocumentOptions";

		public static readonly string DatabaseScriptsFolderForm = "Devart.SytaTor.VersionControl.DatabaseScriptsFolderForm";

		public static readonly string RepositoryManagerForm = "Devart.SytaTor.VersionControl.RepositoryManagerForm";

		public static readonly string RepositoryEditorForm = "Devart.SytaTor.VersionControl.RepositoryEditorForm";

		public static readonly string CreatePerfoceWorkspaceForm = "Devart.SytaTor.VersionControl.CreatePerfoceWorkspaceForm";

		public static readonly string LinkWizardLinkPage = "Devart.SytaTor.VersionControl.LinkWizardLinkPage";

		public static readonly string LinkWizardProgressPage = "Devart.SytaTor.VersionControl.LinkWizardProgressPage";

		public static readonly string LinkWizardFinishPage = "Devart.SytaTor.VersionControl.LinkWizardFinishPage";

		public static readonly string ChangesHistory = "Devart.SytaTor.VersionControl.ChangesHistory";

		/// <summary>
		/// Static field initializers run before this body, so the table below already sees every
		/// keyword set.
		/// </summary>
		static VersionControlHelpKeywords()
		{
			RegisterWebKeywords();
		}

		private static void RegisterWebKeywords()
		{
			// All eleven keywords appear here. A keyword added without a row is left out of the
			// table, and a repeated key would make Add throw during type initialization, which
			// then surfaces as TypeInitializationException.
			CommonHelpKeywords.AddWebKeywordTable(new Dictionary<string, string>()
			{
				{ VersionControlHelpKeywords.CreateFolderForm, "Create_Folder_Dialog_Box" },
				{ VersionControlHelpKeywords.CheckDependencyForm, "Dependencies_Dialog_Box" },
				{ VersionControlHelpKeywords.DatabaseScriptsFolderForm, "Select_Database_Scripts_Folder_Dialog_Box" },
				{ VersionControlHelpKeywords.RepositoryManagerForm, "Repository_Manager_Dialog_Box" },
				{ VersionControlHelpKeywords.ChangesHistory, "Changes_History_Document" },
				{ VersionControlHelpKeywords.RepositoryEditorForm, "Source_Control_Repository_Properties_Dialog_Box" },
				{ VersionControlHelpKeywords.CreatePerfoceWorkspaceForm, "New_Workspace_Dialog_Box" },
				{ VersionControlHelpKeywords.LinkWizardLinkPage, "Link_Link_Database_To_Source_Control_Wizard" },
				{ VersionControlHelpKeywords.LinkWizardProgressPage, "Progress_Link_Database_To_Source_Control_Wizard" },
				{ VersionControlHelpKeywords.LinkWizardFinishPage, "Finish_Link_Database_To_Source_Control_Wizard" },
				{ VersionControlHelpKeywords.SourceControlDocumentOptions, "Source_Control_Options_Dialog_Box" },
			});
		}
	}
}

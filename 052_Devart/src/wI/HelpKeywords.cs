/*
 * Defines the help keywords for the version control dialogs, wizard pages and the changes history
 * document, and registers each with its web help topic name. The static constructor assigns every
 * keyword before registering, so the table is filled once, the first time the class is touched.
 * Callers read the public fields to find the keyword for a form.
 */
using Devart.Shell.Common;

namespace wI
{
	internal static class HelpKeywords
	{
		/// <summary>
		/// Each keyword is assigned in the static constructor rather than by an initializer, so
		/// every value is in place before RegisterKeywords runs.
		/// </summary>
		public static readonly string CreateFolderForm;

		public static readonly string CheckDependencyForm;

		public static readonly string SourceControlDocumentOptions;

		public static readonly string DatabaseScriptsFolderForm;

		public static readonly string RepositoryManagerForm;

		public static readonly string RepositoryEditorForm;

		public static readonly string NewWorkspaceForm;

		public static readonly string LinkWizardLinkPage;

		public static readonly string LinkWizardProgressPage;

		public static readonly string LinkWizardFinishPage;

		public static readonly string ChangesHistory;

		/// <summary>
		/// The order matters: RegisterKeywords reads these fields as dictionary keys, and calling
		/// it before they are set would pass null keys, which Dictionary rejects with an
		/// ArgumentNullException.
		/// </summary>
		static HelpKeywords()
		{
			CreateFolderForm = "Devart.SytaTor.VersionControl.CreateFolderForm";
			CheckDependencyForm = "Devart.SytaTor.VersionControl.CheckDependencyForm";
			SourceControlDocumentOptions = "Devart.SytaTor.VersionControl.SourceControlDocumentOptions";
			DatabaseScriptsFolderForm = "Devart.SytaTor.VersionControl.DatabaseScriptsFolderForm";
			RepositoryManagerForm = "Devart.SytaTor.VersionControl.RepositoryManagerForm";
			RepositoryEditorForm = "Devart.SytaTor.VersionControl.RepositoryEditorForm";
			NewWorkspaceForm = "wI.ena";
			LinkWizardLinkPage = "Devart.SytaTor.VersionControl.LinkWizardLinkPage";
			LinkWizardProgressPage = "Devart.SytaTor.VersionControl.LinkWizardProgressPage";
			LinkWizardFinishPage = "Devart.SytaTor.VersionControl.LinkWizardFinishPage";
			ChangesHistory = "Devart.SytaTor.VersionControl.ChangesHistory";
			RegisterKeywords();
		}

		/// <summary>
		/// Maps all eleven keywords to web topic names in one table. The collection initializer
		/// calls Add for each entry, so two keywords with the same string would throw an
		/// ArgumentException here and stop the type from initializing.
		/// </summary>
		private static void RegisterKeywords()
		{
			CommonHelpKeywords.AddWebKeywordTable(new global::System.Collections.Generic.Dictionary<string, string>
			{
				{ CreateFolderForm, "Create_Folder_Dialog_Box" },
				{ CheckDependencyForm, "Dependencies_Dialog_Box" },
				{ DatabaseScriptsFolderForm, "Select_Database_Scripts_Folder_Dialog_Box" },
				{ RepositoryManagerForm, "Repository_Manager_Dialog_Box" },
				{ ChangesHistory, "Changes_History_Document" },
				{ RepositoryEditorForm, "Source_Control_Repository_Properties_Dialog_Box" },
				{ NewWorkspaceForm, "New_Workspace_Dialog_Box" },
				{ LinkWizardLinkPage, "Link_Link_Database_To_Source_Control_Wizard" },
				{ LinkWizardProgressPage, "Progress_Link_Database_To_Source_Control_Wizard" },
				{ LinkWizardFinishPage, "Finish_Link_Database_To_Source_Control_Wizard" },
				{ SourceControlDocumentOptions, "Source_Control_Options_Dialog_Box" }
			});
		}
	}
}

using System;
using System.Runtime.CompilerServices;
using Devart.Shell;
using Devart.Shell.Common;

namespace VersionControlHelp
{
	/// <summary>
	/// Contains sytaTor source control related web help keywords.
	/// </summary>
	internal static class VersionControlHelpKeywords
    {
        // Dialog boxes

		/// <summary>
		/// Specifies the help keyword of the Source Control - Create Folder help topic.
		/// </summary>
        public static readonly string CreateFolderFormName = "Devart.SytaTor.VersionControl.CreateFolderForm";

		/// <summary>
		/// Specifies the help keyword of the Source Control - Check Dependency help topic.
		/// </summary>
        public static readonly string CheckDependencyFormName = "Devart.SytaTor.VersionControl.CheckDependencyForm";

		/// <summary>
		/// Specifies the help keyword of the Source Control - Source Control Options help topic.
		/// </summary>
        public static readonly string SourceControlDocumentOptionsName = "Devart.SytaTor.VersionControl.SourceControlDocumentOptions";

		/// <summary>
		/// Specifies the help keyword of the Source Control - Select Database Scripts Folder help topic.
		/// </summary>
        public static readonly string DatabaseScriptsFolderFormName = "Devart.SytaTor.VersionControl.DatabaseScriptsFolderForm";

		/// <summary>
		/// Specifies the help keyword of the Source Control - Repository Manager help topic.
		/// </summary>
        public static readonly string RepositoryManagerFormName = "Devart.SytaTor.VersionControl.RepositoryManagerForm";

		/// <summary>
		/// Specifies the help keyword of the Source Control Repository Properties help topic.
		/// </summary>
        public static readonly string RepositoryEditorFormName = "Devart.SytaTor.VersionControl.RepositoryEditorForm";

		/// <summary>
		/// Specifies the help keyword of the Perforce - New Workspace help topic.
		/// </summary>
        public static readonly string CreatePerforceWorkspaceFormName = "Devart.SytaTor.VersionControl.CreatePerfoceWorkspaceForm";

		// Wizards

		/// <summary>
		/// Specifies the help keyword of the Link Database to Source Control - Link page help topic.
		/// </summary>
        public static readonly string LinkWizardLinkPageName = "Devart.SytaTor.VersionControl.LinkWizardLinkPage";

		/// <summary>
		/// Specifies the help keyword of the Link Database to Source Control - Progress page help topic.
		/// </summary>
        public static readonly string LinkWizardProgressPageName = "Devart.SytaTor.VersionControl.LinkWizardProgressPage";

		/// <summary>
		/// Specifies the help keyword of the Link Database to Source Control - Finish page help topic.
		/// </summary>
        public static readonly string LinkWizardFinishPageName = "Devart.SytaTor.VersionControl.LinkWizardFinishPage";

		// Documents

		/// <summary>
		/// Specifies the help keyword of the Source Control History help topic.
		/// </summary>
        public static readonly string ChangesHistoryName = "Devart.SytaTor.VersionControl.ChangesHistory";

        /// <summary>
        /// Runs once, before the first use of any keyword field, because the field initializers
        /// above run first. The web table is registered only when no shell exists yet or the shell
        /// runs standalone; any other IDE type returns without registering.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        static VersionControlHelpKeywords()
        {
            // A null shell counts as standalone, so keywords are still registered before the shell
            // is set up.
            if (ServiceManager.Shell != null && ServiceManager.Shell.IdeType != IdeType.Standalone)
                return;
            // Only the static constructor calls this, so the table is added at most once per
            // application domain.
            RegisterWebKeywords();
        }

        /// <summary>
        /// Maps each keyword to its web help topic name. Each keyword must appear once, since a
        /// duplicate key makes the Dictionary initializer throw, and a throw here surfaces as a
        /// TypeInitializationException on every later access to the class. A keyword left out of
        /// this table gets no web topic.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void RegisterWebKeywords()
        {
            // The keyword strings are the dictionary keys, so changing a field's value changes
            // which entry it looks up; the topic strings on the right must match the published
            // topic names.
            CommonHelpKeywords.AddWebKeywordTable
            (
                new System.Collections.Generic.Dictionary<string, string>
                {
                    { CreateFolderFormName,               "Create_Folder_Dialog_Box"            },
                    { CheckDependencyFormName,            "Dependencies_Dialog_Box"             },
                    { DatabaseScriptsFolderFormName,      "Select_Database_Scripts_Folder_Dialog_Box" },
                    { RepositoryManagerFormName,          "Repository_Manager_Dialog_Box"       },
                    { ChangesHistoryName,                 "Changes_History_Document"          },
                    { RepositoryEditorFormName,           "Source_Control_Repository_Properties_Dialog_Box" },
                    { CreatePerforceWorkspaceFormName,    "New_Workspace_Dialog_Box"           },
                    { LinkWizardLinkPageName,             "Link_Link_Database_To_Source_Control_Wizard" },
                    { LinkWizardProgressPageName,         "Progress_Link_Database_To_Source_Control_Wizard" },
                    { LinkWizardFinishPageName,           "Finish_Link_Database_To_Source_Control_Wizard" },
                    { SourceControlDocumentOptionsName,   "Source_Control_Options_Dialog_Box"  }
                }
            );
        }
    }
}

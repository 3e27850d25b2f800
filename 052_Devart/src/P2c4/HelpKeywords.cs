/*
 * Maps help keywords for version-control forms and wizard pages to web help topic names and
 * registers that table with CommonHelpKeywords. Registration runs from the static constructor, so
 * it happens once, the first time any HelpKeywords member is read, and a form that reads its
 * keyword thereby makes sure the table exists before help is requested. Each of the eleven fields
 * pairs with exactly one dictionary entry.
 */
using System.Collections.Generic;

using Devart.Shell.Common;

namespace P2c4 
{
  internal static class HelpKeywords
  {
    /// <summary>
    /// These are static readonly rather than const, so reading one from another class goes through
    /// this type and triggers the static constructor.
    /// </summary>
    public static readonly string CreateFolderForm = "Devart.SytaTor.VersionControl.CreateFolderForm";
    public static readonly string CheckDependencyForm = "Devart.SytaTor.VersionControl.CheckDependencyForm";
    public static readonly string SourceControlDocumentOptions = "Devart.SytaTor.VersionControl.SourceControlDocumentOptions";
    public static readonly string DatabaseScriptsFolderForm = "Devart.SytaTor.VersionControl.DatabaseScriptsFolderForm";
    public static readonly string RepositoryManagerForm = "Devart.SytaTor.VersionControl.RepositoryManagerForm";
    public static readonly string RepositoryEditorForm = "Devart.SytaTor.VersionControl.RepositoryEditorForm";
    /// <summary>
    /// Unlike its neighbours this keyword is not in the Devart.SytaTor.VersionControl form; it must
    /// stay unique among the dictionary keys.
    /// </summary>
    public static readonly string NewWorkspaceForm = "P2c4.i2Qa";
    public static readonly string LinkWizardLinkPage = "Devart.SytaTor.VersionControl.LinkWizardLinkPage";
    public static readonly string LinkWizardProgressPage = "Devart.SytaTor.VersionControl.LinkWizardProgressPage";
    public static readonly string LinkWizardFinishPage = "Devart.SytaTor.VersionControl.LinkWizardFinishPage";
    public static readonly string ChangesHistory = "Devart.SytaTor.VersionControl.ChangesHistory";

    /// <summary>
    /// Runs after the field initializers above, so the dictionary is built from their values rather
    /// than from nulls.
    /// </summary>
    static HelpKeywords()
    {
      RegisterKeywords();
    }

    private static void RegisterKeywords()
    {
      // The collection initializer throws ArgumentException on a duplicate key, which would make
      // type initialization fail and every later use of HelpKeywords throw
      // TypeInitializationException.
      CommonHelpKeywords.AddWebKeywordTable(
        new Dictionary<string, string>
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
          { SourceControlDocumentOptions, "Source_Control_Options_Dialog_Box" },
        });
    }
  }
}

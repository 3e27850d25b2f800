using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Utils
{
  /// <summary>
  /// CommonHelpKeywords under the namespace that the files of the shell's other version name it by;
  /// each member is that of Devart.Shell.Common.CommonHelpKeywords.
  /// </summary>
  public static class CommonHelpKeywords
  {
    public const string AddNewFileForm = Devart.Shell.Common.CommonHelpKeywords.AddNewFileForm;
    public const string ChooseSearchFoldersForm = Devart.Shell.Common.CommonHelpKeywords.ChooseSearchFoldersForm;
    public const string CodeEditor = Devart.Shell.Common.CommonHelpKeywords.CodeEditor;
    public const string CodeTemplates = Devart.Shell.Common.CommonHelpKeywords.CodeTemplates;
    public const string CustomizationForm = Devart.Shell.Common.CommonHelpKeywords.CustomizationForm;
    public const string DocumentDialog = Devart.Shell.Common.CommonHelpKeywords.DocumentDialog;
    public const string DocumentOutline = Devart.Shell.Common.CommonHelpKeywords.DocumentOutline;
    public const string EditDebug = Devart.Shell.Common.CommonHelpKeywords.EditDebug;
    public const string ErrorList = Devart.Shell.Common.CommonHelpKeywords.ErrorList;
    public const string FindReplaceForm = Devart.Shell.Common.CommonHelpKeywords.FindReplaceForm;
    public const string FindReplaceInFiles = Devart.Shell.Common.CommonHelpKeywords.FindReplaceInFiles;
    public const string FindTextResults = Devart.Shell.Common.CommonHelpKeywords.FindTextResults;
    public const string HelpContents = Devart.Shell.Common.CommonHelpKeywords.HelpContents;
    public const string NewItemForm = Devart.Shell.Common.CommonHelpKeywords.NewItemForm;
    public const string OptionValueEditor = Devart.Shell.Common.CommonHelpKeywords.OptionValueEditor;
    public const string OptionsDataEditorColors = Devart.Shell.Common.CommonHelpKeywords.OptionsDataEditorColors;
    public const string OptionsDataEditorGeneral = Devart.Shell.Common.CommonHelpKeywords.OptionsDataEditorGeneral;
    public const string OptionsDataEditorPrint = Devart.Shell.Common.CommonHelpKeywords.OptionsDataEditorPrint;
    public const string OptionsDebuggingGeneral = Devart.Shell.Common.CommonHelpKeywords.OptionsDebuggingGeneral;
    public const string OptionsDiagramGeneral = Devart.Shell.Common.CommonHelpKeywords.OptionsDiagramGeneral;
    public const string OptionsEnvironment = Devart.Shell.Common.CommonHelpKeywords.OptionsEnvironment;
    public const string OptionsEnvironmentDocumentCategories = Devart.Shell.Common.CommonHelpKeywords.OptionsEnvironmentDocumentCategories;
    public const string OptionsEnvironmentKeyboard = Devart.Shell.Common.CommonHelpKeywords.OptionsEnvironmentKeyboard;
    public const string OptionsEnvironmentMail = Devart.Shell.Common.CommonHelpKeywords.OptionsEnvironmentMail;
    public const string OptionsEnvironmentOutput = Devart.Shell.Common.CommonHelpKeywords.OptionsEnvironmentOutput;
    public const string OptionsEnvironmentRestore = Devart.Shell.Common.CommonHelpKeywords.OptionsEnvironmentRestore;
    public const string OptionsSchemaComparer = Devart.Shell.Common.CommonHelpKeywords.OptionsSchemaComparer;
    public const string OptionsTextEditorAdvanced = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorAdvanced;
    public const string OptionsTextEditorFontColors = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorFontColors;
    public const string OptionsTextEditorFormattingCase = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorFormattingCase;
    public const string OptionsTextEditorFormattingGeneral = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorFormattingGeneral;
    public const string OptionsTextEditorGeneral = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorGeneral;
    public const string OptionsTextEditorPrinting = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorPrinting;
    public const string OptionsTextEditorTabs = Devart.Shell.Common.CommonHelpKeywords.OptionsTextEditorTabs;
    public const string Output = Devart.Shell.Common.CommonHelpKeywords.Output;
    public const string Properties = Devart.Shell.Common.CommonHelpKeywords.Properties;
    public const string SaveReadOnly = Devart.Shell.Common.CommonHelpKeywords.SaveReadOnly;
    public const string SaveSettingsPageExport = Devart.Shell.Common.CommonHelpKeywords.SaveSettingsPageExport;
    public const string SaveSettingsPageImport = Devart.Shell.Common.CommonHelpKeywords.SaveSettingsPageImport;
    public const string SaveSettingsPageReset = Devart.Shell.Common.CommonHelpKeywords.SaveSettingsPageReset;
    public const string SettingsFinishPageExport = Devart.Shell.Common.CommonHelpKeywords.SettingsFinishPageExport;
    public const string SettingsFinishPageImport = Devart.Shell.Common.CommonHelpKeywords.SettingsFinishPageImport;
    public const string SettingsFinishPageReset = Devart.Shell.Common.CommonHelpKeywords.SettingsFinishPageReset;
    public const string SettingsSelectionPageExport = Devart.Shell.Common.CommonHelpKeywords.SettingsSelectionPageExport;
    public const string SettingsSelectionPageImport = Devart.Shell.Common.CommonHelpKeywords.SettingsSelectionPageImport;
    public const string SnippetManager = Devart.Shell.Common.CommonHelpKeywords.SnippetManager;
    public const string SnippetManagerLiteralEdit = Devart.Shell.Common.CommonHelpKeywords.SnippetManagerLiteralEdit;
    public const string StartSettingsPage = Devart.Shell.Common.CommonHelpKeywords.StartSettingsPage;
    public const string TopicNotFound = Devart.Shell.Common.CommonHelpKeywords.TopicNotFound;
    public const string UpdateManager = Devart.Shell.Common.CommonHelpKeywords.UpdateManager;
    public const string WindowList = Devart.Shell.Common.CommonHelpKeywords.WindowList;

    public static void AddKeywordTable(Hashtable keywordTable)
    {
      Devart.Shell.Common.CommonHelpKeywords.AddKeywordTable(keywordTable);
    }

    public static void AddWebKeywordTable(Dictionary<string, string> keywordTable)
    {
      Devart.Shell.Common.CommonHelpKeywords.AddWebKeywordTable(keywordTable);
    }
  }
}

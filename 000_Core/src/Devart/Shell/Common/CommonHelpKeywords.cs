using System.Collections;
using System.Collections.Generic;

namespace Devart.Shell.Common
{
  /// <summary>
  /// F1 help keywords of the shell's common windows, dialogs and option pages, handed to the help
  /// service (ShowHelpFromF1Keyword, HelpKeyword). A keyword is the topic's name after the
  /// "Devart.Shell." prefix that the shell's other help keywords carry.
  /// </summary>
  public static class CommonHelpKeywords
  {
    private const string Prefix = "Devart.Shell.";

    public const string AddNewFileForm = Prefix + "AddNewFileForm";
    public const string ChooseSearchFoldersForm = Prefix + "ChooseSearchFoldersForm";
    public const string CodeEditor = Prefix + "CodeEditor";
    public const string CodeTemplates = Prefix + "CodeTemplates";
    public const string CustomizationForm = Prefix + "CustomizationForm";
    public const string DocumentDialog = Prefix + "DocumentDialog";
    public const string DocumentOutline = Prefix + "DocumentOutline";
    public const string EditDebug = Prefix + "EditDebug";
    public const string ErrorList = Prefix + "ErrorList";
    public const string FindReplaceForm = Prefix + "FindReplaceForm";
    public const string FindReplaceInFiles = Prefix + "FindReplaceInFiles";
    public const string FindTextResults = Prefix + "FindTextResults";
    public const string HelpContents = Prefix + "HelpContents";
    public const string NewItemForm = Prefix + "NewItemForm";
    public const string OptionValueEditor = Prefix + "OptionValueEditor";
    public const string OptionsDataEditorColors = Prefix + "OptionsDataEditorColors";
    public const string OptionsDataEditorGeneral = Prefix + "OptionsDataEditorGeneral";
    public const string OptionsDataEditorPrint = Prefix + "OptionsDataEditorPrint";
    public const string OptionsDebuggingGeneral = Prefix + "OptionsDebuggingGeneral";
    public const string OptionsDiagramGeneral = Prefix + "OptionsDiagramGeneral";
    public const string OptionsEnvironment = Prefix + "OptionsEnvironment";
    public const string OptionsEnvironmentDocumentCategories = Prefix + "OptionsEnvironmentDocumentCategories";
    public const string OptionsEnvironmentKeyboard = Prefix + "OptionsEnvironmentKeyboard";
    public const string OptionsEnvironmentMail = Prefix + "OptionsEnvironmentMail";
    public const string OptionsEnvironmentOutput = Prefix + "OptionsEnvironmentOutput";
    public const string OptionsEnvironmentRestore = Prefix + "OptionsEnvironmentRestore";
    public const string OptionsSchemaComparer = Prefix + "OptionsSchemaComparer";
    public const string OptionsTextEditorAdvanced = Prefix + "OptionsTextEditorAdvanced";
    public const string OptionsTextEditorFontColors = Prefix + "OptionsTextEditorFontColors";
    public const string OptionsTextEditorFormattingCase = Prefix + "OptionsTextEditorFormattingCase";
    public const string OptionsTextEditorFormattingGeneral = Prefix + "OptionsTextEditorFormattingGeneral";
    public const string OptionsTextEditorGeneral = Prefix + "OptionsTextEditorGeneral";
    public const string OptionsTextEditorPrinting = Prefix + "OptionsTextEditorPrinting";
    public const string OptionsTextEditorTabs = Prefix + "OptionsTextEditorTabs";
    public const string Output = Prefix + "Output";
    public const string Properties = Prefix + "Properties";
    public const string SaveReadOnly = Prefix + "SaveReadOnly";
    public const string SaveSettingsPageExport = Prefix + "SaveSettingsPageExport";
    public const string SaveSettingsPageImport = Prefix + "SaveSettingsPageImport";
    public const string SaveSettingsPageReset = Prefix + "SaveSettingsPageReset";
    public const string SettingsFinishPageExport = Prefix + "SettingsFinishPageExport";
    public const string SettingsFinishPageImport = Prefix + "SettingsFinishPageImport";
    public const string SettingsFinishPageReset = Prefix + "SettingsFinishPageReset";
    public const string SettingsSelectionPageExport = Prefix + "SettingsSelectionPageExport";
    public const string SettingsSelectionPageImport = Prefix + "SettingsSelectionPageImport";
    public const string SnippetManager = Prefix + "SnippetManager";
    public const string SnippetManagerLiteralEdit = Prefix + "SnippetManagerLiteralEdit";
    public const string StartSettingsPage = Prefix + "StartSettingsPage";
    public const string TopicNotFound = Prefix + "TopicNotFound";
    public const string UpdateManager = Prefix + "UpdateManager";
    public const string WindowList = Prefix + "WindowList";

    /// <summary>Adds a part's keywords and their help topic ids to the help service's keyword map.</summary>
    public static void AddKeywordTable(Hashtable keywordTable)
    {
      IHelpService help = ServiceManager.Help;
      if (help != null)
        help.AddKeywordMap(keywordTable);
    }

    /// <summary>Adds a part's keywords and their web page names to the help service's web keyword map.</summary>
    public static void AddWebKeywordTable(Dictionary<string, string> keywordTable)
    {
      IHelpService help = ServiceManager.Help;
      if (help != null)
        help.AddWebKeywordMap(keywordTable);
    }
  }
}

/*
 * Declares option groups with their defaults: one attribute-driven group of DDL settings and
 * several simple groups that register named options in their constructors. The options pages read
 * these values back with GetValue and a cast. Each default's type must therefore match that cast:
 * a bool for TextDataViewMode and an int for HighlightScriptSize.
 */
using System.ComponentModel;
using Devart.Shell;
using Devart.Shell.Utils;
using OptionGroup = Devart.Shell.Common.OptionGroup.OptionGroup;
using PersistentAttribute = Devart.Shell.Common.OptionGroup.PersistentAttribute;
using Microsoft.Win32;

namespace Devart.SytaTor
{
  /// <summary>
  /// Each public field is one option. Its attributes give the category, a resource-backed caption,
  /// persistence and a default that matches the field initializer.
  /// </summary>
  [CategoryInfo("Global", typeof(DbStringsRes), "DdlOptionsCategory_Global", -1, 5)]
  internal sealed class DdlGlobalOptionGroup : OptionGroup
  {
    [Category("Global"), StringResource(typeof(CommonServicesSR), "DdlOption_ShowDdlOptions"), Persistent, DefaultValue(true)]
    public bool ShowDdlOptions = true;

    [Category("Global"), StringResource(typeof(CommonServicesSR), "DdlOption_AppendDdlToActiveDocument"), Persistent, DefaultValue(false)]
    public bool AppendDdlToActiveDocument = false;

    /// <summary>
    /// Returns the resource string used as this group's display text.
    /// </summary>
    public override string ToString()
    {
      return GlossaryRes.General;
    }
  }

  internal sealed class DbExplorerOptionGroup : SimpleOptionGroup
  {
    public DbExplorerOptionGroup()
    {
      AddOption("ShowColumnDetails", false);
      AddOption("TableViewDefaultAction", "OpenObjectEditor");
      AddOption("ProcedureFunctionDefaultAction", "OpenObjectEditor");
      AddOption("ActiveConnection", string.Empty);
    }
  }

  internal sealed class DocumentOptionGroup : SimpleOptionGroup
  {
    public DocumentOptionGroup()
    {
      // TextDataViewMode and WriteToSqlLog are the two keys the output options page reads and
      // writes in the "Document" group.
      AddOption("TextDataViewMode", false);
      AddOption("PinDocumentByDefault", true);
      AddOption("PinDocumentDbSourceObject", true);
      AddOption("StopOnError", false);
      AddOption("WriteToSqlLog", false);
      AddOption("ShowDataView", false);
      AddOption("ShowTableDataView", true);
      AddOption("RedirectToDataWindow", false);
      AddOption("ActivateDataEditor", false);
      AddOption("SplittedDocumentViewLayout", true);
      AddOption("SplittedDbObjectDocumentViewLayout", true);
      AddOption("UseTransactions", true);
      AddOption("ShowOutputParams", true);
    }
  }

  internal sealed class LanguageOptionGroup : SimpleOptionGroup
  {
    public LanguageOptionGroup()
    {
      // The outlining, highlighting and script-size keys here are the ones the advanced text
      // editor page edits in the "Language" group.
      AddOption("LoadDbCompletions", true);
      AddOption("SortColumns", true);
      AddOption("CollapseRegions", true);
      AddOption("OutliningOnFileOpen", true);
      AddOption("HighlightSelects", true);
      AddOption("UnderlineSyntaxErrors", true);
      AddOption("SyntaxHighlight", true);
      // The value is 10 * 1024 * 1024, which is the fourth entry of the advanced editor page's
      // size list, so that page can select it.
      AddOption("HighlightScriptSize", 10485760); //10 Mb
      AddOption("MaxSyntaxErrorsCount", 100);
    }
  }

  internal sealed class DbEditorOptionGroup : SimpleOptionGroup
  {
    public DbEditorOptionGroup()
    {
      AddOption("AskCreateForeignKeyIndex", true);
      AddOption("CanCreateForeignKeyIndex", true);
    }
  }

  internal sealed class SummaryOptionGroup : SimpleOptionGroup
  {
    public SummaryOptionGroup()
    {
      AddOption("PaginalMode", true);
      AddOption("PageLength", 1000);
      // This default is an enum value, whereas the default actions in DbExplorerOptionGroup are
      // strings.
      AddOption("InitialEditorMode", DataEditorInitialMode.Edit);
    }
  }
}

// The query builder's help topics (004: its diagram, clause tabs, operand editor, table chooser); each answers its own
// name, like the others of DbHelpKeywords.
namespace Devart.SytaTor.Utils
{
  public static partial class DbHelpKeywords
  {
    public static string Explorer
    {
      get { return "Explorer"; }
    }

    public static string QueryDiagram
    {
      get { return "QueryDiagram"; }
    }

    public static string QueryEditorGroupByTab
    {
      get { return "QueryEditorGroupByTab"; }
    }

    public static string QueryEditorHavingTab
    {
      get { return "QueryEditorHavingTab"; }
    }

    public static string QueryEditorInsertResultsTab
    {
      get { return "QueryEditorInsertResultsTab"; }
    }

    public static string QueryEditorInsertTab
    {
      get { return "QueryEditorInsertTab"; }
    }

    public static string QueryEditorJoinsTab
    {
      get { return "QueryEditorJoinsTab"; }
    }

    public static string QueryEditorOperandEdit
    {
      get { return "QueryEditorOperandEdit"; }
    }

    public static string QueryEditorOrderByTab
    {
      get { return "QueryEditorOrderByTab"; }
    }

    public static string QueryEditorSelectionTab
    {
      get { return "QueryEditorSelectionTab"; }
    }

    public static string QueryEditorUpdateTab
    {
      get { return "QueryEditorUpdateTab"; }
    }

    public static string QueryEditorWhereTab
    {
      get { return "QueryEditorWhereTab"; }
    }

    public static string TableDestinationForm
    {
      get { return "TableDestinationForm"; }
    }
  }
}

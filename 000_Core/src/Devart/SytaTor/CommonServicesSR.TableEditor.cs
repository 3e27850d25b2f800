// The table editor's commands' texts and tool tips of 054's TableEditorCommands (columns, indexes, constraints); each answers its own key, like the others of CommonServicesSR.
namespace Devart.SytaTor
{
  public static partial class CommonServicesSR
  {
    public static string DeleteColumnCmdText
    {
      get { return "DeleteColumnCmdText"; }
    }

    public static string DeleteColumnCmdToolTip
    {
      get { return "DeleteColumnCmdToolTip"; }
    }

    public static string DeleteConstraintCmdText
    {
      get { return "DeleteConstraintCmdText"; }
    }

    public static string DeleteConstraintCmdToolTip
    {
      get { return "DeleteConstraintCmdToolTip"; }
    }

    public static string DeleteIndexCmdText
    {
      get { return "DeleteIndexCmdText"; }
    }

    public static string DeleteIndexCmdToolTip
    {
      get { return "DeleteIndexCmdToolTip"; }
    }

    public static string EditColumnCmdText
    {
      get { return "EditColumnCmdText"; }
    }

    public static string EditColumnCmdTextToolTip
    {
      get { return "EditColumnCmdTextToolTip"; }
    }

    public static string EditConstraintCmdText
    {
      get { return "EditConstraintCmdText"; }
    }

    public static string EditIndexCmdText
    {
      get { return "EditIndexCmdText"; }
    }

    public static string InsertColumnCmdText
    {
      get { return "InsertColumnCmdText"; }
    }

    public static string MoveDownColumnCmdText
    {
      get { return "MoveDownColumnCmdText"; }
    }

    public static string MoveDownColumnCmdTextToolTip
    {
      get { return "MoveDownColumnCmdTextToolTip"; }
    }

    public static string MoveUpColumnCmdText
    {
      get { return "MoveUpColumnCmdText"; }
    }

    public static string MoveUpColumnCmdTextToolTip
    {
      get { return "MoveUpColumnCmdTextToolTip"; }
    }

    public static string NewCheckConstraintCmdText
    {
      get { return "NewCheckConstraintCmdText"; }
    }

    public static string NewCheckConstraintCmdToolTip
    {
      get { return "NewCheckConstraintCmdToolTip"; }
    }

    public static string NewColumnCmdText
    {
      get { return "NewColumnCmdText"; }
    }

    public static string NewColumnCmdToolTip
    {
      get { return "NewColumnCmdToolTip"; }
    }

    public static string NewForeignKeyCmdText
    {
      get { return "NewForeignKeyCmdText"; }
    }

    public static string NewForeignKeyCmdToolTip
    {
      get { return "NewForeignKeyCmdToolTip"; }
    }

    public static string NewIndexCmdText
    {
      get { return "NewIndexCmdText"; }
    }

    public static string NewIndexCmdToolTip
    {
      get { return "NewIndexCmdToolTip"; }
    }

    public static string NewPrimaryKeyCmdText
    {
      get { return "NewPrimaryKeyCmdText"; }
    }

    public static string NewPrimaryKeyCmdToolTip
    {
      get { return "NewPrimaryKeyCmdToolTip"; }
    }
  }
}

namespace Devart.SytaTor
{
  /// <summary>
  /// The package's File menu command texts (054's SytaTorCommands): those the studio's StudioSR holds are read from it,
  /// the others answer their own key, like the rest of SR.
  /// </summary>
  internal static partial class SR
  {
    public static string NewSqlEditorCmdText
    {
      get { return StudioSR.NewSqlEditorCmdText; }
    }

    public static string NewQueryBuilderCmdText
    {
      get { return StudioSR.NewQueryBuilderCmdText; }
    }

    public static string NewQueryBuilderCmdToolTip
    {
      get { return StudioSR.NewQueryBuilderCmdToolTip; }
    }

    public static string NewObjectNewCmdText
    {
      get { return "NewObjectNewCmdText"; }
    }

    public static string NewObjectNewCmdToolTip
    {
      get { return "NewObjectNewCmdToolTip"; }
    }
  }
}

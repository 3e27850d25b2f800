namespace Devart.SytaTor.Diagramming
{
  /// <summary>
  /// The diagram's strings, which no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class DiagrammingSR
  {
    public static string NoneMarkupMode
    {
      get { return "NoneMarkupMode"; }
    }

    public static string PageMarginsAndOverlapMarksMarkupMode
    {
      get { return "PageMarginsAndOverlapMarksMarkupMode"; }
    }

    public static string PageMarginsMarkupMode
    {
      get { return "PageMarginsMarkupMode"; }
    }

    public static string PrintCmdText
    {
      get { return "PrintCmdText"; }
    }

    public static string PrintCmdToolTip
    {
      get { return "PrintCmdToolTip"; }
    }
  }
}

namespace Devart.SytaTor
{
  /// <summary>
  /// Strings of the studio that no resource file holds: each property answers its own key, the same each time.
  /// </summary>
  public static class CompareSR
  {
    public static string CmdLineDescSource2
    {
      get { return "CmdLineDescSource2"; }
    }

    public static string LockKeyColumnsToolTip
    {
      get { return "LockKeyColumnsToolTip"; }
    }

    public static string HideUnmodifiedColumnsToolTip
    {
      get { return "HideUnmodifiedColumnsToolTip"; }
    }

    public static string HideEmptyColumnsToolTip
    {
      get { return "HideEmptyColumnsToolTip"; }
    }

    public static string Serialization_OldFileMessage
    {
      get { return "Serialization_OldFileMessage"; }
    }

    public static string ObjectDoesNotExist
    {
      get { return "ObjectDoesNotExist"; }
    }

    public static string TooltipProviderCategory
    {
      get { return "TooltipProviderCategory"; }
    }

    public static string TooltipProviderDatabase
    {
      get { return "TooltipProviderDatabase"; }
    }

    public static string TooltipProviderServer
    {
      get { return "TooltipProviderServer"; }
    }

    public static string TooltipProviderVersion
    {
      get { return "TooltipProviderVersion"; }
    }
  }
}

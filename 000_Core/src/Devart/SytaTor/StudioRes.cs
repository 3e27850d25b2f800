namespace Devart.SytaTor
{
  /// <summary>
  /// Texts of the studio's connection editor form that no resource file holds: each property answers its own key.
  /// </summary>
  public static class StudioRes
  {
    public static string StudioConnectionEditorForm_btCancel_Text
    {
      get { return "StudioConnectionEditorForm_btCancel_Text"; }
    }

    public static string StudioConnectionEditorForm_btOK_Text
    {
      get { return "StudioConnectionEditorForm_btOK_Text"; }
    }

    public static string StudioConnectionEditorForm_btHelp_Text
    {
      get { return "StudioConnectionEditorForm_btHelp_Text"; }
    }

    public static string StudioConnectionEditorForm_btTestConnection_Text
    {
      get { return "StudioConnectionEditorForm_btTestConnection_Text"; }
    }

    public static string StudioConnectionEditorForm_this_Text
    {
      get { return "StudioConnectionEditorForm_this_Text"; }
    }
  }
}

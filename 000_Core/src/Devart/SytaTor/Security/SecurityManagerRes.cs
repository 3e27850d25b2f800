namespace Devart.SytaTor.Security
{
  /// <summary>
  /// The security manager's display strings. The string table was not shipped: each key answers its
  /// own name.
  /// </summary>
  internal static class SecurityManagerRes
  {
    internal static string DbObjectEditorControl_tpGeneral_Text
    {
      get { return "DbObjectEditorControl_tpGeneral_Text"; }
    }

    internal static string DbObjectEditor_ApplyChanges_Caption
    {
      get { return "DbObjectEditor_ApplyChanges_Caption"; }
    }
  }
}

namespace Devart.SytaTor
{
  /// <summary>
  /// The UI strings of 043's value dialog (CustomLookUpEditor) that 043's UIRes does not hold, whose resources
  /// were not shipped: each property answers its own key, the same each time.
  /// </summary>
  internal partial class UIRes
  {
    internal static string CustomLookUpEditor_btOk_Text
    {
      get { return "CustomLookUpEditor_btOk_Text"; }
    }

    internal static string CustomLookUpEditor_btCancel_Text
    {
      get { return "CustomLookUpEditor_btCancel_Text"; }
    }

    internal static string CustomLookUpEditor_this_Text
    {
      get { return "CustomLookUpEditor_this_Text"; }
    }
  }
}

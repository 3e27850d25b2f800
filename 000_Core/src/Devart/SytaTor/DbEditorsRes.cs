namespace Devart.SytaTor
{
  /// <summary>
  /// The database editors' form texts, whose resources were not shipped: each property answers its own key, the same
  /// each time.
  /// </summary>
  internal static class DbEditorsRes
  {
    internal static string ObjectRefactorPreviewForm_lbPreview_Text
    {
      get { return "ObjectRefactorPreviewForm_lbPreview_Text"; }
    }
  }
}

namespace Devart.Shell
{
  /// <summary>
  /// Texts of the shell's dialogs from the Visual Studio package build (the choose-file-encoding
  /// dialog's caption, label and buttons, the gallery strip's link).
  /// No resource file holds these texts, so each property answers its own key, the same each time.
  /// </summary>
  public static class VsControlsRes
  {
    public static string ChooseFileEncodingDialog_btCancel_Text
    {
      get { return "ChooseFileEncodingDialog_btCancel_Text"; }
    }

    public static string ChooseFileEncodingDialog_btOK_Text
    {
      get { return "ChooseFileEncodingDialog_btOK_Text"; }
    }

    public static string ChooseFileEncodingDialog_lbEncoding_Text
    {
      get { return "ChooseFileEncodingDialog_lbEncoding_Text"; }
    }

    public static string ChooseFileEncodingDialog_this_Text
    {
      get { return "ChooseFileEncodingDialog_this_Text"; }
    }

    /// <summary>The gallery strip's link text (078's VsGalleryPanel overwrites it with its own format).</summary>
    public static string VsGalleryPanel_linkGallery_Text
    {
      get { return "VsGalleryPanel_linkGallery_Text"; }
    }
  }
}

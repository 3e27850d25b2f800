namespace Devart.Shell.Wizards
{
  /// <summary>Which file dialog a wizard page asks its wizard to show.</summary>
  public enum DialogType
  {
    SaveDialog,
    OpenDialog
  }
}

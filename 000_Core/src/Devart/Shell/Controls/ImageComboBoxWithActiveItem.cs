namespace Devart.Shell.Controls
{
  /// <summary>
  /// The combo box with an active item that shows the items' images.
  /// </summary>
  public class ImageComboBoxWithActiveItem : ComboBoxWithActiveItem
  {
    /// <summary>The caller binds the value (DataBindings on EditValue).</summary>
    public bool UseBinding { get; set; }
  }
}

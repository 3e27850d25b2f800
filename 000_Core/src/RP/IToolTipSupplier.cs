using DevExpress.Utils;

namespace RP
{
  /// <summary>
  /// Supplies the tooltip of an object when a tooltip controller is about to show one; false
  /// leaves the default tooltip.
  /// </summary>
  internal interface IToolTipSupplier
  {
    bool fmek(ToolTipControllerShowEventArgs toolTipShowEventArgs);
  }
}

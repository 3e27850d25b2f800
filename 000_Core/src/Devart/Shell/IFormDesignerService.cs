using System.ComponentModel.Design;
using System.Runtime.InteropServices;

namespace Devart.Shell
{
  /// <summary>
  /// The form designer of the host: it tells when a component of a registered designer changes or is
  /// deleted and when a designer closes.
  /// </summary>
  [Guid("5B8E07A1-3C2D-4E59-9F1A-6D0C2B7E4A13")]
  public interface IFormDesignerService
  {
    event ComponentChangedEventHandler ComponentChanged;

    event ComponentEventHandler ComponentDeleted;

    event DesignerEventHandler DesignerClosing;

    void RegisterFormDesigner(IDesignerHost designerHost);

    void OnComponentChanged(ComponentChangedEventArgs e);
  }
}

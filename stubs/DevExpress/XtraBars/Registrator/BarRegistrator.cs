// Stand-in for the DevExpress.XtraBars.Registrator namespace: the studio's bar controls (071 BarControlBase, CommandBarButton,
// CommandBarImageComboBox) import it but take no type from it; item registrations live in XtraBars.Styles (BarItemInfo). It holds
// one empty class only to exist in the stub assembly.
namespace DevExpress.XtraBars.Registrator
{
  public static class BarRegistrator
  {
  }
}

// Stand-in for DevExpress.XtraTab.Registrator: a named tab view style that makes the painter and the layout for a tab
// control (SkinViewInfoRegistrator: the skinned style). 077's CustomSkinTabViewInfoRegistrator registers the shell's own
// styles under their names.
using DevExpress.XtraTab.Drawing;
using DevExpress.XtraTab.ViewInfo;

namespace DevExpress.XtraTab.Registrator
{
  public class SkinViewInfoRegistrator
  {
    public SkinViewInfoRegistrator()
    {
    }

    public virtual string ViewName
    {
      get { return "Skin"; }
    }

    public virtual BaseTabPainter CreatePainter(IXtraTab tabControl)
    {
      return new SkinTabPainter(tabControl);
    }

    public virtual BaseTabControlViewInfo CreateViewInfo(IXtraTab tabControl)
    {
      return new SkinTabControlViewInfo(tabControl);
    }
  }
}

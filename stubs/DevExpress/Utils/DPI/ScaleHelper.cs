// Stand-in for the DevExpress.Utils.DPI ScaleHelper: scales sizes given at 96 DPI to the DPI of a control's screen.
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils.DPI
{
  public class ScaleHelper
  {
    private ScaleHelper(float factorHorz, float factorVert)
    {
      ScaleFactorHorz = factorHorz;
      ScaleFactorVert = factorVert;
    }

    public float ScaleFactorHorz { get; }

    public float ScaleFactorVert { get; }

    public static ScaleHelper CreateScaleHelperByDPI(Control control)
    {
      using (Graphics graphics = control.CreateGraphics())
      {
        return new ScaleHelper(graphics.DpiX / 96f, graphics.DpiY / 96f);
      }
    }

    public int ScaleHorizontal(int value)
    {
      return (int)(value * ScaleFactorHorz + 0.5f);
    }

    public int ScaleVertical(int value)
    {
      return (int)(value * ScaleFactorVert + 0.5f);
    }

    public Size ScaleSize(Size size)
    {
      return new Size(ScaleHorizontal(size.Width), ScaleVertical(size.Height));
    }
  }
}

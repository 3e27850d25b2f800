// Stand-in for DevExpress.XtraEditors.Drawing.MouseWheelHelper: the library-wide switch that the
// main form turns off.
namespace DevExpress.XtraEditors.Drawing
{
  public static class MouseWheelHelper
  {
    private static bool smartMouseWheelProcessing = true;

    /// <summary>
    /// When true, editors hand the wheel to the control under the pointer rather than the
    /// focused one. The stand-in editors read it; nothing else is done with it.
    /// </summary>
    public static bool SmartMouseWheelProcessing
    {
      get { return smartMouseWheelProcessing; }
      set { smartMouseWheelProcessing = value; }
    }
  }
}

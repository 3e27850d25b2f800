using System.Drawing;

namespace Devart.Shell
{
  /// <summary>
  /// The fonts that the shell's windows and painters draw with: the system's UI font, its bold
  /// form and a fixed-width font of the same size. Each is made once and shared.
  /// </summary>
  public static class VisualStyleConstants
  {
    private static Font fontUI;
    private static Font fontUIBold;
    private static Font fontMonotype;

    public static Font FontUI
    {
      get
      {
        if (fontUI == null)
        {
          fontUI = SystemFonts.MessageBoxFont ?? SystemFonts.DefaultFont;
        }
        return fontUI;
      }
    }

    public static Font FontUIBold
    {
      get
      {
        if (fontUIBold == null)
        {
          fontUIBold = new Font(FontUI, FontStyle.Bold);
        }
        return fontUIBold;
      }
    }

    public static Font FontMonotype
    {
      get
      {
        if (fontMonotype == null)
        {
          fontMonotype = new Font(FontFamily.GenericMonospace, FontUI.SizeInPoints, FontStyle.Regular, GraphicsUnit.Point);
        }
        return fontMonotype;
      }
    }
  }
}

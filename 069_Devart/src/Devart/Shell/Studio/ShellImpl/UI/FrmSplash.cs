using System;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.Utils.Svg;
using DevExpress.XtraEditors;
using DevExpress.XtraSplashScreen;
using Devart.Shell.Common.Utils;
using Devart.Shell.Images;

namespace Devart.Shell.Studio.ShellImpl.UI
{
  #region Internal Types

  #region FrmSplash

  internal class FrmSplash : IDisposable
  {

    #region Fields

    private SplashScreenManager _helper;

    #endregion Fields

    private class Frm : SplashScreen
    {
      /// <summary>
      /// Static because SplashScreenManager creates Frm itself from its type, leaving no way to
      /// hand the image to a constructor; only one prepared image exists at a time.
      /// </summary>
      public static Image PreparedImage;

      public Frm()
      {
        base.SplashImage = Frm.PreparedImage;
        this.ShowMode = DevExpress.XtraSplashScreen.ShowMode.Image;
      }
    }

    #region Constructors

    public FrmSplash(IProductInfo info, SvgImage svg)
    {
      // Every coordinate and size below is given unscaled and passed through WinUtils.Scale.
      Frm.PreparedImage = new Bitmap(WinUtils.Scale(660), WinUtils.Scale(360));
      using (Graphics gr = Graphics.FromImage(Frm.PreparedImage))
      {
        gr.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
        gr.DrawImage(ShellImages.SplashTemplate, new Rectangle(Point.Empty, Frm.PreparedImage.Size));

        Font fnt1, fnt3;
        using (Image icon = new SvgBitmap(svg).Render((DevExpress.Utils.Design.ISvgPaletteProvider)null))
          gr.DrawImage(icon, WinUtils.Scale(40), WinUtils.Scale(120));

        // If a preferred font cannot be created, a fallback is used. fnt1 falls back to the shared
        // default font, which the finally block avoids disposing.
        try
        {
          fnt1 = new Font("Segoe UI", WinUtils.Scale(12), FontStyle.Regular, GraphicsUnit.Pixel);
        }
        catch
        {
          fnt1 = DevExpress.Utils.AppearanceObject.DefaultFont;
        }
        try
        {
          fnt3 = new Font("Segoe UI Semibold", WinUtils.Scale(32), FontStyle.Regular, GraphicsUnit.Pixel);
        }
        catch
        {
          // The fallback keeps the 32-pixel size and uses bold in place of the semibold face.
          fnt3 = new Font(DevExpress.Utils.AppearanceObject.DefaultFont.FontFamily, WinUtils.Scale(32), FontStyle.Bold, GraphicsUnit.Pixel);
        }
        try
        {
          using (SolidBrush brsDarkGray = new SolidBrush(ColorTranslator.FromHtml("#f1f1f1")))
          {
            string productName = info.GetString(ProductInfoString.ProductName);
            string companyName = info.GetString(ProductInfoString.ProductShortName);
            // The edition is what remains of the product name after the short-name prefix; e.g.
            // short name "Alpha" and product "Alpha Pro" give "Pro". Without that prefix the
            // edition text is empty.
            string productAppEdition = productName.StartsWith(companyName) ? productName.Substring(companyName.Length).TrimStart() : string.Empty;
            gr.DrawString(companyName, fnt3, brsDarkGray, new Point(WinUtils.Scale(176), WinUtils.Scale(136)));
            using (Font fnt2 = new Font(fnt1.FontFamily, WinUtils.Scale(18), FontStyle.Regular, GraphicsUnit.Pixel))
              gr.DrawString(productAppEdition, fnt2, brsDarkGray, new Point(WinUtils.Scale(180), WinUtils.Scale(176)));
          }
          using (SolidBrush brsGray = new SolidBrush(ColorTranslator.FromHtml("#ccc")))
          {
            Version ver = info.Version;
            // Only major, minor and build are shown; the revision is left out.
            gr.DrawString(string.Format("{0}: {1}.{2}.{3}", GlossaryRes.Version, ver.Major, ver.Minor, ver.Build),
              fnt1, brsGray, new Point(WinUtils.Scale(182), WinUtils.Scale(202)));
            gr.DrawString(string.Format("© 1997 - {0} {1}", DateTime.Now.Year, info.GetString(ProductInfoString.CompanyName)),
              fnt1, brsGray, new Point(WinUtils.Scale(20), WinUtils.Scale(312)));
            gr.DrawString("All rights reserved",
              fnt1, brsGray, new Point(WinUtils.Scale(20), WinUtils.Scale(328)));
          }
        }
        finally
        {
          // fnt3 is always a newly created font and is always disposed; fnt1 is disposed only when
          // it is not the shared default.
          fnt3.Dispose();
          if (fnt1 != DevExpress.Utils.AppearanceObject.DefaultFont)
            fnt1.Dispose();
        }
      }
    }

    #endregion Constructors

    #region IDisposable impl
    public void Dispose()
    {
      _helper?.Dispose();
      // Clearing the static field keeps a later FrmSplash from picking up a disposed image.
      Frm.PreparedImage?.Dispose();
      Frm.PreparedImage = null;
    }
    #endregion

    #region Methods

    #region ShowSplash

    public void ShowSplash(Form mainForm)
    {
      _helper = new SplashScreenManager(mainForm, typeof(Frm), false, false);
    }

    #endregion ShowSplash

    #endregion Methods
  }

  #endregion FrmSplash

  #endregion Internal Types
}

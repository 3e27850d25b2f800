/*
 * Builds two product images shared by all callers. One is an about image made by drawing a XAML
 * logo onto a background bitmap. The other is a full logo whose XAML is stamped with the edition
 * code and colour. Both are stored in static fields after their first build, so later calls return
 * the cached image and ignore their arguments. Edition colours come from the visual style service,
 * keyed by short edition codes.
 */
using System.Drawing;
using Devart.Shell;
using Devart.Shell.Common;

namespace Devart.SytaTor.Studio
{
  internal class ProductPresentation
  {
    static Image about = null;
    static Image logoFull = null;

    public static Image GetAboutImage(Image aboutBackground, string logoXaml)
    {
      if (about != null)
      {
        return about;
      }

      // Works on a copy set to 96 DPI, so the logo is drawn into new pixels rather than into the
      // caller's background.
      Image result = new Bitmap(aboutBackground);
      ((Bitmap)result).SetResolution(96, 96);

      Graphics draw = Graphics.FromImage(result);
      using (Image logo = XamlImage.Load(logoXaml, 64, 74, false))
      {
        // The logo is rendered at 64×74 and drawn at offset (5, 24).
        draw.DrawImage(logo, 5, 24);
      }
      draw.Dispose();
      about = result;

      return about;
    }

    public static Image GetLogoFull(IProductInfo productInfo, string logoXaml)
    {
      if (logoFull != null)
      {
        return logoFull;
      }

      // replace {EDT} "label" in XAML with edition
      if (logoXaml.IndexOf("{EDT}", System.StringComparison.InvariantCulture) >= 0)
      {
        // The edition code is upper-cased, e.g. "Std" becomes "STD". GetEditionColor compares
        // case-insensitively, so it still matches.
        string edition = productInfo.GetString(ProductInfoString.EditionSite).ToUpper();

        System.Text.StringBuilder sb = new System.Text.StringBuilder(logoXaml);
        sb.Replace("{EDT}", edition);

        Color color = GetEditionColor(edition);
        // Every "Red" in the XAML becomes an #AARRGGBB hex colour. For example, A=255, R=18, G=52,
        // B=86 gives "#ff123456".
        sb.Replace("Red", string.Format("#{0:x2}{1:x2}{2:x2}{3:x2}", color.A, color.R, color.G, color.B));

        logoXaml = sb.ToString();
      }

      logoFull = XamlImage.Load(logoXaml, true);

      return logoFull;
    }

    public static Color GetEditionColor(IProductInfo productInfo)
    {
      return GetEditionColor(productInfo.GetString(ProductInfoString.EditionSite));
    }

    public static Color GetEditionColor(string edition)
    {
      // Null or empty maps to the standard colour. Pro, Std and Ent map to their own colours, and
      // any other code gets the express colour.
      if (string.IsNullOrEmpty(edition))
      {
        return ServiceManager.VisualStyle.GetColor(SkinColors.EditionStdColor);
      }
      if (edition.Equals("Pro", System.StringComparison.InvariantCultureIgnoreCase))
      {
        return ServiceManager.VisualStyle.GetColor(SkinColors.EditionProColor);
      }
      else if (edition.Equals("Std", System.StringComparison.InvariantCultureIgnoreCase))
      {
        return ServiceManager.VisualStyle.GetColor(SkinColors.EditionStdColor);
      }
      else if (edition.Equals("Ent", System.StringComparison.InvariantCultureIgnoreCase))
      {
        return ServiceManager.VisualStyle.GetColor(SkinColors.EditionEntColor);
      }
      else
      {
        return ServiceManager.VisualStyle.GetColor(SkinColors.EditionExpColor);
      }
    }
  }
}

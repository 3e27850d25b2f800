/*
 * Builds the product splash image from the product's logo, names, version, edition and company
 * name. Without emulation the splash is an SVG template, cloned with its text filled in and its
 * gradients hue-shifted. Under emulation a bitmap is drawn instead with GDI+ at scaled pixel
 * positions. Both paths take the accent hue of the logo's first element, so background colors
 * follow the logo, and both build the second title line and the version text the same way.
 */
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Svg;
using DevExpress.XtraSplashScreen;
using Devart.ComponentModel;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Images;
using Devart.Shell.UI.Drawing;
using Devart.Shell.UI.XtraEditors;
using Devart.Windows.Environment;
using Devart.Windows.Forms.Properties;
using System;
using System.Drawing;
using AppearanceObject = DevExpress.Utils.AppearanceObject;
using ISvgPaletteProvider = DevExpress.Utils.Design.ISvgPaletteProvider;
using SvgImage = DevExpress.Utils.Svg.SvgImage;

namespace CommandBarInterop
{
    internal class ProductSplashScreen : SplashScreen
    {
        public ProductSplashScreen()
        {
            // Emulation picks the path: None uses the SVG template, and any other value renders a
            // bitmap.
            if (Devart.Windows.Environment.OperatingSystem.Local.Emulation == Emulation.None)
            {
                base.SplashImageOptions.SvgImage = CreateSplashSvg(ServiceManager.Shell.ProductInfo);
            }
            else
            {
                base.SplashImageOptions.Image = RenderSplashBitmap(ServiceManager.Shell.ProductInfo);
            }

            base.ShowMode = ShowMode.Image;
        }


        /// <summary>
        /// Clones the splash template with a callback that runs once per element. Named text
        /// elements get their content, LogoHolder receives the logo root's children, and the
        /// substrate and rg-row-column gradient elements get their colors shifted to the logo hue.
        /// </summary>
        private static SvgImage CreateSplashSvg(IProductInfo productInfo)
        {
            SvgImage logoSvg = Argument.VerifyNotNull(productInfo.GetLogo(), "svgLogo");
            string productName = productInfo.GetString("ProductName");
            string productTitleLine1 = productInfo.GetString("ProductShortName");
            // The second title line is whatever follows the short name in the full name, plus "
            // 32-bit" under WOW64. For example, full name "Abc Kit Pro" with short name "Abc Kit"
            // gives "Pro", or "Pro 32-bit". If the full name doesn't start with the short name,
            // only the suffix remains, trimmed to "32-bit" or to empty.
            string productTitleLine2 = ((productName.StartsWith(productTitleLine1)
                    ? productName.Substring(productTitleLine1.Length).TrimStart()
                    : string.Empty) +
                (WinUtils.IsWow64() ? " 32-bit" : string.Empty)).Trim();
            string copyrightText = string.Format("© 1997 - {0} {1}", DateTime.Now.Year, productInfo.GetString("CompanyName"));
            Version version = productInfo.Version;
            bool isBeta = productInfo.BuildType == BuildType.Beta;
            // If the first element is null or has no accent color, the code falls back to black,
            // which gives hue 0.
            float hue = ColorTranslator.FromHtml(logoSvg.Elements[0]?.GetAccentColor() ?? "#000000").GetHue();
            return ((SvgImage)ShellImages.SplashTemplate).Clone((element, table) =>
            {
                // Each handled element returns early, so at most one rule applies per element.
                if (element.IsElement("ProductTitleLine1"))
                {
                    element.SetContent(productTitleLine1);
                    return;
                }

                if (element.IsElement("ProductTitleLine2"))
                {
                    element.SetContent(productTitleLine2);
                    return;
                }

                if (element.IsElement("Version"))
                {
                    string s = string.Format("{0}: {1}.{2}.{3}",
                                             GlossaryRes.Version,
                                             version.Major,
                                             version.Minor,
                                             version.Build);
                    element.SetContent(s);
                    return;
                }

                if (element.IsElement("Beta"))
                {
                    // Beta builds show "BETA"; other builds show the ProductEdition string
                    // upper-cased.
                    element.SetContent(isBeta ? "BETA" : productInfo.GetString("ProductEdition").ToString().ToUpperInvariant());
                    return;
                }

                if (element.IsElement("Copyright"))
                {
                    element.SetContent(copyrightText);
                    return;
                }

                if (element.IsElement("LogoHolder"))
                {
                    // The logo content is taken from its first SvgRoot element; a logo without one
                    // leaves the holder empty.
                    int rootIndex = logoSvg.Elements.FindIndex(e => e is SvgRoot);
                    if (rootIndex >= 0)
                    {
                        foreach (SvgElement child in logoSvg.Elements[rootIndex].Elements)
                        {
                            element.Elements.Add(child);
                        }
                    }
                }
                else
                {
                    // The substrate's Fill is shifted to the logo hue through the clone's
                    // attribute table.
                    if (element.IsElement("substrate"))
                    {
                        DGradientBox.AdjustHue("Fill", hue, table);
                        return;
                    }

                    // Rows 1 to 6 and columns 1 to 2 cover twelve ids, rg-1-1 through rg-6-2, and
                    // a match adjusts StopColor. Elements matching no rule are cloned unchanged.
                    for (int row = 1; row < 7; row++)
                    {
                        for (int column = 1; column < 3; column++)
                        {
                            if (element.IsElement($"rg-{row}-{column}"))
                            {
                                DGradientBox.AdjustHue("StopColor", hue, table);
                                return;
                            }
                        }
                    }
                }
            });
        }


        private static System.Drawing.Image RenderSplashBitmap(IProductInfo productInfo)
        {
            SvgImage logoSvg = Argument.VerifyNotNull(productInfo.GetLogo(), "svgLogo");
            float hue = ColorTranslator.FromHtml(logoSvg.Elements[0]?.GetAccentColor() ?? "#000000").GetHue();
            // The base size is 660 by 360 before scaling.
            Bitmap bitmap = new Bitmap(WinUtils.Scale(660), WinUtils.Scale(360));

            using (GraphicsCache graphicsCache = new GraphicsCache(Graphics.FromImage(bitmap)))
            {
                graphicsCache.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
                Rectangle bounds = new Rectangle(Point.Empty, bitmap.Size);
                Color backColor = ColorTranslator.FromHtml("#253A8B");
                // The base color keeps its saturation and brightness but takes the logo's hue, so
                // the gradient from black matches the logo's accent.
                backColor = DGradientBox
                        .FromHsl(255, hue, backColor.GetSaturation(), backColor.GetBrightness());
                graphicsCache.FillRectangle(
                    graphicsCache.GetGradientBrush(bounds, Color.Black, backColor,
                                                   System.Drawing.Drawing2D.LinearGradientMode.ForwardDiagonal),
                    bounds);
                graphicsCache.DrawRectangle(graphicsCache.GetPen(ColorTranslator.FromHtml("#ccc")), bounds);

                using (System.Drawing.Image image = new SvgBitmap(logoSvg).Render(null))
                {
                    // The logo is drawn at its rendered size, at scaled (40, 120).
                    graphicsCache.DrawImage(image, WinUtils.Scale(40), WinUtils.Scale(120));
                }

                // In the clone, elements whose Fill equals that exact string are recolored white.
                // Other colors, or the same color written differently, stay as they are.
                using (System.Drawing.Image image = new SvgBitmap(((SvgImage)Resources.Devart).Clone(
                           (element, table) =>
                           {
                               if (element.Fill == "#377ab5")
                               {
                                   table["Fill"] = "#fff";
                               }
                           }))
                       .Render(null))
                {
                    // The mark is right-aligned: its right edge sits a scaled 20 pixels from the
                    // bitmap's right edge, and its top sits 20 from the top.
                    graphicsCache.DrawImage(image, bitmap.Width - image.Width - WinUtils.Scale(20), WinUtils.Scale(20));
                }

                // If creating a preferred face throws, each font falls back: the regular face to
                // the shared default font, and the semibold faces to the default family in bold at
                // the same pixel size.
                Font font;
                try
                {
                    font = new Font("Segoe UI", WinUtils.Scale(12), FontStyle.Regular, GraphicsUnit.Pixel);
                }
                catch
                {
                    font = AppearanceObject.DefaultFont;
                }

                Font font2;
                try
                {
                    font2 = new Font("Segoe UI Semibold", WinUtils.Scale(32), FontStyle.Regular, GraphicsUnit.Pixel);
                }
                catch
                {
                    font2 = new Font(AppearanceObject.DefaultFont.FontFamily,
                                     WinUtils.Scale(32),
                                     FontStyle.Bold,
                                     GraphicsUnit.Pixel);
                }

                Font font3;
                try
                {
                    font3 = new Font("Segoe UI Semibold", WinUtils.Scale(16), FontStyle.Regular, GraphicsUnit.Pixel);
                }
                catch
                {
                    font3 = new Font(AppearanceObject.DefaultFont.FontFamily,
                                     WinUtils.Scale(16),
                                     FontStyle.Bold,
                                     GraphicsUnit.Pixel);
                }

                try
                {
                    using (SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#f1f1f1")))
                    {
                        string ProductName = productInfo.GetString("ProductName");
                        string ProductShortName = productInfo.GetString("ProductShortName");
                        // The second line follows the same rule as in the SVG path.
                        string s = ((ProductName.StartsWith(ProductShortName)
                                        ? ProductName.Substring(ProductShortName.Length).TrimStart()
                                        : string.Empty) +
                                    (WinUtils.IsWow64() ? " 32-bit" : string.Empty)).Trim();
                        // The title is drawn at scaled (176, 136) in 32 px semibold, and the
                        // second line sits below it at (180, 176) in 18 px.
                        graphicsCache.DrawString(ProductShortName,
                                                 font2,
                                                 brush,
                                                 WinUtils.Scale(176),
                                                 WinUtils.Scale(136));
                        using (Font font4 = new Font(font.FontFamily,
                                                     WinUtils.Scale(18),
                                                     FontStyle.Regular,
                                                     GraphicsUnit.Pixel))
                        {
                            graphicsCache.DrawString(s, font4, brush, WinUtils.Scale(180), WinUtils.Scale(176));
                        }
                    }

                    using (SolidBrush brush = new SolidBrush(ColorTranslator.FromHtml("#ccc")))
                    {
                        Version version = productInfo.Version;
                        graphicsCache.DrawString(string.Format("{0}: {1}.{2}.{3}",
                                                               GlossaryRes.Version,
                                                               version.Major,
                                                               version.Minor,
                                                               version.Build),
                                                 font,
                                                 brush,
                                                 WinUtils.Scale(182),
                                                 WinUtils.Scale(202));
                        string text = string.Format("© 1997 - {0} {1}", DateTime.Now.Year, productInfo.GetString("CompanyName"));
                        SizeF textSize = graphicsCache.CalcTextSize(text, font);
                        graphicsCache.DrawString(text,
                                                 font,
                                                 brush,
                                                 WinUtils.Scale(20),
                                                 (float)bitmap.Height - WinUtils.Scale(20) - 2f * textSize.Height);
                        graphicsCache.DrawString("All rights reserved",
                                                 font,
                                                 brush,
                                                 WinUtils.Scale(20),
                                                 (float)bitmap.Height - WinUtils.Scale(20) - textSize.Height);
                        string text2 = productInfo.BuildType == BuildType.Beta
                                ? "BETA"
                                : productInfo.GetString("ProductEdition").ToString().ToUpperInvariant();
                        // The edition text is aligned bottom-right, 20 scaled pixels in from both
                        // edges, using its measured size.
                        SizeF textSize2 = graphicsCache.CalcTextSize(text2, font3);
                        graphicsCache.DrawString(text2,
                                                 font3,
                                                 brush,
                                                 (float)bitmap.Width - textSize2.Width - WinUtils.Scale(20),
                                                 (float)bitmap.Height - textSize2.Height - WinUtils.Scale(20));
                    }

                    // The bitmap is returned from inside the try, so the finally disposes the
                    // fonts only after all drawing is done.
                    return bitmap;
                }
                finally
                {
                    font2.Dispose();
                    font3.Dispose();
                    // The default font is shared and not created here, so it is disposed only when
                    // the Segoe UI font was actually created.
                    if (font != AppearanceObject.DefaultFont)
                    {
                        font.Dispose();
                    }
                }
            }
        }
    }
}

using System;

using Devart.Shell.Common.Utils;
using Devart.Shell.Images;

using DevExpress.XtraSplashScreen;

namespace Devart.Shell.Studio
{
	class SplashScreen : IDisposable
	{
		private DevExpress.XtraSplashScreen.SplashScreenManager _manager;
		public SplashScreen(IProductInfo prodInfo, DevExpress.Utils.Svg.SvgImage customLogo)
		{
			// Base canvas is 660×360 logical units; every size and position below goes through
			// WinUtils.Scale in the same way.
			SplashScreenWindow.SplashImage = new System.Drawing.Bitmap(WinUtils.Scale(660), WinUtils.Scale(360));
			
			using (System.Drawing.Graphics graph = System.Drawing.Graphics.FromImage(SplashScreenWindow.SplashImage)) {
				graph.TextRenderingHint = System.Drawing.Text.TextRenderingHint.ClearTypeGridFit;
				
				graph.DrawImage(ShellImages.SplashTemplate, new System.Drawing.Rectangle(System.Drawing.Point.Empty, SplashScreenWindow.SplashImage.Size));
				
				// The rendered logo is drawn at its own size with its top-left corner at the
				// scaled point (40, 120), then disposed.
				using (System.Drawing.Image resized  = DevExpress.Utils.Svg.SvgBitmapExtension.Render(
					new DevExpress.Utils.Svg.SvgBitmap(customLogo),
					null
				)) {
					graph.DrawImage(resized, WinUtils.Scale(40), WinUtils.Scale(120));
				}
				
				System.Drawing.Font compayFont;
				System.Drawing.Font productFont;
				
				// If a font cannot be created, a fallback is used: the shared DevExpress default
				// font for compayFont, or a new bold font from the default family for productFont.
				try {
					compayFont = new System.Drawing.Font("Segoe UI", WinUtils.Scale(12), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
				} catch {
					compayFont = DevExpress.Utils.AppearanceObject.DefaultFont;
				}
				try {
					productFont = new System.Drawing.Font("Segoe UI Semibold", WinUtils.Scale(32), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
				} catch {
					productFont = new System.Drawing.Font(DevExpress.Utils.AppearanceObject.DefaultFont.FontFamily, WinUtils.Scale(32), System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
				}
				
				try {
					using (System.Drawing.SolidBrush fontBrush = new System.Drawing.SolidBrush(System.Drawing.ColorTranslator.FromHtml("#f1f1f1"))) {
						
						string title = prodInfo.GetString(ProductInfoString.Title);
						string name = prodInfo.GetString(ProductInfoString.Name);
						// Subtitle is whatever follows the name in the title; for example, title
						// "Acme Studio Pro" and name "Acme Studio" give "Pro", and a title that
						// does not start with the name gives an empty string.
						string subName = title.StartsWith(name) ? title.Substring(name.Length).TrimStart() : string.Empty;
						
						graph.DrawString(name, productFont, fontBrush, new System.Drawing.Point(WinUtils.Scale(176), WinUtils.Scale(136)));
						using (System.Drawing.Font localfont = new System.Drawing.Font(compayFont.FontFamily, WinUtils.Scale(18), System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel)) {
							graph.DrawString(subName, localfont, fontBrush, new System.Drawing.Point(WinUtils.Scale(180), WinUtils.Scale(176)));
						}
					}
					
					using (System.Drawing.SolidBrush copyRight = new System.Drawing.SolidBrush(System.Drawing.ColorTranslator.FromHtml("#ccc"))) {
						System.Version version = prodInfo.Version;
						graph.DrawString($"{GlossaryRes.Version}: {version.Major}.{version.Minor}.{version.Build}", compayFont, copyRight, new System.Drawing.Point(WinUtils.Scale(182), WinUtils.Scale(202)));
						graph.DrawString($"© 1997 - {DateTime.Now.Year} {prodInfo.GetString(ProductInfoString.CompanyName)}", compayFont, copyRight, new System.Drawing.Point(WinUtils.Scale(20), WinUtils.Scale(312)));
						graph.DrawString("All rights reserved", compayFont, copyRight, new System.Drawing.Point(WinUtils.Scale(20), WinUtils.Scale(328)));
					}
				} finally {
					// productFont is always a new instance and is disposed here; compayFont is
					// disposed only if it is not the shared default font, which must stay usable
					// elsewhere.
					productFont.Dispose();
					if (compayFont != DevExpress.Utils.AppearanceObject.DefaultFont) compayFont.Dispose();
				}
			}
		}
		
		public void Dispose()
		{
			if (_manager != null)
				_manager.Dispose();
			
			if (SplashScreenWindow.SplashImage != null)
				SplashScreenWindow.SplashImage.Dispose();
			// Clearing the static field means a splash window created later does not pick up a
			// disposed image.
			SplashScreenWindow.SplashImage = null;
		}
		
		public void ShowSplash(System.Windows.Forms.Form mainForm)
		{
			// Only the window type is passed, so the image reaches the window through the static
			// SplashImage field.
			_manager = new DevExpress.XtraSplashScreen.SplashScreenManager(mainForm, typeof(SplashScreenWindow), false, false);
		}
		
		private sealed class SplashScreenWindow : DevExpress.XtraSplashScreen.SplashScreen
		{
			public static System.Drawing.Image SplashImage;
			
			public SplashScreenWindow()
			{
				// Copies the static image into the base class, and ShowMode.Image makes the splash
				// show that image alone.
				base.SplashImage = SplashImage;
				this.ShowMode = DevExpress.XtraSplashScreen.ShowMode.Image;
			}
		}
	}
}

/*
 * Navigation tab pane that recolours hovered and pressed tab buttons from the current tab skin.
 * The colours are applied once in the constructor and again on every look-and-feel style change;
 * the handler is unsubscribed on disposal. RenewTabPages swaps the page set while layout is
 * suspended.
 */
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Drawing;
using DevExpress.XtraBars.Navigation;
using Devart.Windows.Forms.XtraBars.Navigation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Devart.SytaTor.Controls
{
	public class TabPane : DTabPane
	{
		public TabPane()
		{
			LookAndFeel.StyleChanged += LookAndFeel_StyleChanged;
			// Applies the skin colours immediately instead of waiting for the first style change.
			LookAndFeel_StyleChanged(null, EventArgs.Empty);
		}

		public void RenewTabPages(IEnumerable<NavigationPageBase> allowedPages)
		{
			SuspendLayout();
			try
			{
				Pages.Clear();
				Pages.AddRange(allowedPages);

				try
				{
					// Forces a paint pass over the whole control with a shared graphics from
					// GraphicsInfo.Default; ReleaseGraphics in finally pairs with AddGraphics even
					// if painting throws.
					using (var paintArgs = new PaintEventArgs(GraphicsInfo.Default.AddGraphics(null), new Rectangle(0, 0, Width, Height)))
					{
						OnPaint(paintArgs);
					}
				}
				finally
				{
					GraphicsInfo.Default.ReleaseGraphics();
				}
			}
			finally
			{
				// Layout is resumed with a pending layout performed, even when clearing, adding or
				// painting throws.
				ResumeLayout(true);
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				LookAndFeel.StyleChanged -= LookAndFeel_StyleChanged;
			}

			base.Dispose(disposing);
		}

		private void LookAndFeel_StyleChanged(object sender, EventArgs e)
		{
			// Reads the skin from UserLookAndFeel.Default rather than from this control's own
			// LookAndFeel.
			var skin = TabSkins.GetSkin(UserLookAndFeel.Default);
			AppearanceButton.Hovered.ForeColor = skin.Colors[DevExpress.Skins.TabSkinProperties.TabHeaderTextColorHot];
			AppearanceButton.Hovered.Options.UseForeColor = true;
			AppearanceButton.Pressed.ForeColor = skin.Colors[DevExpress.Skins.TabSkinProperties.TabHeaderTextColorActive];
			AppearanceButton.Pressed.Options.UseForeColor = true;
		}
	}
}

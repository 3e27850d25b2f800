/*
 * Base for completion popups: it keeps the editor host, takes colors from the visual style service
 * or fixed defaults when no service is given, and paints a vertical gradient with a solid border
 * behind the content.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using Devart.SytaTor;
using ZalbeLiaLayoutWindows;

namespace CompletionWindowStyling
{
	internal class CompletionWindowBase : LayoutWindowBase
	{
		protected IZalbeLiaWindowHost Host;

		protected Color GradientStartColor;
		protected Color GradientEndColor;
		protected Color BorderColor;

		public CompletionWindowBase(IZalbeLiaWindowHost websHost)
		{
			Host = websHost;
		}

		protected void SetWrappedText(DevExpress.XtraEditors.LabelControl label, string text, double percentThreshold)
		{
			// Caps the label at percentThreshold of the width of the screen holding the host, and
			// at its full height; 0.5 on a 1920-pixel screen allows 960.
			Size screenSize = Screen.FromHandle(Host.Handle).Bounds.Size;
			Size maxSize = new Size((int)(percentThreshold * screenSize.Width), screenSize.Height);
			label.MaximumSize = maxSize;
			label.Text = text;
		}

		#region visualization - painting

		protected override void SetupVisualStyle(Devart.Shell.IVisualStyleService service)
		{
			base.SetupVisualStyle(service);
			if (service == null)
			{
				GradientStartColor = Color.FromArgb(254, 254, 254);
				GradientEndColor = Color.FromArgb(227, 228, 239);
				BorderColor = Color.FromArgb(118, 118, 118);
				ForeColor = Color.FromArgb(60, 60, 60);
			}
			else
			{
				// With a service, both gradient ends use one color, so the fill is flat.
				GradientStartColor = service.GetColor(Devart.Shell.SkinColors.WindowBackgroundColor);
				GradientEndColor = service.GetColor(Devart.Shell.SkinColors.WindowBackgroundColor);
				BorderColor = service.GetColor(Devart.Shell.SkinColors.InactiveColor);
				ForeColor = service.GetColor(Devart.Shell.SkinColors.WindowTextColor);
			}
		}

		protected override void OnPaintBackground(PaintEventArgs e)
		{
			base.OnPaintBackground(e);
			// draw base
			using (Brush brush = new LinearGradientBrush(ClientRectangle, GradientStartColor, GradientEndColor, LinearGradientMode.Vertical))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
			// Drawn after the fill so the border stays on top.
			ControlPaint.DrawBorder(e.Graphics, ClientRectangle, BorderColor, ButtonBorderStyle.Solid);
		}
		#endregion
	}
}

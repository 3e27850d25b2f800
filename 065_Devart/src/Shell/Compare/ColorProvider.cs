/*
 * Holds a theme's color table and caches GDI+ brushes and pens built from it. A subclass fills the
 * base colors in SetColors, and CreateColors then derives foreground and border colors from
 * whether each background is dark, keeping any entry the subclass has already set. The table is
 * built on the first GetColor call and rebuilt by UpdateColors, which disposes the cached brushes
 * and pens and raises Changed so that consumers can fetch them again.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using Devart.Shell.Text;

namespace Devart.Shell.Compare
{
	public abstract class ColorProvider : IDisposable
	{
		#region Fields

		private Dictionary<ColorIndex, Color> colors;
		private Dictionary<ColorIndex, Brush> brushes;
		private Dictionary<ColorIndex, Pen> pens;

		#endregion

		#region Events

		public event EventHandler Changed;

		#endregion

		#region Methods
		public abstract Color GetDocumentBackgroundColor();
		protected abstract void SetColors(Dictionary<ColorIndex, Color> colors);

		public static bool IsDarkColor(Color color)
		{
			// Uses the Rec. 601 luma weights scaled to 0..1: gray 128,128,128 gives about 0.50 and
			// counts as dark, while white gives 1.0.
			double luminance = (color.R * 0.299 + color.G * 0.587 + color.B * 0.114) / 255;
			return luminance < 0.6;
		}
		public static Color AlphaBlend(Color backColor, Color foreColor)
		{
			byte alpha = foreColor.A;
			byte red = (byte)(Mix(alpha, backColor.R, foreColor.R));
			byte green = (byte)(Mix(alpha, backColor.G, foreColor.G));
			byte blue = (byte)(Mix(alpha, backColor.B, foreColor.B));
			// The result is always opaque, and the foreground alpha only sets the mix ratio.
			return Color.FromArgb(red, green, blue);
		}
		/// <summary>
		/// alpha 0 gives about byte1 and alpha 255 gives about byte2. Example: alpha 255, 0 and 200
		/// gives (0*1 + 200*511)/510 = 200. alpha*2 is held in an int, so it covers 0 to 510.
		/// </summary>
		static private byte Mix(byte alpha, byte byte1, byte byte2)
		{
			int doubledAlpha = alpha * 2;
			// Each term is divided on its own with integer truncation: alpha 128 mixing 0 and 200
			// gives 0 + 200*257/510 = 100.
			return (byte)(byte1 * (511 - doubledAlpha) / 510 + byte2 * (doubledAlpha + 1) / 510);
		}
		public Color GetColor(ColorIndex colorIndex)
		{
			if (colors == null)
				CreateColors();

			Color result;
			if (colors.TryGetValue(colorIndex, out result))
				return result;

			// Reached when neither SetColors nor the derived defaults cover colorIndex.
			throw new InvalidOperationException(String.Format("Color #{0} is not defined", (int)colorIndex));
		}

		public Brush GetBrush(ColorIndex colorIndex)
		{
			Brush result;
			if (brushes != null && brushes.TryGetValue(colorIndex, out result))
				return result;

			// GetColor has to run before the Add, because on first use it is the call that creates
			// the brushes dictionary.
			result = new SolidBrush(GetColor(colorIndex));
			brushes.Add(colorIndex, result);
			return result;
		}

		public Pen GetPen(ColorIndex colorIndex)
		{
			Pen result;
			if (pens != null && pens.TryGetValue(colorIndex, out result))
				return result;

			// A width of 0 makes GDI+ draw the thinnest possible line, whatever the transform.
			result = new Pen(GetColor(colorIndex), 0f);
			pens.Add(colorIndex, result);
			return result;
		}

		protected void UpdateColors()
		{
			CreateColors();
			// Changed is raised only after the new table is complete.
			if (Changed != null)
				Changed(this, EventArgs.Empty);
		}

		private void CreateColors()
		{
			// Brushes and pens handed out to callers earlier are disposed here, so callers must
			// fetch them again after a rebuild.
			if (brushes != null)
				foreach (Brush brush in brushes.Values)
					brush.Dispose();

			if (pens != null)
				foreach (Pen pen in pens.Values)
					pen.Dispose();

			colors = new Dictionary<ColorIndex, Color>();
			brushes = new Dictionary<ColorIndex, Brush>();
			pens = new Dictionary<ColorIndex, Pen>();
			SetColors(colors);

			{
				// SetColors must supply these six backgrounds, or GetColor throws here.
				bool isEditorDarkTheme = IsDarkColor(GetColor(ColorIndex.EditorBackground));
				bool isDocumentDarkTheme = IsDarkColor(GetColor(ColorIndex.DocumentBackground));
				bool isTreeDarkTheme = IsDarkColor(GetColor(ColorIndex.TreeBackground));
				bool isMainDarkTheme = IsDarkColor(GetColor(ColorIndex.MainBackground));
				bool isTreeSelectedDarkTheme = IsDarkColor(GetColor(ColorIndex.TreeSelectedItemBackground));
				bool isHeaderDarkTheme = IsDarkColor(GetColor(ColorIndex.HeaderBackground));
				// SetColor only adds missing entries, so a color the subclass has already set
				// overrides these derived defaults.
				SetColor(ColorIndex.BlockBorder, isDocumentDarkTheme ? DefaultColors.DarkThemeBlockBorderColor : DefaultColors.LightThemeBlockBorderColor);
				SetColor(ColorIndex.ConflictBlockBorder, isDocumentDarkTheme ? DefaultColors.DarkThemeConflictBlockBorderColor : DefaultColors.LightThemeConflictBlockBorderColor);
				SetColor(ColorIndex.SelectionLine, isDocumentDarkTheme ? DefaultColors.DarkThemeSelectionLineColor : DefaultColors.LightThemeSelectionLineColor);
				SetColor(ColorIndex.GridLine, isDocumentDarkTheme ? DefaultColors.DarkThemeGridLineColor : DefaultColors.LightThemeGridLineColor);
				SetColor(ColorIndex.TreeForeground, isTreeDarkTheme ? Color.White : Color.Black);
				SetColor(ColorIndex.MainForeground, isMainDarkTheme ? Color.White : Color.Black);
				SetColor(ColorIndex.EditorForeground, isEditorDarkTheme ? Color.White : Color.Black);
				SetColor(ColorIndex.DocumentNormalForeground, isDocumentDarkTheme ? Color.White : Color.Black);
				SetColor(ColorIndex.DocumentInactiveForeground, isDocumentDarkTheme ? Color.Silver : Color.Gray);
				SetColor(ColorIndex.DocumentNewerForeground, isDocumentDarkTheme ? Color.FromArgb(0, 200, 0) : Color.Green);
				SetColor(ColorIndex.DocumentOlderForeground, isDocumentDarkTheme ? Color.FromArgb(255, 80, 80) : Color.Red);
				SetColor(ColorIndex.TreeSelectedItemForeground, isTreeSelectedDarkTheme ? Color.White : Color.Black);
				SetColor(ColorIndex.HeaderForeground, isHeaderDarkTheme ? Color.White : Color.Black);
			}

		}

		private void SetColor(ColorIndex colorIndex, Color color)
		{
			if (!colors.ContainsKey(colorIndex))
				colors.Add(colorIndex, color);
		}

		public void Dispose()
		{
			if (brushes != null)
				foreach (var item in brushes)
					item.Value.Dispose();
			if (pens != null)
				foreach (var item in pens)
					item.Value.Dispose();
		}
		#endregion
	}
}

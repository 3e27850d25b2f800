using System.Drawing;
using Devart.Shell.Utils;

namespace Devart.Shell.Compare
{
	/// <summary>
	/// Default color values for blocks and active blocks.
	/// </summary>
	public static class DefaultColors
	{
		/// <summary>
		/// Default modified block color.
		/// </summary>
		public static readonly Color DefaultModifiedBlockColor = Color.FromArgb(0x41, 0x00, 0x96, 0xfa);
		
		/// <summary>
		/// Default new block color.
		/// </summary>
		public static readonly Color DefaultNewBlockColor = Color.FromArgb(0x41, 0x4b, 0xeb, 0x00);

		/// <summary>
		/// Default missing block color.
		/// </summary>
		public static readonly Color DefaultMissingBlockColor = Color.FromArgb(0x41, 0xff, 0x50, 0x78);
		
		/// <summary>
		/// Default moved block color.
		/// </summary>
		public static readonly Color DefaultMovedBlockColor = Color.FromArgb(0x3c, 0xc0, 0xc0, 0xc0);

		/// <summary>
		/// Default block border color for light theme.
		/// </summary>
		public static readonly Color LightThemeBlockBorderColor = Color.FromArgb(0x80, 0x80, 0x80);
		
		/// <summary>
		/// Line border color for conflict blocks for light theme.
		/// </summary>
		public static readonly Color LightThemeConflictBlockBorderColor = Color.FromArgb(0xff, 0x00, 0x00);

		/// <summary>
		/// Default selection line color for light theme.
		/// </summary>
		// ReSharper disable once InconsistentNaming
		public static readonly Color LightThemeSelectionLineColor = Color.FromArgb(0x80, 0x1e, 0x82, 0xff);

		/// <summary>
		/// Default grid line color for light theme.
		/// </summary>
		public static readonly Color LightThemeGridLineColor = Color.FromArgb(0xff, 0xe6, 0xe6, 0xe6);
		
		/// <summary>
		/// Default block border color for dark theme.
		/// </summary>		
		public static readonly Color DarkThemeBlockBorderColor = Color.FromArgb(0x80, 0x80, 0x80);
		
		/// <summary>
		/// Line border color for conflict blocks for dark theme.
		/// </summary>
		public static readonly Color DarkThemeConflictBlockBorderColor = Color.FromArgb(0xff, 0x14, 0x14);

		/// <summary>
		/// Default selection line color for dark theme.
		/// </summary>
		// ReSharper disable once InconsistentNaming
		public static readonly Color DarkThemeSelectionLineColor = Color.FromArgb(0x80, 0x1e, 0x82, 0xff);
		
		/// <summary>
		/// Default grid line color for dark theme.
		/// </summary>
		public static readonly Color DarkThemeGridLineColor = Color.FromArgb(0xff, 0x28, 0x28, 0x28);

		/// <summary>
		/// Creates a block color which is fit for selection with specified color.
		/// </summary>
		/// <param name="color">Block color to become base for selection.</param>
		public static Color TransformToActiveBlockColor(Color color)
		{
			// HslColor is built from the whole Color. Example: luminosity 0.4 becomes 0.6; values
			// above about 0.67 would exceed 1.
			var hsl = new HslColor(color);
			hsl.Luminosity *= 1.5f;
			return hsl.ToColor();
		}

		/// <summary>
		/// Creates a block color for merge blocks by combining it with specified base color.
		/// </summary>
		/// <param name="color">Base color.</param>
		public static Color TransformToMergedBlockColor(Color color)
		{
			// Slightly darker and less saturated than the source, to tell merged blocks from plain
			// ones.
			var hsl = new HslColor(color);
			hsl.Saturation *= 0.9f;
			hsl.Luminosity *= 0.9f;
			// Alpha is doubled but capped at 180. Example: 0x41 (65) becomes 130, and 100 gives
			// 180 instead of 200.
			return Color.FromArgb(System.Math.Min(180, color.A*2), hsl.ToColor());
		}
	}
}

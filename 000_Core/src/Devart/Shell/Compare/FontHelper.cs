using System;
using System.Drawing;

namespace Devart.Shell.Compare
{
	/// <summary>Makes fonts; where the family is not installed, the system's monospace family stands in.</summary>
	public static class FontHelper
	{
		public static Font CreateFont(string familyName, float size)
		{
			try
			{
				Font font = new Font(familyName, size);
				if (string.Equals(font.Name, familyName, StringComparison.OrdinalIgnoreCase))
					return font;
				font.Dispose();
			}
			catch (ArgumentException)
			{
			}
			return new Font(FontFamily.GenericMonospace, size);
		}
	}
}

/*
 * Holds a named text style: its color, font style and active flag. It starts with color Palette.i,
 * Regular font style, active set to true and no name. ResetColor and ResetFontStyle restore the
 * first two defaults, and Activate sets the flag again.
 */
using System.Drawing;

namespace VelneNo.Editor
{
	internal partial class TextStyle: IStyle
	{
		private System.Drawing.Color color = VelneNo.Common.Palette.i;
		
		private bool active = true;
		private string name;
		
		private System.Drawing.FontStyle fontStyle;
		
		public virtual void ResetFontStyle()
		{
			fontStyle = System.Drawing.FontStyle.Regular;
		}
		
		public virtual void ResetColor()
		{
			SetColor(VelneNo.Common.Palette.i);
		}
		
		public virtual void Activate()
		{
			SetActive(true);
		}
		
		public string Name()
		{
			return name;
		}
		
		public void SetName(string value)
		{
			name = value;
		}
		
		public System.Drawing.FontStyle FontStyle()
		{
			return fontStyle;
		}
		
		public void SetFontStyle(System.Drawing.FontStyle value)
		{
			fontStyle = value;
		}
		
		public System.Drawing.Color Color()
		{
			return color;
		}
		
		public void SetColor(System.Drawing.Color value)
		{
			color = value;
		}
		
		public bool IsActive()
		{
			return active;
		}
		
		public void SetActive(bool value)
		{
			active = value;
		}
	}
}

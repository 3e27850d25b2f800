/*
 * Holds one editor element's display style and repaints the owning SyntaxEditor when a visual
 * value changes. The style covers a label, fore, back and border colors, a border width and border
 * style flags. Each visual setter stores only a differing value, then calls InvalidateOwner, which
 * repaints only when no update batch is open and an owner exists. CopyFrom wraps its assignments
 * in BeginUpdate/EndUpdate so the whole copy ends in a single repaint. The Resolve methods let the
 * style flags decide which stored color acts as foreground and which as background.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Printing;
using System.Text;
using VelneNo.Common;
using VelneNo.Design;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
	/// <summary>
	/// Attaches StyleConverter as the TypeConverter used for design-time conversion of this style.
	/// </summary>
	[TypeConverter(typeof(StyleConverter))]
	internal class ElementStyle : IElementStyle
	{
		/// <summary>
		/// With no owner, property changes never trigger a repaint.
		/// </summary>
		public ElementStyle()
		{
		}

		public ElementStyle(SyntaxEditor editor)
		{
			this._editor = editor;
		}

		/// <summary>
		/// Assigns fields directly, bypassing the setters, so construction never invalidates the
		/// editor.
		/// </summary>
		public ElementStyle(SyntaxEditor editor, string name, Color ForeColor, Color BackColor, Color BorderColor, int Border, BorderStyleFlags Type)
		{
			this._editor = editor;
			this._name = name;
			this._foreColor = ForeColor;
			this._backColor = BackColor;
			this._borderColor = BorderColor;
			this._border = Border;
			this._type = Type;
		}

		/// <summary>
		/// Calls nest, and each BeginUpdate must be paired with exactly one EndUpdate, as CopyFrom
		/// does in a finally block.
		/// </summary>
		protected void BeginUpdate()
		{
			this._lockCount++;
		}

		/// <summary>
		/// Repaints once when the outermost batch closes, even if no value actually changed.
		/// </summary>
		protected void EndUpdate()
		{
			this._lockCount--;
			if (this._lockCount == 0)
			{
				this.InvalidateOwner();
			}
		}

		protected void InvalidateOwner()
		{
			if (this._lockCount == 0 && this._editor != null)
			{
				this._editor.Invalidate();
			}
		}

		/// <summary>
		/// If style is null, the first read throws, but the finally block still closes the batch so
		/// the counter stays balanced.
		/// </summary>
		public void CopyFrom(IElementStyle style)
		{
			this.BeginUpdate();
			try
			{
				this.Label = style.Label;
				this.ForeColor = style.ForeColor;
				this.BackColor = style.BackColor;
				this.BorderColor = style.BorderColor;
				this.BorderWidth = style.BorderWidth;
				this.BorderStyle = style.BorderStyle;
			}
			finally
			{
				this.EndUpdate();
			}
		}

		/// <summary>
		/// When the Forecolor flag is clear, the stored back color serves as foreground, and
		/// ResolveBackColor mirrors this. Example: the flag is set and _foreColor is Color.Empty,
		/// so the caller's Color is returned.
		/// </summary>
		public Color ResolveForeColor(Color Color)
		{
			Color result = ((this._type & BorderStyleFlags.Forecolor) != 0) ? this._foreColor : this._backColor;
			if (!(result != Color.Empty))
			{
				return Color;
			}
			return result;
		}

		public Color ResolveBackColor(Color Color)
		{
			Color result = ((this._type & BorderStyleFlags.Forecolor) != 0) ? this._backColor : this._foreColor;
			if (!(result != Color.Empty))
			{
				return Color;
			}
			return result;
		}

		public virtual void ResetBackColor()
		{
			this.BackColor = EditorConstants.DefaultBackColor;
		}

		public virtual void ResetForeColor()
		{
			this.ForeColor = EditorConstants.DefaultForeColor;
		}

		public virtual void ResetBorderColor()
		{
			this.BorderColor = Color.Empty;
		}

		public virtual void ResetBorderStyle()
		{
			this.BorderStyle = BorderStyleFlags.Forecolor;
		}

		public virtual void ResetBorderWidth()
		{
			this.BorderWidth = -1;
		}

		/// <summary>
		/// Compares against the editor default rather than Color.Empty, unlike
		/// HasExplicitBackColor.
		/// </summary>
		public bool HasForeColor()
		{
			return this._foreColor != EditorConstants.DefaultForeColor;
		}

		public bool HasBackColor()
		{
			return this._backColor != EditorConstants.DefaultBackColor;
		}

		public bool HasExplicitBackColor()
		{
			return this._backColor != Color.Empty;
		}

		public bool HasBorderStyle()
		{
			return !(this._type == EditorConstants.DefaultBorderStyle);
		}

		/// <summary>
		/// Unlike the visual properties, changing the label does not repaint the owner.
		/// </summary>
		public string Label
		{
			get
			{
				return this._name;
			}
			set
			{
				this._name = value;
			}
		}

		public Color ForeColor
		{
			get
			{
				return this._foreColor;
			}
			set
			{
				if (this._foreColor != value)
				{
					this._foreColor = value;
					this.InvalidateOwner();
				}
			}
		}

		public Color BackColor
		{
			get
			{
				return this._backColor;
			}
			set
			{
				if (this._backColor != value)
				{
					this._backColor = value;
					this.InvalidateOwner();
				}
			}
		}

		public Color BorderColor
		{
			get
			{
				return this._borderColor;
			}
			set
			{
				if (this._borderColor != value)
				{
					this._borderColor = value;
					this.InvalidateOwner();
				}
			}
		}

		/// <summary>
		/// The text forms route through the Color setters, so they share the change check and the
		/// repaint.
		/// </summary>
		public string ForeColorText
		{
			get
			{
				return ColorTextConverter.Convert(this.ForeColor);
			}
			set
			{
				this.ForeColor = ColorTextConverter.Convert(value);
			}
		}

		public string BackColorText
		{
			get
			{
				return ColorTextConverter.Convert(this.BackColor);
			}
			set
			{
				this.BackColor = ColorTextConverter.Convert(value);
			}
		}

		public string BorderColorText
		{
			get
			{
				return ColorTextConverter.Convert(this.BorderColor);
			}
			set
			{
				this.BorderColor = ColorTextConverter.Convert(value);
			}
		}

		public int BorderWidth
		{
			get
			{
				return this._border;
			}
			set
			{
				if (this._border != value)
				{
					this._border = value;
					this.InvalidateOwner();
				}
			}
		}

		public BorderStyleFlags BorderStyle
		{
			get
			{
				return this._type;
			}
			set
			{
				if (this._type != value)
				{
					this._type = value;
					this.InvalidateOwner();
				}
			}
		}

		public SyntaxEditor Owner
		{
			get
			{
				return this._editor;
			}
		}

		private int _lockCount;

		private string _name = string.Empty;

		private SyntaxEditor _editor;

		private Color _foreColor = EditorConstants.DefaultForeColor;

		private Color _backColor = EditorConstants.DefaultBackColor;

		private Color _borderColor = Color.Empty;

		/// <summary>
		/// -1 is also the value ResetBorderWidth restores.
		/// </summary>
		private int _border = -1;

		private BorderStyleFlags _type = EditorConstants.DefaultBorderStyle;
	}
}

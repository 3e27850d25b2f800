/*
 * Keeps a color name that lives in a field while no LineStyle is attached. Once a style is
 * attached, the name is read from and written to that style's line color as text.
 */
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace VelneNo.Editor;

internal class ScrollSettings
{
	private LineStyle style;

	private string name;

	public ScrollSettings()
	{
		style = null;
		name = Defaults.MarkerColor.Name;
	}

	public ScrollSettings(LineStyle style)
		: this()
	{
		this.style = style;
	}

	/// <summary>
	/// Copies the style's current color text into the field, so it survives if the style is later
	/// replaced.
	/// </summary>
	public virtual void Refresh()
	{
		if (style != null)
		{
			name = Name;
		}
	}

	/// <summary>
	/// Pushes the saved name into the newly attached style.
	/// </summary>
	public virtual void Attach(LineStyle style)
	{
		this.style = style;
		Name = name;
	}

	public string Name
	{
		get
		{
			if (style == null)
			{
				return name;
			}
			return VelneNo.Syntax.ColorText.ColorToText(style.LineColor());
		}
		set
		{
			name = value;
			if (style != null)
			{
				style.LineColor(VelneNo.Syntax.ColorText.ParseColor(value));
			}
		}
	}
}

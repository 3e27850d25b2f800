/*
 * Stores ruler settings for RulerOptions, with pen colors kept as text. While a ruler is bound,
 * each getter reads the ruler and each setter writes both the field and the ruler; unbound, both
 * use the fields alone. Capture copies the bound ruler's values into the fields, and Attach binds
 * a ruler and pushes the fields into it.
 */
namespace VelneNo.Editor
{
	internal class RulerState
	{
		private RulerOptions ruler;

		private int columnWidth = Defaults.DefaultRulerWidth;

		/// <summary>
		/// The initial values are Color names; the getters produce text with ColorText.ColorToText,
		/// and the setters parse it back with ColorText.ParseColor.
		/// </summary>
		private string lineColor = Defaults.RulerColor.Name;
		private float lineWidth = 1f;
		/// <summary>
		/// Starts true, while a new RulerOptions starts with showBorder false.
		/// </summary>
		private bool showBorder = true;
		private bool hideRuler;
		private bool showOutline;
		/// <summary>
		/// Stays null until Capture or SetTabStops stores a value.
		/// </summary>
		private int[] tabStops;

		private string dotColor = Defaults.RulerDotColor.Name;
		private bool showGuides;

		public RulerState()
		{
		}

		public RulerState(RulerOptions ruler) : this()
		{
			this.ruler = ruler;
		}

		public virtual void Capture()
		{
			// Without a bound ruler the getters would only return the fields, so there is nothing
			// to copy.
			if (ruler == null)
				return;
			columnWidth = this.GetColumnWidth();
			lineColor = this.GetLineColor();
			lineWidth = this.GetLineWidth();
			showBorder = this.GetShowBorder();
			hideRuler = this.GetHideRuler();
			showOutline = this.GetShowOutline();
			tabStops = this.GetTabStops();
			dotColor = this.GetDotColor();
			showGuides = this.GetShowGuides();
		}

		/// <summary>
		/// The fields pushed here are the initial defaults unless Capture or a setter ran.
		/// RulerOptions.Snapshot creates a bound state without calling Capture.
		/// </summary>
		public virtual void Attach(RulerOptions target)
		{
			ruler = target;
			this.SetColumnWidth(columnWidth);
			this.SetLineColor(lineColor);
			this.SetLineWidth(lineWidth);
			this.SetShowBorder(showBorder);
			this.SetHideRuler(hideRuler);
			this.SetShowOutline(showOutline);
			// A state that was never captured holds null tab stops, and passing null to the ruler
			// makes SetTabStops throw, so the ruler keeps its own tab stops in that case.
			if (tabStops != null)
				this.SetTabStops(tabStops);
			this.SetDotColor(dotColor);
			this.SetShowGuides(showGuides);
		}

		public bool GetHideRuler()
		{
			if (ruler == null)
				return hideRuler;
			return ruler.GetHideRuler();
		}

		public void SetHideRuler(bool value)
		{
			hideRuler = value;
			if (ruler != null)
				ruler.SetHideRuler(value);
		}

		public bool GetShowOutline()
		{
			if (ruler == null)
				return showOutline;
			return ruler.GetShowOutline();
		}

		public void SetShowOutline(bool value)
		{
			showOutline = value;
			if (ruler != null)
				ruler.SetShowOutline(value);
		}

		public string GetDotColor()
		{
			if (ruler == null)
				return dotColor;
			return VelneNo.Syntax.ColorText.ColorToText(ruler.GetDotPen().Color);
		}

		public void SetDotColor(string value)
		{
			dotColor = value;
			if (ruler != null)
				ruler.GetDotPen().Color = VelneNo.Syntax.ColorText.ParseColor(value);
		}

		public bool GetShowGuides()
		{
			if (ruler == null)
				return showGuides;
			return ruler.GetShowGuides();
		}

		public void SetShowGuides(bool value)
		{
			showGuides = value;
			if (ruler != null)
				ruler.SetShowGuides(value);
		}

		public int[] GetTabStops()
		{
			if (ruler == null)
				return tabStops;
			return ruler.GetTabStops();
		}

		public void SetTabStops(int[] value)
		{
			tabStops = value;
			if (ruler != null)
				ruler.SetTabStops(value);
		}

		public int GetColumnWidth()
		{
			if (ruler == null)
				return columnWidth;
			return ruler.GetColumnWidth();
		}

		public void SetColumnWidth(int value)
		{
			columnWidth = value;
			if (ruler != null)
				ruler.SetColumnWidth(value);
		}

		public string GetLineColor()
		{
			if (ruler == null)
				return lineColor;
			return VelneNo.Syntax.ColorText.ColorToText(ruler.GetLinePen().Color);
		}

		public void SetLineColor(string value)
		{
			lineColor = value;
			if (ruler != null)
				ruler.GetLinePen().Color = VelneNo.Syntax.ColorText.ParseColor(value);
		}

		public float GetLineWidth()
		{
			if (ruler == null)
				return lineWidth;
			return ruler.GetLinePen().Width;
		}

		public void SetLineWidth(float value)
		{
			// The width is written to the ruler's current pen, not to a new pen.
			lineWidth = value;
			if (ruler != null)
				ruler.GetLinePen().Width = value;
		}

		public bool GetShowBorder()
		{
			if (ruler == null)
				return showBorder;
			return ruler.GetShowBorder();
		}

		public void SetShowBorder(bool value)
		{
			showBorder = value;
			if (ruler != null)
				ruler.SetShowBorder(value);
		}
	}
}

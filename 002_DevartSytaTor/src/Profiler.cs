/*
 * Models profiler results as a tree and provides a base control for profiler result views that
 * handles printing and visual styles. ProfilerElement nodes carry a name, type, data and optional
 * children, and each child points back at its parent. The control creates one SqlProfilerPrinting
 * lazily, replaces it when forced, and disposes it with the control. Print rebuilds it, sets the
 * header and tab size, and can add the SQL text. Visual styles are applied again on load and on
 * each style change.
 */
namespace Devart.SytaTor
{
	using System;
	using System.Drawing;
	using DevExpress.XtraGrid.Views.Base;
	using DevExpress.XtraGrid.Columns;
	using DevExpress.XtraGrid.Views.Grid.ViewInfo;
	using DevExpress.Utils;
	using DevExpress.XtraGrid.Views.Grid;
	using Devart.Shell;
	using DevExpress.XtraPrinting;
	using DevExpress.XtraGrid;
	using Devart.Shell.Controls;
	using DevExpress.XtraPrintingLinks;
	using System.Windows.Forms;
	
	public class ProfilerElement
	{
		private readonly string name;
		private readonly string type;

		private readonly object data;
		private ProfilerElement[] elements;
		private ProfilerElement parent;

		private readonly bool hasWarning;

		public ProfilerElement(string name, object data, string type)
		{
			// Only the name gets the fallback; the constructors that reuse name as the type pass
			// the original argument, so a null name still leaves Type null.
			this.name = name ?? ProviderSR.NotAvailable;
			this.data = data;
		    this.type = type;
		}
		
		public ProfilerElement(string name, object data) : this(name, data, name)
		{
		}

		public ProfilerElement(string name, object data, ProfilerElement[] elements) : this(name, data, name, false, elements)
		{
		}

		/// <summary>
		/// Only this constructor, directly or through the three-argument overload, sets Elements;
		/// leaf elements keep it null, so FindElement must be called only on elements that have
		/// children.
		/// </summary>
		public ProfilerElement(string name, object data, string type, bool hasWarning, ProfilerElement[] elements) : this(name, data, type)
		{
			if (elements == null)
				throw new ArgumentNullException("elements");

			this.hasWarning = hasWarning;
			this.elements = elements;
			// Each child's Parent is overwritten, so an element placed in two arrays reports the
			// owner constructed last.
			for (int i = 0; i < this.elements.Length; i++)
				this.elements[i].parent = this;
		}

		public string Name
		{
			get { return name; }
		}

		public string Type
		{
			get { return this.type; }
		}

        public object Data
        {
            get { return data; }
        }

        public ProfilerElement[] Elements
        {
            get { return elements; }
        }

        public ProfilerElement Parent
        {
            get { return parent; }
        }

        public bool HasWarning
		{
            get { return hasWarning; }
		}

        /// <summary>
        /// Returns the first direct child whose name matches by ordinal, case-sensitive comparison,
        /// or null; grandchildren are not searched.
        /// </summary>
        public ProfilerElement FindElement(string elementName)
        {
            foreach (ProfilerElement element in this.elements)
                if (string.Equals(element.Name, elementName))
                    return element;

            return null;
        }
	}

    /// <summary>
    /// The ProfilerResultBaseControl chart defines base class for Profiler Results controls.
    /// </summary>
	public class ProfilerResultBaseControl : ScalableControl
	{
		private SqlProfilerPrinting printing;

		protected bool IsCompare { get; set; }
		protected ProfilerHistoryElement ProfilerResult { get; set; }
		/// <summary>
		/// Print reads the ProfilerPrintSqlQuery setting from this group; the base returns null, so
		/// subclasses override it.
		/// </summary>
		protected virtual string OptionGroupId
		{
			get { return null; }
		}
		protected string HeaderText { get; set; }

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);

			IVisualStyleService visualService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualService != null)
			{
				visualService.StyleChanged += new EventHandler(this.VisualStyle_StyleChanged);
				SetupVisualStyles(visualService);
			}
		}

		/// <summary>
		/// The style handler is removed whether or not disposing is true, and a new delegate
		/// removes it because it has the same target and method; the printing object is released
		/// only when disposing.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose (disposing);

			IVisualStyleService visualService = ServiceManager.TryGetService<IVisualStyleService>();
			if (visualService != null)
			{
				visualService.StyleChanged -= new EventHandler(this.VisualStyle_StyleChanged);
			}
			if (disposing && this.printing != null)
				this.printing.Dispose();
		}

        protected SqlProfilerPrinting GetPrinting(IPrintable printableComponent, bool forceCreate)
        {
			EnsurePrintingCreated(printableComponent, forceCreate);
            return printing;
        }

		protected void HideHint(ToolTipController toolTipController)
		{
			toolTipController.HideHint();
			toolTipController.ShowHint(new ToolTipControlInfo());
		}

        /// <summary>
        /// Differs from GetPrinting only in also applying the TabSize value from the Text options.
        /// </summary>
        protected SqlProfilerPrinting GetTunedPrinting(IPrintable printableComponent, bool forceCreate)
        {
			EnsurePrintingCreated(printableComponent, forceCreate);

            this.TunePrinting();

            return printing;
        }


        protected virtual void TunePrinting()
        {
            if (!(printing == null))
            {
                printing.TabSize =
                    (int)Devart.Shell.ServiceManager.Options.GetValue("Text", "TabSize");
            }
        }
		
		protected virtual void Print(IPrintable printableComponent)
        {
			EnsurePrintingCreated(printableComponent, true);

			this.TunePrinting();
			this.printing.SetMarginalText(this.HeaderText);

			// The SQL text is added only outside comparison mode and only when the option is
			// enabled.
			if (!IsCompare && Convert.ToBoolean(ServiceManager.Options.GetValue(this.OptionGroupId, "ProfilerPrintSqlQuery")))
			{
				printing.SetReportText(SR.ProfilerSqlQuery, ProfilerResult.SqlText);
			}

			printing.ShowPrintPreview();
		}

		/// <summary>
		/// Nonsignificant leaves the appearance untouched; Greater gives bold red, Lesser gives
		/// bold green, and any other value gives bold with the colour unchanged.
		/// </summary>
		protected void SetDrawingStyle(AppearanceObject appearance, ProfilerDifference profilerDifference)
		{
			if (profilerDifference != ProfilerDifference.Nonsignificant)
			{
				appearance.Font = VisualStyleConstants.FontUIBold;
				if (profilerDifference == ProfilerDifference.Greater)
				{
					appearance.ForeColor = Color.Red;
				}
                else if (profilerDifference == ProfilerDifference.Lesser)
				{
					appearance.ForeColor = Color.Green;
				}
			}
		}

		/// <summary>
		/// Ensures the printing created.
		/// </summary>
		/// <param name="printableComponent">The printable component.</param>
		/// <param name="forceCreate">if set to <c>true</c> [force create].</param>
		private void EnsurePrintingCreated(IPrintable printableComponent, bool forceCreate)
		{
			// With forceCreate, the old instance is disposed before it is replaced; otherwise an
			// existing instance is reused even when a different component is passed.
			if (this.printing == null || forceCreate)
			{
				if (this.printing != null)
					this.printing.Dispose();
				this.printing = new SqlProfilerPrinting(printableComponent);
			}
		}

		protected virtual void SetupVisualStyles(IVisualStyleService visualService)
		{}

		private void VisualStyle_StyleChanged(object sender, EventArgs e)
		{
			SetupVisualStyles((IVisualStyleService)sender);	
		}
	}
}

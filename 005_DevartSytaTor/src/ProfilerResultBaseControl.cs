/*
 * Base control for profiler result views that holds a result element, header text and a compare
 * flag, styles difference cells and builds print previews. Its red and green colors come from the
 * visual style service: they are read when the control loads and re-read on every StyleChanged
 * event until Dispose unsubscribes. One SqlProfilerPrinting object is cached and reused unless a
 * caller forces a new one. Print always recreates it, applies the tab size option and header text,
 * and then shows the preview.
 */
using DevExpress.Utils;
using DevExpress.XtraPrinting;
using System;
using System.Drawing;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.SytaTor.Utils;
namespace Devart.SytaTor
{
	
	public class ProfilerResultBaseControl : ScalableControl
	{

		/// <summary>
		/// When true, Print leaves out the SQL query text even if printQuery is requested.
		/// </summary>
		protected bool IsCompare
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.isCompare;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.isCompare = value;
			}
		}

	
		protected ProfilerHistoryElement ProfilerResult
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.profilerResult;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.profilerResult = value;
			}
		}

	
		protected string HeaderText
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return this.headerText;
			}
			[MethodImpl(MethodImplOptions.NoInlining)]
			set
			{
				this.headerText = value;
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad(e);
			// If no service is registered, no colors are read and red and green keep their default
			// Color value.
			Devart.Shell.IVisualStyleService service = ServiceManager.TryGetService<Devart.Shell.IVisualStyleService>();
			if (service != null)
			{
				// Subscribing here lets later theme switches refresh the colors without reloading
				// the control.
				service.StyleChanged += this.VisualStyle_StyleChanged;
				this.SetupVisualStyles(service);
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			// Removing the handler stops the service from holding a delegate to this disposed
			// control.
			Devart.Shell.IVisualStyleService service = ServiceManager.TryGetService<Devart.Shell.IVisualStyleService>();
			if (service != null)
			{
				service.StyleChanged -= this.VisualStyle_StyleChanged;
			}
		}

		
		/// <summary>
		/// Returns the cached printing object without tuning; if one already exists and forceCreate
		/// is false, printableComponent is ignored.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected SqlProfilerPrinting GetPrinting(IPrintable printableComponent, bool forceCreate)
		{
			this.EnsurePrintingCreated(printableComponent, forceCreate);
			return this.printing;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void HideHint(ToolTipController toolTipController)
		{
			toolTipController.HideHint();
			toolTipController.ShowHint(new ToolTipControlInfo());
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected SqlProfilerPrinting GetTunedPrinting(IPrintable printableComponent, bool forceCreate)
		{
			this.EnsurePrintingCreated(printableComponent, forceCreate);
			this.TunePrinting();
			return this.printing;
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void TunePrinting()
		{
			if (this.printing != null)
			{
				// The option value is unboxed directly to int, so a value stored as any other type
				// throws InvalidCastException.
				this.printing.TabSize = (int)ServiceManager.Options.GetValue("Text", "TabSize");
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void Print(IPrintable printableComponent, bool printQuery)
		{
			// Forcing creation binds a fresh printing object to the given component and replaces
			// the cached one for later GetPrinting calls.
			this.EnsurePrintingCreated(printableComponent, true);
			this.TunePrinting();
			this.printing.SetMarginalText(this.HeaderText);
			if (!this.IsCompare && printQuery)
			{
				// ProfilerResult must be set in this case, or reading SqlText throws.
				this.printing.SetReportText(SR.ProfilerSqlQuery, this.ProfilerResult.SqlText);
			}
			this.printing.ShowPrintPreview();
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected void SetDrawingStyle(AppearanceObject appearance, ProfilerDifference profilerDifference)
		{
			// Nonsignificant leaves the appearance untouched; any other value makes the text bold, and only
			// Greater and Lesser also set a color.
			if (profilerDifference != ProfilerDifference.Nonsignificant)
			{
				appearance.Font = VisualStyleConstants.FontUIBold;
				if (profilerDifference == ProfilerDifference.Greater)
				{
					appearance.ForeColor = this.red;
					return;
				}
				if (profilerDifference == ProfilerDifference.Lesser)
				{
					appearance.ForeColor = this.green;
					return;
				}
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void EnsurePrintingCreated(IPrintable printableComponent, bool forceCreate)
		{
			// Example: the first call with forceCreate false creates an object, and a second such
			// call reuses it even for another component.
			if (this.printing == null || forceCreate)
			{
				this.printing = new SqlProfilerPrinting(printableComponent);
			}
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		protected virtual void SetupVisualStyles(Devart.Shell.IVisualStyleService visualService)
		{
			// These colors are applied by SetDrawingStyle: red for Greater and green for Lesser.
			this.red = visualService.GetColor(Devart.Shell.SkinColors.ColorErrorIcon);
			this.green = visualService.GetColor(Devart.Shell.SkinColors.ColorQuery);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		private void VisualStyle_StyleChanged(object sender, EventArgs e)
		{
			// The sender is cast directly, so the handler assumes the event is raised by the
			// visual style service itself.
			this.SetupVisualStyles((Devart.Shell.IVisualStyleService)sender);
		}

		
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ProfilerResultBaseControl()
		{
		}

		
		private bool isCompare;

		
		private ProfilerHistoryElement profilerResult;

		
		private string headerText;

		
		private SqlProfilerPrinting printing;

		
		private Color red;

		
		private Color green;
	}
}

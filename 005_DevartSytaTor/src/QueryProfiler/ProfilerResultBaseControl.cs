/*
 * Base for profiler result views: it holds the mode flag, header text and run that printing reads,
 * a printing object created on demand, and the skin colors used to mark differing compare cells.
 */
using DevExpress.XtraPrinting;
using Devart.Shell.Controls;
using Devart.Shell;
using Devart.SytaTor;
using System.Drawing;
using DevExpress.Utils;

namespace Devart.SytaTor.QueryProfiler
{
    public class ProfilerResultBaseControl : ScalableControl
    {
        /// <summary>
        /// Created on first use and reused unless a caller forces a new one.
        /// </summary>
        private SqlProfilerPrinting printing;

        protected bool IsCompare { get; set; }
        protected ProfilerHistoryElement ProfilerResult { get; set; }
        protected string HeaderText { get; set; }

        protected SqlProfilerPrinting GetPrinting(IPrintable printableComponent, bool forceCreate)
        {
            EnsurePrintingCreated(printableComponent, forceCreate);
            return printing;
        }

        protected SqlProfilerPrinting GetTunedPrinting(IPrintable printableComponent, bool forceCreate)
        {
            EnsurePrintingCreated(printableComponent, forceCreate);
            TunePrinting();
            return printing;
        }

        protected virtual void TunePrinting()
        {
            if (printing != null)
            {
                // The tab width comes from the Text options so printed query text matches the
                // editor.
                printing.TabSize = (int)ServiceManager.Options.GetValue("Text", "TabSize");
            }
        }


        /// <summary>
        /// Always builds a fresh printing object for the component, applies the tab size and
        /// header, and adds query text only for a single result when printQuery is set.
        /// </summary>
        protected virtual void Print(IPrintable printableComponent, bool printQuery)
        {
            EnsurePrintingCreated(printableComponent, true);
            TunePrinting();
            printing.SetMarginalText(HeaderText);
            if(!IsCompare & printQuery)
                printing.SetReportText(SR.ProfilerSqlQuery, ProfilerResult.SqlText);
            printing.ShowPrintPreview();
        }

        /// <summary>
        /// Filled from the current skin in OnVisualStyleChanged.
        /// </summary>
        private Color red, green;

        /// <summary>
        /// Nonsignificant leaves the appearance untouched, Greater becomes bold red, Lesser bold
        /// green and Any bold only.
        /// </summary>
        protected void SetDrawingStyle(AppearanceObject appearance, ProfilerDifference profilerDifference)
        {
            if (profilerDifference != ProfilerDifference.Nonsignificant)
            {
                appearance.Font = VisualStyleConstants.FontUIBold;
                if (profilerDifference == ProfilerDifference.Greater)
                    appearance.ForeColor = red;
                else if (profilerDifference == ProfilerDifference.Lesser)
                    appearance.ForeColor = green;
            }
        }

        private void EnsurePrintingCreated(IPrintable printableComponent, bool forceCreate)
    {
            if((printing == null) | forceCreate)
                this.printing = new SqlProfilerPrinting(printableComponent);
        }

        protected override void OnVisualStyleChanged(IVisualStyleService styleService)
        {
            base.OnVisualStyleChanged(styleService);

            red = styleService.GetColor(SkinColors.DiffRed);
            green = styleService.GetColor(SkinColors.DiffGreen);
        }
    }
}

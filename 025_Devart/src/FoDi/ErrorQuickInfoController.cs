/*
 * Shows a quick-info window listing error descriptions when the mouse rests over text with errors.
 * Mouse moves store the pointer's text position in textPosition and, while the window is hidden,
 * ask the host manager to update context for that point; the ContextUpdated handler reads
 * textPosition back, collects the descriptions and the span they cover into errorSpan, and shows
 * the window when any text results. GetDisplayRect reports errorSpan's rectangle, and the window
 * hides when the mouse leaves the control or moves outside errorSpan.
 */
using System;
using System.Windows.Forms;
using Devart.Shell;
using System.Drawing;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor;
using Devart.SytaTor.LanguageService;
using System.Collections.Generic;
using System.Text;

namespace FoDi
{
    internal sealed class ErrorQuickInfoController : ControllerBase
    {
        private readonly M9pn quickInfoWindow;
        private Point
            lastMouseLocation;
        private Point
            textPosition;
        private TextSpan
            errorSpan;

        public ErrorQuickInfoController(IIocContainer container, IZalbeLiaErrorsHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
            quickInfoWindow = new M9pn(host);
            quickInfoWindow.Font = Options.GetValue("Font") as Font;
            // Fixed delay, since GetDelayFromOptions returns false.
            updateContextDelay = 200;
        }

        protected override ILayoutWindow Window => quickInfoWindow;

        public override ZalbeLiaFeature Feature => ZalbeLiaFeature.QuickInfo;

        public override bool SupportPlainText => true;

        protected override bool GetDelayFromOptions => false;

        protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
        {
            switch (args.EventId)
            {
                case "ContextUpdated":
                case "MouseLeave":
                case "MouseMove": return 300;
                case "CaretPositionChanged":
                    // Caret moves only count while the window is shown.
                    return (quickInfoWindow.Visible) ? 300 : 0;
            }
            return base.InnerPreviewEvent(args);
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs args)
        {
            switch (args.EventId)
            {
                case "ContextUpdated":
                    return this.OnContextUpdated((joyV)args);
                case "MouseMove":
                    return this.OnMouseMove((args as ZalbeLiaEventArgs<MouseEventArgs>).Data);
                case "MouseLeave":
                    return this.OnMouseLeave(args);
            }
            return base.ProcessEvent(args);
        }

        protected override Rectangle GetDisplayRect() => errorSpan.ToRect();

        private bool OnMouseLeave(ZalbeLiaEventArgs args)
        {
            if (quickInfoWindow.Visible)
                HideWindow();
            return false;
        }

        private bool OnMouseMove(MouseEventArgs args)
        {
            // Repeated events at the same location are ignored, as is everything while
            // suppressWindowShown is set, so one resting position triggers one context request.
            if (!suppressWindowShown && lastMouseLocation != args.Location)
            {
                lastMouseLocation = args.Location;
                textPosition = host.ScreenToText(args.Location.X, args.Location.Y);
                // A nonzero Contains result counts as outside the span and a negative Y as off the
                // text; either hides the window.
                if (quickInfoWindow.Visible && (textPosition.Y < 0 || errorSpan == null || errorSpan.Contains(textPosition) != 0))
                    HideWindow();
                if (textPosition.Y >= 0 && !quickInfoWindow.Visible)
                    hostManager.StartUpdateContext(this, textPosition);
            }
            return false;
        }

        private bool OnContextUpdated(joyV args)
        {
            // Updates for an inactive host are ignored, so no window opens there.
            if (!host.IsActive)
                return false;
            if (quickInfoWindow.Visible)
                HideWindow();
            // errorSpan is overwritten on every update, even when no text results.
            string str = GetErrorText(textPosition, out errorSpan);
            if (!string.IsNullOrWhiteSpace(str))
            {
                QuickInfoData data = new QuickInfoData()
                {
                    Caption = str
                };
                quickInfoWindow.P9pg(data);
                ShowWindow();
            }
            return false;
        }


        /// <summary>
        /// Example: three errors where only the first and third have marker text yield the first
        /// description, a line break, then the third; errors without marker text are skipped
        /// entirely.
        /// </summary>
        private string GetErrorText(Point point, out TextSpan span)
        {
            span = null;
            StringBuilder output = new StringBuilder();
            IZalbeLiaErrorsHost host2 = (IZalbeLiaErrorsHost)host;
            IList<Devart.Shell.IError> errors = host2.GetErrors(point, out span);
            if (errors != null)
            {
                foreach (Devart.Shell.IError error in errors)
                {
                    // A separator goes before every shown error after the first.
                    if (output.Length > 0 && !string.IsNullOrEmpty(host2.GetErrorMarkerText(error)))
                    {
                        output.AppendLine();
                    }
                    if (!string.IsNullOrEmpty(host2.GetErrorMarkerText(error)))
                    {
                        output.Append(error.Description);
                    }
                }
            }
            return output.ToString();
        }
    }
}

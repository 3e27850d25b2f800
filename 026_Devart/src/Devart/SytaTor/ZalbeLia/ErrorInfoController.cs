/*
 * Shows a quick-info popup listing error descriptions when the mouse rests over an error in the
 * editor. Each mouse move turns the screen point into a text position and hides the popup once the
 * pointer leaves the highlighted span. If no popup is showing, it asks the host manager to start a
 * context update. The resulting ContextUpdated event collects the errors at the stored text
 * position and shows their joined descriptions over the returned span. The mouse point, text point
 * and highlighted span are state shared by these handlers, so a context update always uses the
 * text point from the last mouse move.
 */
using System.Drawing;
using System.Windows.Forms;
using ContextEvents;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Hinting;

namespace Devart.SytaTor.ZalbeLia
{
    public class ErrorInfoController : ControllerBase
    {
        /// <summary>
        /// Holds the same host object passed to the base constructor, kept under the errors
        /// interface for GetErrors and GetErrorMarkerText.
        /// </summary>
        private IZalbeLiaErrorsHost errorsHost;
        private QuickInfoWindow errorQuickInfo;
        private Point mouseLocation;
        private Point mouseTextLocation;
        /// <summary>
        /// Span of the errors currently shown. Null means none, and a visible popup is hidden when
        /// the mouse moves outside this span.
        /// </summary>
        private Devart.Shell.TextSpan myHighlightedSpan;

        public ErrorInfoController(Devart.Shell.IIocContainer container, IZalbeLiaErrorsHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
            : base(container, host, environment, hostManager, layoutManager)
        {
            errorsHost = host;
            errorQuickInfo = new QuickInfoWindow(host);
            errorQuickInfo.Font = Options.GetValue("Font") as Font;
            updateContextDelay = 200;
        }

        protected override ILayoutWindow Window
        {
            get { return errorQuickInfo; }
        }

        public override ZalbeLiaFeature Feature
        {
            get { return ZalbeLiaFeature.QuickInfo; }
        }

        public override IContextHelper ContextHelper
        {
            get { return null; }
        }

        public override bool SupportPlainText
        {
            get { return true; }
        }

        protected override bool GetDelayFromOptions
        {
            get { return false; }
        }

        protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
        {
            // Returns 300 for context updates, mouse moves and mouse leave. Caret moves get 300
            // only while the popup is visible, otherwise 0. All other events go to the base class.
            switch (eventArgs.EventId)
            {
                case "ContextUpdated":
                case "MouseMove":
                case "MouseLeave":
                    return 300;
                case "CaretPositionChanged":
                    return errorQuickInfo.Visible ? 300 : 0;
            }
            return base.InnerPreviewEvent(eventArgs);
        }

        public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
        {
            switch (eventArgs.EventId)
            {
                case "ContextUpdated":
                    return ZalbeLiaEvents_ContextUpdated((ContextUpdatedEventArgs)eventArgs);
                case "MouseMove":
                    // A MouseMove event must carry a ZalbeLiaEventArgs<MouseEventArgs>. Otherwise
                    // the as-cast yields null and reading Data throws.
                    var mouseArgs = (eventArgs as ZalbeLiaEventArgs<MouseEventArgs>).Data;
                    return ZalbeLiaEvents_OnMouseMove(mouseArgs);
                case "MouseLeave":
                    return ZalbeLiaEvents_OnMouseLeave(eventArgs);
            }
            return base.ProcessEvent(eventArgs);
        }

        private bool ZalbeLiaEvents_OnMouseLeave(ZalbeLiaEventArgs eventArgs)
        {
            if (errorQuickInfo.Visible)
                HideWindow();
            return false;
        }

        private bool ZalbeLiaEvents_OnMouseMove(MouseEventArgs e)
        {
            // Repeated events at the same point are ignored, as are moves while window showing is
            // suppressed, so a resting pointer does not restart the lookup.
            if (!suppressWindowShown && mouseLocation != e.Location)
            {
                mouseLocation = e.Location;
                mouseTextLocation = host.ScreenToText(e.Location.X, e.Location.Y);
                // A negative Y from ScreenToText means the pointer is off the text. A nonzero
                // Contains result is treated as outside the span. Either case hides the popup.
                if (errorQuickInfo.Visible && (mouseTextLocation.Y < 0 || myHighlightedSpan == null || myHighlightedSpan.Contains(mouseTextLocation) != 0))
                    HideWindow();
                // A new lookup starts only while no popup is visible, so a shown popup stays until
                // the pointer leaves its span.
                if (mouseTextLocation.Y >= 0 && !errorQuickInfo.Visible)
                    hostManager.StartUpdateContext(this, mouseTextLocation);
            }
            return false;
        }

        private bool ZalbeLiaEvents_ContextUpdated(ContextUpdatedEventArgs eventArgs)
        {
            if (!host.IsActive)
                return false;

            // Any popup still showing is hidden first, so the errors found at the new position
            // replace it.
            if (errorQuickInfo.Visible)
                HideWindow();
            
            var text =
                GetErrorText(
                    mouseTextLocation,
                    out myHighlightedSpan);

            // Non-empty text requires GetErrors to have set the span, since ToRect is called on it
            // to place the popup.
            if (!string.IsNullOrWhiteSpace(text))
            {
                var data = new QuickInfoData { Caption = text };
                errorQuickInfo.SetQuickInfo(data);
                ShowWindow(myHighlightedSpan.ToRect(), PositionType.TextRelative);
            }

            return false;
        }

        private string GetErrorText(Point textLocation, out Devart.Shell.TextSpan highlightedSpan)
        {
            highlightedSpan = null;
            var sb = new System.Text.StringBuilder();
            var errors = errorsHost.GetErrors(textLocation, ref highlightedSpan);
            if (errors != null)
                foreach (var error in errors)
                {
                    // Errors with null or empty marker text are skipped, and line breaks go only
                    // between included descriptions. For example, errors A, B and C with B
                    // unmarked yield "A", a newline, then "C".
                    if (sb.Length > 0 && !string.IsNullOrEmpty(errorsHost.GetErrorMarkerText(error)))
                        sb.AppendLine();
                    if (!string.IsNullOrEmpty(errorsHost.GetErrorMarkerText(error)))
                        sb.Append(error.Description);
                }
            return sb.ToString();
        }
    }
}

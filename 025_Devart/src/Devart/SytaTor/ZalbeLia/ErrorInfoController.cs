/*
 * Shows error descriptions in a quick-info popup when the pointer rests over text that has errors.
 * A mouse move turns the pointer into a text position, stores it, and asks the host manager to
 * update the context there. When ContextUpdated arrives, the errors at that stored position are
 * joined into a caption, and the window is shown at the error's span. Moving off the span, off the
 * text, or out of the control hides the popup. mouseTextLocation and errorTextSpan carry state
 * from the move handler to the context handler.
 */
using System;
using System.Linq;
using System.Text;
using Devart.SytaTor.Resources;
using Devart.Shell;
using System.Drawing;

namespace Devart.SytaTor.ZalbeLia
{
	public class ErrorInfoController: ControllerBase
	{
		/// <summary>
		/// Assigned to the inherited updateContextDelay in the constructor.
		/// </summary>
		const int ErrorInfoTimerInterval = 200;
		IZalbeLiaErrorsHost errorsHost;
		QuickInfoWindow window;
		Point mouseHostLocation;
		Point mouseTextLocation;
		TextSpan errorTextSpan;

		public ErrorInfoController(IIocContainer container, IZalbeLiaErrorsHost host, IZalbeLiaEnvironmentDescriptor environment,
			IHostManager hostManager, LayoutManager layoutManager)
			: base(container, host, environment, hostManager, layoutManager)
		{
			errorsHost = host;
			window = new QuickInfoWindow(host);
			window.Font = Options.GetValue("Font") as Font;
			updateContextDelay = ErrorInfoTimerInterval;
		}

		protected override ILayoutWindow Window
		{
			get { return window; }
		}

		public override ZalbeLiaFeature Feature
		{
			get { return ZalbeLiaFeature.ErrorInfo; }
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

		/// <summary>
		/// Returns 300 for context updates, mouse moves and mouse leave, and for caret moves only
		/// while the popup is visible. A caret move with the popup hidden gives 0, and any other
		/// event goes to the base class.
		/// </summary>
		protected override int InnerPreviewEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case EventIds.ContextUpdated:
				case EventIds.MouseLeave:
				case EventIds.MouseMove:
					return 300;

				case EventIds.CaretPositionChanged:
					if (window.Visible)
						return 300;
					break;
				default:
					return base.InnerPreviewEvent(eventArgs);
			}

			return 0;
		}

		public override bool ProcessEvent(ZalbeLiaEventArgs eventArgs)
		{
			switch (eventArgs.EventId)
			{
				case EventIds.ContextUpdated:
					return OnContextUpdated((ContextUpdatedArgs)eventArgs);

				case EventIds.MouseMove:
					return OnMouseMove(((ZalbeLiaEventArgs<System.Windows.Forms.MouseEventArgs>)eventArgs).Data);

				case EventIds.MouseLeave:
					return OnMouseLeave(eventArgs);

				default:
					return base.ProcessEvent(eventArgs);
			}
		}

		bool OnMouseLeave(ZalbeLiaEventArgs eventArgs)
		{
			if (window.Visible)
				HideWindow();

			return false;
		}

		bool OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			if (!suppressWindowShown)
			{
				// Repeated moves to the same point do nothing, so they neither hide the popup nor
				// start another context update.
				if (mouseHostLocation != e.Location)
				{
					mouseHostLocation = e.Location;
					mouseTextLocation = host.ScreenToText(e.Location.X, e.Location.Y);

					if (window.Visible)
					{
						// A negative Y means the pointer is not over text, and a nonzero Contains
						// result means it is outside the error span.
						if (mouseTextLocation.Y < 0 || errorTextSpan == null || errorTextSpan.Contains(mouseTextLocation) != 0)
							HideWindow();
					}

					// A new update starts only while the popup is hidden, so moving within the
					// shown error span keeps it open without asking again.
					if (mouseTextLocation.Y >= 0 && !window.Visible)
						hostManager.StartUpdateContext(this, mouseTextLocation);
				}
			}

			return false;
		}

		bool OnContextUpdated(ContextUpdatedArgs args)
		{
			// Does nothing while the host is inactive; any popup already shown is replaced by the
			// one for the current pointer position.
			if (host.IsActive)
			{
				if (window.Visible)
					HideWindow();

				string text = GetErrorText(mouseTextLocation, out errorTextSpan);
				if (!string.IsNullOrWhiteSpace(text))
				{
					QuickInfoData data = new QuickInfoData() { Caption = text };
					window.DataSource = data;
					ShowWindow(errorTextSpan.ToRect(), PositionType.TextRelative);
				}
			}

			return false;
		}

		/// <summary>
		/// Joins the descriptions of the errors at the position with line breaks. For three errors
		/// A, B and C where only B has empty marker text, the result is A, a line break, then C. If
		/// there are no errors the result is an empty string, and the window is not shown.
		/// </summary>
		string GetErrorText(Point position, out TextSpan span)
		{
			span = null;
			StringBuilder sb = new StringBuilder();
			var errors = errorsHost.GetErrors(position, out span);
			if (errors != null)
			{
				foreach (var item in errors)
				{
					if (sb.Length > 0 && !string.IsNullOrEmpty(errorsHost.GetErrorMarkerText(item)))
						sb.AppendLine();
					// An error whose marker text is empty adds no description and no separator.
					if (!string.IsNullOrEmpty(errorsHost.GetErrorMarkerText(item)))
						sb.Append(item.Description);
				}
			}
			return sb.ToString();
		}
	}
}

/*
 * Shows a popup listing the error messages under the mouse pointer in an editor. A mouse move is
 * turned into a text position, and while no popup is open a view-model update is started for that
 * position. When the update event arrives, the errors at the remembered position are joined into
 * one caption, and the popup is shown over their span. The popup hides when the mouse leaves the
 * editor or moves off that span. InnerPreviewEvent returns 300 for the events handled here, or 0
 * for caret moves while the popup is hidden, and passes any other event to the base class.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;

namespace gp;

internal sealed class ErrorQuickInfoController : ControllerBase
{
	private readonly vSL errorWindow;

	/// <summary>
	/// Last mouse location handled. A move event at the same location is ignored, so repeated
	/// events without real motion do nothing.
	/// </summary>
	private Point lastMouseLocation;

	/// <summary>
	/// Text position under the mouse. OnViewModelUpdated reads it later, when the update it
	/// triggered completes.
	/// </summary>
	private Point mouseTextPosition;

	/// <summary>
	/// Span of the errors found at mouseTextPosition, written by GetErrorText. The popup stays open
	/// while the mouse is inside it, and GetDisplayRect places the popup over it.
	/// </summary>
	private TextSpan errorSpan;

	public override ZalbeLiaFeature Feature => ZalbeLiaFeature.QuickInfo;

	public override bool SupportPlainText => true;

	protected override ILayoutWindow Window => errorWindow;

	protected override bool GetDelayFromOptions => false;

	public ErrorQuickInfoController(IIocContainer iocContainer, IZalbeLiaErrorsHost host, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
		: base(iocContainer, host, environment, hostManager, layoutManager)
	{
		// The font comes from the "Font" option. If that value is not a Font, the as-cast yields
		// null.
		errorWindow = new vSL(iocContainer, host)
		{
			Font = ((OptionGroup)base.Options).GetValue("Font") as Font
		};
		updateContextDelay = 200;
	}

	protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
	{
		return args.EventId switch
		{
			"ViewModelUpdated" => 300, 
			"CaretPositionChanged" => errorWindow.Visible ? 300 : 0, 
			"MouseLeave" => 300, 
			"MouseMove" => 300, 
			_ => base.InnerPreviewEvent(args), 
		};
	}

	public override bool ProcessEvent(ZalbeLiaEventArgs args)
	{
		return args.EventId switch
		{
			"ViewModelUpdated" => OnViewModelUpdated(), 
			"MouseMove" => OnMouseMove(((ZalbeLiaEventArgs<MouseEventArgs>)args).Data), 
			"MouseLeave" => OnMouseLeave(args), 
			_ => base.ProcessEvent(args), 
		};
	}

	protected override Rectangle GetDisplayRect()
	{
		return errorSpan.ToRect();
	}

	private bool OnMouseLeave(ZalbeLiaEventArgs args)
	{
		if (errorWindow.Visible)
		{
			HideWindow();
		}
		return false;
	}

	private bool OnMouseMove(MouseEventArgs args)
	{
		if (!suppressWindowShown && lastMouseLocation != args.Location)
		{
			lastMouseLocation = args.Location;
			mouseTextPosition = host.ScreenToText(args.Location.X, args.Location.Y);
			// A negative Y means the pointer is not over text. A nonzero result from Contains is
			// taken as "outside the span", so the popup hides.
			if (errorWindow.Visible && (mouseTextPosition.Y < 0 || errorSpan is null || errorSpan.Contains(mouseTextPosition) != 0))
			{
				HideWindow();
			}
			// A lookup starts only when no popup is shown, so hovering inside the current span
			// keeps the popup without querying again.
			if (mouseTextPosition.Y >= 0 && !errorWindow.Visible)
			{
				StartUpdateViewModel(mouseTextPosition);
			}
		}
		return false;
	}

	private bool OnViewModelUpdated()
	{
		if (host.IsActive)
		{
			// Any open popup is hidden first. A blank error text therefore leaves nothing shown
			// rather than the old message.
			if (errorWindow.Visible)
			{
				HideWindow();
			}
			string text = GetErrorText(mouseTextPosition, out errorSpan);
			if (!string.IsNullOrWhiteSpace(text))
			{
				errorWindow.bSI(new QuickInfoViewModel
				{
					Caption = text
				});
				ShowWindow();
			}
		}
		return false;
	}

	private string GetErrorText(Point position, out TextSpan span)
	{
		StringBuilder stringBuilder = new StringBuilder();
		IZalbeLiaErrorsHost zalbeLiaErrorsHost = (IZalbeLiaErrorsHost)host;
		IList<IError> errors = zalbeLiaErrorsHost.GetErrors(position, out span);
		if (errors != null)
		{
			foreach (IError item in errors)
			{
				// The line break is added before every shown error after the first.
				if (stringBuilder.Length > 0 && !string.IsNullOrEmpty(zalbeLiaErrorsHost.GetErrorMarkerText(item)))
				{
					stringBuilder.AppendLine();
				}
				// Errors with empty marker text are skipped. For example, errors A (marked), B
				// (unmarked) and C (marked) give "A", a line break, then "C".
				if (!string.IsNullOrEmpty(zalbeLiaErrorsHost.GetErrorMarkerText(item)))
				{
					stringBuilder.Append(item.Description);
				}
			}
		}
		return stringBuilder.ToString();
	}
}

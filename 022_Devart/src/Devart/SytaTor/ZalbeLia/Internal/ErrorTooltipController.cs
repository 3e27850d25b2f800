/*
 * Shows a tooltip listing the errors under the mouse pointer. A mouse move maps the screen point
 * to a text position and hides the window if the pointer has left the current error span. While no
 * window is shown, it starts a view-model update for that position. When the update arrives, the
 * errors at the stored position are collected, errorSpan is replaced and the window is shown if
 * any text resulted. lastMouseLocation, textPosition and errorSpan carry state between these
 * events.
 */
using Devart.SytaTor;
using Devart.SytaTor.ZalbeLia;
using Devart.SytaTor.ZalbeLia.Core;
using Devart.Shell;
using Devart.Shell.Common.OptionGroup;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text;

#nullable disable
namespace Devart.SytaTor.ZalbeLia.Internal
{
  internal sealed class ErrorTooltipController : ControllerBase
  {
    private readonly ErrorInfoWindow errorWindow;
    private System.Drawing.Point lastMouseLocation;
    private System.Drawing.Point textPosition;
    private TextSpan errorSpan;

    public ErrorTooltipController(IIocContainer container, IZalbeLiaErrorsHost errorsHost, IZalbeLiaEnvironmentDescriptor environment, IHostManager hostManager, LayoutManager layoutManager)
      : base(container, (IZalbeLiaWindowHost)errorsHost, environment, hostManager, layoutManager)
    {
      // The font comes from the option group's "Font" value and is null if that value is not a
      // Font.
      this.errorWindow = new ErrorInfoWindow(container, errorsHost)
      {
        Font = ((OptionGroup) this.Options).GetValue("Font") as Font
      };
      // A fixed update delay, because GetDelayFromOptions returns false.
      this.updateContextDelay = 200;
    }

    protected override ILayoutWindow Window => (ILayoutWindow) this.errorWindow;

    public override ZalbeLiaFeature Feature => ZalbeLiaFeature.ErrorTooltips;

    public override bool SupportPlainText => true;

    protected override bool GetDelayFromOptions => false;

    protected override int InnerPreviewEvent(ZalbeLiaEventArgs args)
    {
      switch (args.EventId)
      {
        case "ViewModelUpdated":
        case "MouseLeave":
        case "MouseMove":
          return 300;
        case "CaretPositionChanged":
          // Caret moves matter only while the tooltip is visible and return 0 otherwise.
          return this.errorWindow.Visible ? 300 : 0;
        default:
          return base.InnerPreviewEvent(args);
      }
    }

    public override bool ProcessEvent(ZalbeLiaEventArgs args)
    {
      switch (args.EventId)
      {
        case "ViewModelUpdated":
          return this.OnViewModelUpdated();
        case "MouseMove":
          return this.OnMouseMove(((ZalbeLiaEventArgs<System.Windows.Forms.MouseEventArgs>) args).Data);
        case "MouseLeave":
          return this.OnMouseLeave(args);
        default:
          return base.ProcessEvent(args);
      }
    }

    protected override Rectangle GetDisplayRect() => this.errorSpan.ToRect();

    private bool OnMouseLeave(ZalbeLiaEventArgs args)
    {
      if (this.errorWindow.Visible)
        this.HideWindow();
      return false;
    }

    private bool OnMouseMove(System.Windows.Forms.MouseEventArgs mouseArgs)
    {
      // Repeated events at the same screen point are ignored. A negative Y from ScreenToText is
      // treated as no text under the pointer.
      if (!this.suppressWindowShown && this.lastMouseLocation != mouseArgs.Location)
      {
        this.lastMouseLocation = mouseArgs.Location;
        this.textPosition = this.host.ScreenToText(mouseArgs.Location.X, mouseArgs.Location.Y);
        // A nonzero Contains result means the pointer is outside the span, which hides the window.
        if (this.errorWindow.Visible && (this.textPosition.Y < 0 || this.errorSpan == null || this.errorSpan.Contains(this.textPosition) != 0))
          this.HideWindow();
        if (this.textPosition.Y >= 0 && !this.errorWindow.Visible)
          this.StartUpdateViewModel(this.textPosition);
      }
      return false;
    }

    private bool OnViewModelUpdated()
    {
      // Nothing happens while the host is inactive. Otherwise any shown window is hidden first,
      // and GetErrorText overwrites errorSpan, which GetDisplayRect then uses to place the new
      // window.
      if (this.host.IsActive)
      {
        if (this.errorWindow.Visible)
          this.HideWindow();
        string errorText = this.GetErrorText(this.textPosition, out this.errorSpan);
        if (!string.IsNullOrWhiteSpace(errorText))
        {
          Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel quickInfoViewModel = new Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel();
          quickInfoViewModel.Caption = errorText;
          Devart.SytaTor.ZalbeLia.Core.Features.QuickInfo.QuickInfoViewModel viewModel = quickInfoViewModel;
          this.errorWindow.SetViewModel(viewModel);
          this.ShowWindow();
        }
      }
      return false;
    }

    private string GetErrorText(System.Drawing.Point position, out TextSpan span)
    {
      StringBuilder stringBuilder = new StringBuilder();
      // The host must implement IZalbeLiaErrorsHost, or this cast throws InvalidCastException.
      IZalbeLiaErrorsHost errorsHost = (IZalbeLiaErrorsHost) this.host;
      IList<IError> errors = errorsHost.GetErrors(position, out span);
      // Errors whose marker text is null or empty add neither a description nor a line break.
      // Example: marker texts "x", "" and "y" give the first and third descriptions on two lines.
      // A null list gives an empty string, so no window is shown.
      if (errors != null)
      {
        foreach (IError error in errors)
        {
          if (stringBuilder.Length > 0 && !string.IsNullOrEmpty(errorsHost.GetErrorMarkerText(error)))
            stringBuilder.AppendLine();
          if (!string.IsNullOrEmpty(errorsHost.GetErrorMarkerText(error)))
            stringBuilder.Append(error.Description);
        }
      }
      return stringBuilder.ToString();
    }
  }
}

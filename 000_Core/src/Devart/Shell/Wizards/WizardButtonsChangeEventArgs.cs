using System;

namespace Devart.Shell.Wizards
{
  /// <summary>Raised by a wizard when buttons of its window are to be enabled or disabled.</summary>
  public class WizardButtonsChangeEventArgs : EventArgs
  {
    private readonly WizardButtons buttons;
    private readonly bool enabled;

    public WizardButtonsChangeEventArgs(WizardButtons buttons, bool enabled)
    {
      this.buttons = buttons;
      this.enabled = enabled;
    }

    public WizardButtons Buttons
    {
      get { return buttons; }
    }

    public bool Enabled
    {
      get { return enabled; }
    }
  }
}

namespace Devart.Shell
{
  /// <summary>
  /// A wizard as its pages and its window see it: named properties that the pages read and set
  /// (IPropertyProvider), the state of the window's buttons, and the run itself.
  /// </summary>
  public interface IWizard : IPropertyProvider
  {
    string Name { get; }

    string Caption { get; }

    IWizardPage CurrentPage { get; }

    void SetButtonsState(WizardButtons buttons, bool enabled);

    WizardResult Execute();
  }
}

namespace Devart.SytaTor.Wizards
{
  /// <summary>
  /// The project wizard's options page (PageProjectOptions), a wizard page of the wizard that shows it, as the
  /// wizard's name page is.
  /// </summary>
  public class ProjectOptionsPage : Devart.Shell.Wizards.WizardPage
  {
    public ProjectOptionsPage(Devart.Shell.IWizard wizard) : base(wizard)
    {
    }
  }
}

using Devart.Shell;
using Devart.Shell.Wizards;

namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>The base of the restore wizard's pages: a wizard page that reaches the connection its wizard restores on.</summary>
  public class RestoreBaseWizardPage : WizardPage
  {
    public RestoreBaseWizardPage()
    {
    }

    public RestoreBaseWizardPage(IWizard wizard) : base(wizard)
    {
    }

    /// <summary>The wizard's connection (the server the database is restored on).</summary>
    protected IDataConnectionSupport ConnectionSupport
    {
      get
      {
        SytaTorWizard wizard = Wizard as SytaTorWizard;
        return wizard != null ? wizard.ConnectionSupport : null;
      }
    }

    /// <summary>What the restore wizard restores (its WizardPropertyRestoreSettings property), shared by its pages.</summary>
    internal SqlRestoreSettings Settings
    {
      get
      {
        Wizard wizard = Wizard as Wizard;
        return wizard != null ? wizard.GetProperty("WizardPropertyRestoreSettings") as SqlRestoreSettings : null;
      }
    }
  }
}

using Devart.Shell;
using Devart.SytaTor.Wizards;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's wizard factory: 002's, with the schema import wizard of its own. 002's provider module makes
  /// the execute script wizard from it (ExecuteScript, group MySqlDatabase), the schema export module the import.
  /// </summary>
  internal class MySqlWizardFactory : WizardFactory
  {
    public MySqlWizardFactory(IIocContainer container)
      : base(container)
    {
    }

    public override IWizard CreateWizard(string wizardType)
    {
      if (wizardType == "SchemaImportWizard")
        return new MySqlSchemaImportWizard();
      return base.CreateWizard(wizardType);
    }
  }
}

using Devart.SytaTor.Wizards;

namespace Devart.SytaTor.MySql
{
  /// <summary>
  /// The MySQL provider's schema import wizard (MySqlWizardFactory makes it as "SchemaImportWizard"): 001's import
  /// wizard, which runs a script file through 002's execute script pages and the provider's MySqlRestore.
  /// </summary>
  internal class MySqlSchemaImportWizard : SchemaImportWizard
  {
    public MySqlSchemaImportWizard()
    {
      SetProviderGuid(Devart.Shell.Constants.MySqlProviderId);
    }
  }
}

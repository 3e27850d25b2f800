namespace Devart.SytaTor.Wizards.SqlServer
{
  /// <summary>
  /// The SQL Server provider's schema import wizard (037's SqlWizardFactory makes it as "SchemaImportWizard"): 001's
  /// import wizard, which runs a script file through 002's execute script pages on the connection it is given.
  /// </summary>
  internal class SqlSchemaImportWizard : SchemaImportWizard
  {
    public SqlSchemaImportWizard()
    {
      SetProviderGuid(Devart.Shell.Constants.SqlProviderId);
    }
  }
}

/*
 * Maps a wizard type name to a new wizard instance for the SQL provider; unknown names throw.
 */
namespace sytaTor.SqlServer.DatabaseManagement.RestoreDatabase
{
    using System;
    using Devart.SytaTor;
    using Devart.SytaTor.SqlServer.DatabaseManagement;
    using Devart.Shell.Wizards;

    internal class WizardFactory : Devart.SytaTor.Wizards.WizardFactory
    {
        public WizardFactory(Devart.Shell.IIocContainer container) : base(container)
        { }

        /// <summary>
        /// Backup and restore wizards get the SQL provider's container rather than the factory's
        /// own. The formatting wizard comes from the language service via Instantiate. Any other
        /// name throws ArgumentException naming the type.
        /// </summary>
        public override Devart.Shell.IWizard CreateWizard(string type)
        { 
            switch (type)
            {
                case "BackupWizard":
                    return new BackupWizard(Devart.Shell.ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId));

                case "RestoreDatabaseWizard":
                    return new RestoreDatabaseWizard(Devart.Shell.ServiceManager.GetContainer(Devart.Shell.Constants.SqlProviderId));

                case "SqlFormattingWizard":
                    return Instantiate(() => Devart.Shell.ServiceManager.GetService<ILanguageService>().CreateFormattingWizard());

                default:
                    throw new ArgumentException("wizardType = " + type);
            }
        }
    }
}

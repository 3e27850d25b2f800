using System;
using System.Runtime.InteropServices;
using Devart.Shell;
using Devart.Shell.Integration.Interfaces;

namespace Devart.SytaTor
{
  /// <summary>
  /// The schema export add-in's module (039's AddinGuidSchemaExport): it adds the commands SchemaExport and
  /// SchemaImportMenu in its group SchemaExport, which the provider modules look for (002 and 037 add and handle
  /// SchemaExportStartPage, which hands SchemaExport a connection), and runs the export or import wizard that the
  /// connection's provider makes by name (039's SchemaExportWizardName, SchemaImportWizardName).
  /// </summary>
  [Guid(StudioConstants.AddinGuidSchemaExport)]
  public class SchemaExportModule : Shell.Common.ModuleBase
  {
    public override void Attach(IShellIntegration shellIntegration)
    {
      base.Attach(shellIntegration);
      CommandTarget.RegisterCommandHandlers(CommandNames.SchemaExport, CommandNames.SchemaExport, SchemaExport_Invoke, null);
      CommandTarget.RegisterCommandHandlers(CommandNames.SchemaImportMenu, CommandNames.SchemaExport, SchemaImport_Invoke, null);
    }

    public override void RegisterCommands(ICommandsIntegration commands)
    {
      base.RegisterCommands(commands);
      commands.AddGroup(CommandNames.SchemaExport);
      commands.Add(CommandNames.SchemaExport, CommandNames.SchemaExport, "Database", SR.SchemaExportWizardCaption, SR.SchemaExportWizardCaption, ImageConsts.SchemaExport, CommandBehaviour.None);
      commands.Add(CommandNames.SchemaImportMenu, CommandNames.SchemaExport, "Database", SR.SchemaImportWizardCaption, SR.SchemaImportWizardCaption, -1, CommandBehaviour.None);
    }

    private void SchemaExport_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      RunWizard(StudioConstants.SchemaExportWizardName, instance);
    }

    private void SchemaImport_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      RunWizard(StudioConstants.SchemaImportWizardName, instance);
    }

    /// <summary>
    /// The connection handed in (SchemaExportStartPage's), else the active document's, else the first of the list;
    /// the wizard comes from that connection's provider (the SQL Server provider's without one).
    /// </summary>
    private static void RunWizard(string wizardName, object instance)
    {
      IDataConnectionSupport support = instance as IDataConnectionSupport;
      if (support == null)
      {
        IDataConnection connection = SytaTorUtils.GetCurrentConnection(true);
        support = connection == null ? null : connection.ConnectionSupport;
      }
      Guid provider = support == null ? Constants.SqlProviderId : support.Provider;
      IWizard wizard = ServiceManager.GetContainer(provider).Resolve<IWizardFactory>().CreateWizard(wizardName);
      if (support != null)
        wizard.SetProperty("ConnectionSupport", support);
      wizard.Execute();
    }
  }
}

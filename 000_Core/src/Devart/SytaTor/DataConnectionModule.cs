using System;
using System.Runtime.InteropServices;

using Devart.Shell;
using Devart.Shell.Common;
using Devart.SytaTor.ProviderCache;

namespace Devart.SytaTor
{
  /// <summary>
  /// The studio's module of the connection list: the data-connection lines of 054's Visual Studio
  /// module (SytaTorVsModule, left out with its part), registered in Studio/registry. It gives the
  /// connection and provider services, registers the connection commands' handlers on attach and
  /// adds the connection commands and toolbar. The provider service is 035's ProviderCollection,
  /// the studio's list of 054's VS-only DatabaseProviderRegistry. It makes the "Document" option
  /// group (035's DocumentOptionGroup), as 054's module does, which the provider modules read, and the
  /// "DataEditor" group (054), whose page size the SQL document reads when it executes.
  /// The module's Find Object lines come along: 054's CommandRegistration (its commands and their
  /// handlers, Find Object among them) and the search and results windows (032) that Find Object opens, and
  /// the Data Source window (054) that View > Other Windows > Data Source shows; 054's CommandBarSetup adds
  /// the SQL document's commands (Execute, Execute Current, Stop...) and the SQL menu, whose handlers the document registers.
  /// </summary>
  [Guid("57599B5D-BDB0-4871-807A-BA4790C5C8FB")]
  public sealed class DataConnectionModule : CommandTargetHelper, IModule, IOptionProvider
  {
    public void Attach()
    {
      DataConnectionService.RegisterCommandHandlers(this);
      Vs.CommandRegistration.RegisterHandlers(this);
    }

    public void Detach()
    {
    }

    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      if (windowId == KnownGuids.JulietGuid)
        return new FindObjectControl();
      else if (windowId == KnownGuids.KiloGuid)
        return new FindObjectResultsControl();
      else if (windowId == KnownGuids.NovemberGuid)
        return new DataSourceToolWindow();
      else if (windowId == KnownGuids.MikeGuid)
        return new SummaryWindow2();
      return null;
    }

    /// <summary>Each call creates a new instance (the SQL language service is SQL Server's, the studio's own server). Unknown ids return null.</summary>
    public object GetService(Guid serviceId)
    {
      if (serviceId == typeof(IDataConnectionService).GUID)
        return new DataConnectionService();
      else if (serviceId == typeof(IDatabaseProviderService).GUID)
        return new ProviderCollection();
      else if (serviceId == typeof(LanguageService.ILanguageService).GUID)
        return new SqlServer.SqlServerLanguageService();
      else if (serviceId == typeof(DeclarationRepository.IDeclarationRepository).GUID)
        return new DeclarationRepository.DeclarationRepository(LanguageService.SqlServer.SqlServerServerScopeProvider.Load); // a server scope's columns read when first asked for
      else if (serviceId == typeof(ISummaryWindowService).GUID)
        return new SummaryWindowService();
      return null;
    }

    public IOptionGroup CreateOptionGroup(string id)
    {
      return id == "Document" ? new DocumentOptionGroup() : id == "DataEditor" ? new DataEditorOptionGroup() : id == "ObjectViewer" ? new SummaryOptionGroup() : null;
    }

    public IOptionPage CreateOptionPage(string id)
    {
      return null;
    }

    /// <summary>The command groups are registered before the commands and bars that use them.</summary>
    public void SetupUI()
    {
      ICommandService commands = ServiceManager.Commands;
      Guid module = typeof(DataConnectionModule).GUID;
      commands.RegisterCommandGroup("Document", module);
      commands.RegisterCommandGroup("SytaTor", module);
      commands.RegisterCommandGroup("Summary", module);
      Vs.CommandRegistration.RegisterCommands();
      CommandBarSetup.RegisterCommandsAndBars();
      DataConnectionService.SetupUI();
      // New Connection leads the Connection toolbar, as it stands beside the connection list and the transaction
      // commands on the package's toolbar in Visual Studio (054 DynamicToolbar).
      ServiceManager.CommandBars.AddBarControl(CommandBarControlType.Button, "NewConnection", "SytaTor", "Connection", 500, null);
    }
  }
}

/*
 * Registers the provider's commands by name and group with the shell's command service, then
 * attaches callbacks to a command target. Each RegisterCommandHandlers call pairs a command name
 * and the ProviderName group with two delegates, either of which may be null. Three callbacks
 * ignore their arguments and relay to a command of the same name in another group, passing
 * StudioConstants.AddinGuidPrimaryRef. The two PageStorage callbacks defer to
 * DocumentViewCommands.
 */
using System;
using Devart.Shell.Vs;
using Devart.Shell;

sealed class CommandHandlerRegistration
{
	/// <summary>
	/// Group key shared by every AddCommand and RegisterCommandHandlers call below.
	/// CommandRegistrar passes the same literal as the group of ExportDataMenu, DataImportMenu,
	/// PageStorage and PageTriggerAdvanced.
	/// </summary>
	internal const string ProviderName = "SytaTorSqlServerVs";

	// Add new commands
	public static void RegisterCommands()
	{
		ICommandService cmdSrv = ServiceManager.Commands;

		cmdSrv.AddCommand("NewObject", ProviderName, "File", String.Empty, String.Empty);
		cmdSrv.AddCommand("SchemaComparison", ProviderName, "File", String.Empty, String.Empty);
		cmdSrv.AddCommand("DataComparison", ProviderName, "File", String.Empty, String.Empty);
		// Data editor commands:
		cmdSrv.AddCommand("PageStorage", ProviderName, "View", String.Empty, String.Empty);
		// Export Data commands:
		cmdSrv.AddCommand("ExportDataMenu", ProviderName, "DataEditor", String.Empty, String.Empty);
		// Import Data commands:
        cmdSrv.AddCommand("DataImportMenu", ProviderName, "Database", String.Empty, String.Empty);
	}

	// Add handlers 
	public static void RegisterHandlers(ICommandTarget target)
	{
		target.RegisterCommandHandlers("NewObject", ProviderName,
			new CommandHandler(CommandDBGenerateObject), null);
		// PageStorage and PageTriggerAdvanced share one delegate pair. PageTriggerAdvanced is not
		// added by RegisterCommands, but CommandRegistrar adds it under this group.
		target.RegisterCommandHandlers("PageStorage", ProviderName,
			new CommandHandler(UpdateCommand), new CommandHandler(ExecuteCommand));
		target.RegisterCommandHandlers("PageTriggerAdvanced", ProviderName,
			new CommandHandler(UpdateCommand), new CommandHandler(ExecuteCommand));
		target.RegisterCommandHandlers("ExportDataMenu", ProviderName,
			new CommandHandler(ExecuteExportCommand), null);
		target.RegisterCommandHandlers("DataImportMenu", ProviderName,
			new CommandHandler(ExecuteImportCommand), null);
	}

	static void CommandDBGenerateObject(ICommand sender, ref CommandStatus status, object args)
	{
        // Relays to the NewObject command registered under "SytaTorVs".
        ServiceManager.Commands.InvokeCommand("NewObject", "SytaTorVs", StudioConstants.AddinGuidPrimaryRef);
	}

	private static void UpdateCommand(Devart.Shell.ICommand sender, ref CommandStatus status, object args)
	{
		DocumentViewCommands.ActivateView(sender, ref status);
	}

	private static void ExecuteCommand(Devart.Shell.ICommand sender, ref CommandStatus status, object args)
	{
		DocumentViewCommands.UpdateViewCommandStatus(sender, ref status);
	}

	private static void ExecuteExportCommand(Devart.Shell.ICommand sender, ref CommandStatus status, object args)
	{
        // Relays to the ExportDataMenu command of the DataEditor group; sender, status and args
        // are not used.
        ServiceManager.Commands.InvokeCommand("ExportDataMenu", "DataEditor", StudioConstants.AddinGuidPrimaryRef);
	}
	
	private static void ExecuteImportCommand(Devart.Shell.ICommand sender, ref CommandStatus status, object args)
	{
        ServiceManager.Commands.InvokeCommand("DataImportMenu", "DataImport", StudioConstants.AddinGuidPrimaryRef);
	}
}

/*
 * Plugs the ZalbeLia editor features and the code-snippet tools into the host shell as a module.
 * SetupUI declares the commands of the "ZalbeLia" and "CodeSnippets" groups under this class's
 * Guid, and Attach binds handlers to them in a CommandTargetHelper, which the ICommandTarget
 * members forward to. Most editor commands are passed on to the IZalbeLiaService looked up from
 * ServiceManager, a service this class itself builds in GetService with its Enabled flag read from
 * registered option sets. The remaining handlers clear suggestions, rename a project item through
 * a preview dialog, and open the snippet windows.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Drawing;
using System.Runtime.InteropServices;

using Microsoft.Win32;
using GuidAttribute = System.Runtime.InteropServices.GuidAttribute;

using ExecutableTree;
using ExecutableTree.SqlProvider;
using ExecutableTree.SqlProvider.SqlObjects;

using Devart.Shell;
using Devart.Shell.Common.Utils;

using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Debug = System.Diagnostics.Debug;
using Devart.SytaTor.ZalbeLia.Resources;
using Devart.Shell.Common;
using Devart.SytaTor.ZalbeLia.Data;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Suggest;
using Devart.Shell.Syntax;

using CodeSnippets;
using CodeSnippets2;
using RenameRefactoring;
using SnippetManager;
using SnippetPopups;
using SnippetRegistry;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Implements <see cref="IModule"/> and content registration callback for sytaTor SQL® Complete.
  /// </summary>
  [Guid("F9B3F7CC-8A9E-497C-8672-D3F890F74686")]
  public class ZalbeLiaModule : IModule, ICommandTarget
  {
    /// <summary>
    /// Holds the table from command name and group to handlers; every ICommandTarget call below
    /// goes through it, so the handlers set up in Attach are found only once Attach has run.
    /// </summary>
    private CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

    /// <summary>
    /// Gets sytaTor ZalbeLia service.
    /// </summary>
    public static IZalbeLiaService Service
    {
      // Resolved through ServiceManager on every read; nothing is cached in this class.
      get { return ServiceManager.GetService<IZalbeLiaService>(); }
    }
    
    #region IModule Members

    /// <summary>
    /// Only handlers are bound here; the commands themselves are declared in SetupUI.
    /// </summary>
    public void Attach()
    {
      RegisterCommandHandlers();
    }

    private void RegisterCommandHandlers()
    {
      // Goes to the ZalbeLia service through DatabaseChanged_Invoke, but registers no update
      // handler.
      commandTargetHelper.RegisterCommandHandlers("DatabaseChanged", "ZalbeLia", DatabaseChanged_Invoke, null);
      // Clearing works on the declaration repository directly and only calls the service
      // afterwards, through the Refresh command.
      commandTargetHelper.RegisterCommandHandlers("ClearSuggestions", "ZalbeLia", ClearSuggestions_Invoke, null);
      // These editor commands are passed on to the ZalbeLia service for both invoke and
      // update, so availability is decided there.
      commandTargetHelper.RegisterCommandHandlers("RefactorRename", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      // Rename from a project tree item is handled in this class, not by the service; it takes the
      // names from the tree node passed as instance.
      commandTargetHelper.RegisterCommandHandlers("RefactorRenameProjectItem", "ZalbeLia", RenameProjectItem_Invoke, null);
      commandTargetHelper.RegisterCommandHandlers("GotoDefinition", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("GotoDeclaration", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("ListMembers", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("CompleteWord", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("QuickInfo", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("ParameterInfo", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("InsertSnippet", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
      commandTargetHelper.RegisterCommandHandlers("ExpandRoutine", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);

      // Popup registration sits between the two groups; the handlers after it belong to the
      // CodeSnippets group declared in SetupUI.
      RegisterPopups();

      commandTargetHelper.RegisterCommandHandlers("SnippetManager", "CodeSnippets", SnippetManager_Invoke, null);
      commandTargetHelper.RegisterCommandHandlers("ShowCodeSnippets", "CodeSnippets", ShowCodeSnippets_Invoke, null);
    }

    /// <summary>
    /// Nothing registered in Attach or SetupUI is removed here.
    /// </summary>
    public void Detach()
    {
    }

    public void SetupUI()
    {
      ICommandService commandService = ServiceManager.Commands;
      // register commands

      Guid moduleID = GetType().GUID;
      // The group is registered before any AddCommand names it, and the CodeSnippets group is
      // registered the same way further down.
      commandService.RegisterCommandGroup("ZalbeLia", moduleID);

      // Refresh gets no handler in this class; ClearSuggestions invokes it by name when the
      // service is enabled.
      commandService.AddCommand("Refresh", "ZalbeLia", "Edit",
        ZalbeLiaSR.RefreshSuggestionsCmdText, ZalbeLiaSR.RefreshSuggestionsCmdToolTip, (int)ZalbeLiaPicGeneral.Refresh,
        CommandBehaviour.Bindable);
      commandService.AddCommand("ClearSuggestions", "ZalbeLia", "Edit",
        ZalbeLiaSR.ResetSuggestionsCmdText, ZalbeLiaSR.ResetSuggestionsToolTip, (int)ZalbeLiaPicGeneral.Reset,
        CommandBehaviour.None);
      commandService.AddCommand("CodeCompletionInDocument", "ZalbeLia", "Edit",
        ZalbeLiaSR.DisableCodeCompletionCmdText, ZalbeLiaSR.DisableCodeCompletionCmdToolTip, (int)ZalbeLiaPicGeneral.DisableCodeCompletionBlue,
        CommandBehaviour.Bindable | CommandBehaviour.KnownSystemCommand);

      commandService.AddCommand("ListMembers", "ZalbeLia", "Edit",
        ZalbeLiaSR.EditListMembersCmdText, ZalbeLiaSR.EditListMembersCmdToolTip, (int)ZalbeLiaPicGeneral.ShowListMembers,
        CommandBehaviour.Bindable);
      commandService.AddCommand("ParameterInfo", "ZalbeLia", "Edit",
        ZalbeLiaSR.EditParameterInfoCmdText, ZalbeLiaSR.EditParameterInfoCmdToolTip, (int)ZalbeLiaPicGeneral.ShowParameterInfo,
        CommandBehaviour.Bindable);
      commandService.AddCommand("QuickInfo", "ZalbeLia", "Edit",
        ZalbeLiaSR.EditQuickInfoCmdText, ZalbeLiaSR.EditQuickInfoCmdToolTip, (int)ZalbeLiaPicGeneral.ShowQuickInfo,
        CommandBehaviour.Bindable);
      commandService.AddCommand("CompleteWord", "ZalbeLia", "Edit",
        ZalbeLiaSR.EditCompleteWordCmdText, ZalbeLiaSR.EditCompleteWordCmdToolTip, (int)ZalbeLiaPicGeneral.ShowCompleteWordForm,
        CommandBehaviour.Bindable);
      // Unlike the other commands, GotoDeclaration is added only when no command of that name and
      // group exists yet.
      if (commandService.FindCommand("GotoDeclaration", "ZalbeLia") == null)
      commandService.AddCommand("GotoDeclaration", "ZalbeLia", "Edit",
        ZalbeLiaSR.GotoDeclarationCmdText, ZalbeLiaSR.GotoDeclarationCmdToolTip, (int)ZalbeLiaPicGeneral.GotoDeclarationCmd,
        CommandBehaviour.HasText | CommandBehaviour.Bindable);
      commandService.AddCommand("GotoDefinition", "ZalbeLia", "Edit",
        ZalbeLiaSR.GotoDefinitionCmdText, ZalbeLiaSR.GotoDefinitionCmdToolTip, (int)ZalbeLiaPicGeneral.GotoDefinitionCmd,
        CommandBehaviour.HasText | CommandBehaviour.Bindable);
      // ExpandRoutine, DatabaseChanged and RefactorRenameProjectItem are added with empty text and
      // tooltip and CommandBehaviour.None, unlike the visible editor commands.
      commandService.AddCommand("ExpandRoutine", "ZalbeLia", "Edit",
        string.Empty, string.Empty, -1, CommandBehaviour.None);

      // TogglePreview passes null as the third argument where the other commands pass Edit, View
      // or Tools.
      commandService.AddCommand("TogglePreview", "ZalbeLia", null,
        ZalbeLiaSR.TogglePreviewCmdText, ZalbeLiaSR.TogglePreviewCmdTooltip, (int)ZalbeLiaPicGeneral.PreviewCommand, CommandBehaviour.None);
      commandService.AddCommand("InsertIntoDocument", "ZalbeLia", "Edit",
        ZalbeLiaSR.InsertIntoDocumentCmdText, ZalbeLiaSR.InsertIntoDocumentCmdTooltip, 804,
        CommandBehaviour.HasText);
      commandService.AddCommand("InsertSnippet", "ZalbeLia", "Edit", ZalbeLiaSR.EditInsertSnippetCmdText,
                                 ZalbeLiaSR.EditInsertSnippetCmdTooltip, 804,
                                 CommandBehaviour.Bindable | CommandBehaviour.HasText);

      commandService.AddCommand("DatabaseChanged", "ZalbeLia", "Edit",
        string.Empty, string.Empty, -1, CommandBehaviour.None);
      commandService.AddCommand("RefactorRenameProjectItem", "ZalbeLia", "Edit",
        string.Empty, string.Empty, -1, CommandBehaviour.None);

      commandService.RegisterCommandGroup("CodeSnippets", moduleID);

      commandService.AddCommand("ShowCodeSnippets", "CodeSnippets", "View", ZalbeLiaSR.ViewCodeSnippetsCmdText,
                                ZalbeLiaSR.ViewCodeSnippetsCmdToolTip, 800, CommandBehaviour.None);

      commandService.AddCommand("SnippetManager", "CodeSnippets", "Tools", ZalbeLiaSR.ViewSnippetManagerCmdText,
                                ZalbeLiaSR.ViewSnippetManagerCmdTooltip, 800, CommandBehaviour.None);
      
      // RefactorRename takes its text, tooltip and image from the shared CommonServices resources
      // instead of ZalbeLiaSR.
      commandService.AddCommand("RefactorRename", "ZalbeLia", "Edit",
        CommonServicesSR.CmdRefactorRenameText, CommonServicesSR.CmdRefactorRenameToolTip, (int)CommonServicesPicRefactor.CmdRefactorRenameCommand,
        CommandBehaviour.Bindable | CommandBehaviour.KnownSystemCommand | CommandBehaviour.HasText);
    }

    /// <summary>
    /// Only the CodeSnippets tool window is created by this module; any other id yields null.
    /// </summary>
    public IToolWindowControl CreateToolWindowControl(Guid windowId)
    {
      if (windowId == ToolWindows.CodeSnippets)
        return new CodeSnippetsControl();

      return null;
    }

    /// <summary>
    /// Requests are matched by the interface type's GUID; each call builds a new ZalbeLiaService or
    /// SnippetRegistryService, and any other id gets null.
    /// </summary>
    public object GetService(Guid serviceId)
    {
      if (serviceId == typeof(IZalbeLiaService).GUID)
        return CreateZalbeLiaService();
      if (serviceId == typeof(ICodeSnippetService).GUID)
        return new SnippetRegistryService();

      return null;
    }

    #endregion

    #region ICommandTarget Members

    public CommandStatus InvokeCommand(ICommand command, object instance)
    {
      // All ICommandTarget members here just delegate to commandTargetHelper.
      return commandTargetHelper.InvokeCommand(command, instance);
    }

    public CommandStatus UpdateCommand(ICommand command, object instance)
    {
      return commandTargetHelper.UpdateCommand(command, instance);
    }

    public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
    {
      commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
    }

    public string ShortcutContext
    {
      get { return commandTargetHelper.ShortcutContext; }
    }
    #endregion

    /// <summary>
    /// The service is enabled if at least one option set listed under this module's Options key has
    /// EnableZalbeLia set: value names A (false) and B (true) give false | true = true. With no
    /// key, or no value names under it, it stays disabled.
    /// </summary>
    private ZalbeLiaService CreateZalbeLiaService()
    {
      ZalbeLiaService service = new ZalbeLiaService();

      bool enabled = false;

      RegistryKey key = null;
      try
      {
        // The path is the shell's LocalMachine registry root plus this module's Guid and Options;
        // the key is opened read-only, and each value name under it is used as an options path.
        key = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + @"Modules\{F9B3F7CC-8A9E-497C-8672-D3F890F74686}\Options", false);
        if (key != null)
        {
          foreach (string optionsPath in key.GetValueNames())
            enabled |= (bool)ServiceManager.Options.GetValue(optionsPath, "EnableZalbeLia");
        }
      }
      finally
      {
        // Runs even if reading an option throws, so the key handle is released before the
        // exception leaves.
        if (null != key)
          key.Close();
      }
      
      service.Enabled = enabled;
      return service;
    }

    private void ClearSuggestions_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // The repository is cleared in every case; a disabled service therefore ends up with empty
      // suggestions and no Refresh.
      ServiceManager.GetService<IDeclarationRepository>().Clear();
      if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
        ServiceManager.Commands.InvokeCommand("Refresh", "ZalbeLia", null);
    }

    private void DatabaseChanged_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // Forwards to the service exactly like the redirected editor commands.
      RedirectInvokeCommand(command, ref status, instance);
    }

    private void RedirectInvokeCommand(ICommand command, ref CommandStatus status, object instance)
    {
      IZalbeLiaService zalbeLiaService = ServiceManager.GetService<IZalbeLiaService>();
      // The status the service returns is written back through the ref parameter.
      status = zalbeLiaService.InvokeCommand(command, instance);
    }

    private void RedirectUpdateCommmand(ICommand command, ref CommandStatus status, object instance)
    {
      IZalbeLiaService zalbeLiaService = ServiceManager.GetService<IZalbeLiaService>();
      status = zalbeLiaService.UpdateCommand(command, instance);
    }

    /// <summary>
    /// Renames the declaration behind a project tree node: finds the declaration, builds a
    /// RenameRefactorer from the project's IoC container, collects the affected places with preview
    /// on, and applies them only if the preview dialog closes with OK. The old name is the node's
    /// Text and the new one its EditText.
    /// </summary>
    private void RenameProjectItem_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      INode node = instance as INode;
      IDeclaration declaration = node.NodeObject as IDeclaration;
      // Need an actual declaration here. In Obsolete already removed declarations can be found by path.
      if (declaration == null)
        declaration = FindActualDeclaration(node.NodeObject as Repository.Obsolete.IDeclaration);

      // Nothing happens when neither the node object nor the repository lookup yields a
      // declaration.
      if (declaration == null)
        return;

      // The current project must implement IZalbeLiaEnvironmentDescriptor, since descriptor is
      // used directly.
      IZalbeLiaEnvironmentDescriptor descriptor = ServiceManager.Projects.CurrentProject as IZalbeLiaEnvironmentDescriptor;
      IIocContainer container = ServiceManager.GetContainer(descriptor.FactoryId);

      RenameRefactorer helper = new RenameRefactorer(container, descriptor);

      RenameOptions options = new RenameOptions {
        ShowPreview = true,
        NewName = node.EditText,
        OldName = node.Text
      };

      // Default owners are requested for Point.Empty, not for a position in an editor.
      RefactoringResult result = helper.Refactor(declaration, options, descriptor.GetDefaultOwners(Point.Empty));

      // The form is disposed after it closes; any result other than OK discards the computed
      // renames.
      using (CodeRefactorPreviewForm form = new CodeRefactorPreviewForm(container, options, result.Items))
      {
        if (form.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          RenameAll(result, options);
      }
    }

    /// <summary>
    /// Builds two parallel lists, one address and one name per item still marked for renaming, and
    /// every entry gets the same new name; if no item is marked, empty lists are passed on.
    /// </summary>
    private void RenameAll(RefactoringResult result, RenameOptions options)
    {
      List<ITextAddress> addresses = new List<ITextAddress>();
      List<string> newNamesForAddresses = new List<string>();

      foreach (CodeRefactorItem item in result.Items)
      {
        if (item.PerformRenaming)
        {
          addresses.Add(item.Address);
          newNamesForAddresses.Add(options.NewName);
        }
      }

      FindReplaceUtils.ReplaceInFiles(addresses, newNamesForAddresses, false, false);
    }

    /// <summary>
    /// Maps an old-style declaration to a current one by its dotted full name: a name such as
    /// "db.dbo.T.C" is split into four parts, and when the mapped type is one of
    /// TableSourceMembers, TableSource joins Database and Schema as allowed container types.
    /// </summary>
    private IDeclaration FindActualDeclaration(Repository.Obsolete.IDeclaration obsoleteDeclaration)
    {
      IDeclarationRepository repository = ServiceManager.GetService<IDeclarationRepository>();

      // Slight optimization to speed up declaration lookup a lot.
      BitSet obsoleteType = Repository.Obsolete.DeclarationType.ToNewDeclarationType(obsoleteDeclaration.Type);
      BitSet containerTypes = DeclarationRepository.DeclarationType.Database | DeclarationRepository.DeclarationType.Schema;
      if (DeclarationRepository.DeclarationType.TableSourceMembers.Contains(obsoleteType))
      {
        containerTypes |= DeclarationRepository.DeclarationType.TableSource;
      }

      DeclarationByFullNameSearchStrategy strategy = new DeclarationByFullNameSearchStrategy(
        obsoleteDeclaration.FullName.Split('.'), obsoleteType, containerTypes);

      IZalbeLiaEnvironmentDescriptor descriptor = ServiceManager.Projects.CurrentProject as IZalbeLiaEnvironmentDescriptor;
      // The search is limited to the current project's legal scopes; a null result, a null list or
      // an empty list all give null, otherwise the first match is returned.
      IRepositorySearchResult<IList<IDeclaration>> declarations = repository.GetDeclarations(strategy, descriptor.LegalScopes);
      return declarations != null && declarations.Result != null && declarations.Result.Count > 0 ?
                declarations.Result[0] :
                null;
    }

    private void RegisterPopups()
    {
      // Popups for SnippetHierarchy nodes are served by a provider created by MessageBrokerHost.
      ServiceManager.CommandBars.RegisterPopupProvider(typeof(SnippetHierarchy), (IPopupProvider)MessageBrokerHost.CreatePopupProvider());
    }

    private void SnippetManager_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // ValidateLaysense(10) runs only when the product info implements ILaysenseInfo; the dialog
      // opens either way.
      ILaysenseInfo laysenseInfo = ServiceManager.Shell.ProductInfo as ILaysenseInfo;
      if (laysenseInfo != null)
        laysenseInfo.ValidateLaysense(10);

      // The provider id comes from the node's SnippetHierarchy when invoked on a tree node, from
      // the instance itself when it is a Guid, and stays Guid.Empty otherwise.
      Guid id = Guid.Empty;
      INode node = instance as INode;
      if (node != null)
        id = ((SnippetHierarchy)node.ParentHierarchy).ProviderId;
      else if ((instance is Guid))
        id = (Guid)instance;

      using (SnippetManagerForm snippetForm = new SnippetManagerForm(id, node))
      {
        // Shown modally over the main window and disposed when closed.
        snippetForm.ShowDialog(ServiceManager.MainWindow);
      }
    }

    private void ShowCodeSnippets_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // Activates the CodeSnippets tool window, whose control CreateToolWindowControl returns for
      // that id.
      ServiceManager.Windows.FindToolWindow(ToolWindows.CodeSnippets).Activate();
    }
  }

}

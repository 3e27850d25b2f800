/*
 * Plugs the completion, navigation, rename and snippet features into the host shell. It registers
 * services, declares commands, supplies option groups, option pages and the snippet tool window by
 * id, and attaches command handlers when the module is attached. Most handlers resolve
 * IZalbeLiaService from ServiceManager on each call, pass the command and instance through, and
 * hand back its status. Renaming a project item is handled here: the code finds the declaration
 * behind a tree node, shows a refactoring preview, and on OK replaces each selected occurrence in
 * the files. Feature checks gate handlers, services and commands separately, so a command can be
 * declared without a handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Devart.SytaTor.DbObjectModels.Controllers;
using Devart.Shell.Common;
using Devart.Shell;
using Devart.Shell.Common.Utils;
using Devart.Shell.Core.Interfaces.Services.Command;
using Devart.Shell.Integration.Interfaces;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Core.Features.Common.Models;
using Devart.SytaTor.ZalbeLia.Core.Features.Refactoring;
using Devart.SytaTor.ZalbeLia.Core.Search;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.SytaTor.ZalbeLia.Refactor.Rename.Models;
using Devart.SytaTor.UI;
using Devart.SytaTor.Utils;
using Devart.Shell.Core.Utils;
using Devart.Shell.UI;

namespace Devart.SytaTor.ZalbeLia
{
  /// <summary>
  /// Add-in module that wires the completion, navigation, rename and snippet commands to the
  /// ZalbeLia service. Feature checks keep unavailable features from getting handlers or
  /// commands.
  /// </summary>
  [Guid("F9B3F7CC-8A9E-497C-8672-D3F890F74686")]
  [Module("F9B3F7CC-8A9E-497C-8672-D3F890F74686", false)]
  public class ZalbeLiaModule : ModuleBase, IOptionProvider
  {
    public override void Attach(IShellIntegration shellIntegration)
    {
      // The base attach runs first; handler registration follows on the module's CommandTarget.
      base.Attach(shellIntegration);
      this.RegisterCommandHandlers();
    }

    /// <summary>The completion options group ("ZalbeLiaOptions"), which the completion classes read, and SQL Server's.</summary>
    public IOptionGroup CreateOptionGroup(string id)
    {
      if (id == "ZalbeLiaSqlServer") // the SQL Server factory's group (its OptionGroupId), which 027's left-out SqlServerCompleteModule made
        return new SqlServer.SqlServerCompleteOptionGroup(ServiceManager.GetContainer(Constants.SqlProviderId));
      // Any id other than the two known ones yields null.
      return id == "ZalbeLiaOptions" ? new Core.Features.Common.Options.ZalbeLiaOptionGroup(null) : null; // no provider's container: the provider-wide group
    }

    /// <summary>The Code Snippets tool window (its registry entry names this module): 025's snippet tree control.</summary>
    public override IToolWindowControl CreateToolWindowControl(Guid windowId) => windowId == ToolWindows.CodeSnippets ? new CodeSnippetsControl() : null;

    /// <summary>
    /// The completion pages of Tools > Options (Text Editor > Completion in Studio/registry, the ids of the studio's
    /// pages): each edits the completion options group that the completion classes read.
    /// </summary>
    public IOptionPage CreateOptionPage(string id)
    {
      // Every page is bound to the "ZalbeLiaOptions" group id, the same id CreateOptionGroup
      // answers. An unknown id falls out of the switch and returns null.
      switch (id)
      {
        case "General":
          return new GeneralOptionPage("ZalbeLiaOptions");
        case "Advanced":
          return new ZalbeLiaAdvancedOptionPage("ZalbeLiaOptions");
        case "ListMembers":
          return new ZalbeLiaListMembersOptionsPage("ZalbeLiaOptions");
        case "Suggestions":
          return new SuggestionsOptionPage("ZalbeLiaOptions");
        case "Alias":
          return new ZalbeLiaAliasOptionsPage("ZalbeLiaOptions");
      }
      return null;
    }

    /// <summary>
    /// Most commands are passed through to the IZalbeLiaService command target. Rename, go-to
    /// and snippet handlers are only registered when their feature is available.
    /// </summary>
    private void RegisterCommandHandlers()
    {
      // This passes null as the update handler, unlike most commands below, so only invocation
      // goes to the service.
      this.CommandTarget.RegisterCommandHandlers("DatabaseChanged", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), null);
      // Invocation runs the local handler, which clears the repository first, while the status
      // update is still forwarded to the service.
      this.CommandTarget.RegisterCommandHandlers("ClearSuggestions", "ZalbeLia", new CommandHandler(this.ClearSuggestions_Invoke), new CommandHandler(this.RedirectUpdateCommmand));
      // The RefactorRename and GotoDefinition commands are declared in RegisterCommands without
      // this check, so when the feature is off they exist with no handler.
      if (ServiceManager.Features.IsAvailable("RefactorRename"))
      {
        this.CommandTarget.RegisterCommandHandlers("RefactorRename", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
        // Handled locally rather than forwarded, because it works on a tree node instead of the
        // editor.
        this.CommandTarget.RegisterCommandHandlers("RefactorRenameProjectItem", "ZalbeLia", new CommandHandler(this.RenameProjectItem_Invoke), null);
      }
      if (ServiceManager.Features.IsAvailable("GoToDefinition"))
      {
        this.CommandTarget.RegisterCommandHandlers("GotoDefinition", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
        this.CommandTarget.RegisterCommandHandlers("GotoDeclaration", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      }

      // From here on, handlers are registered whatever the feature state, including InsertSnippet.
      this.CommandTarget.RegisterCommandHandlers("GotoBeginEnd", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("GotoBrace", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("GotoBraceExtend", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("ListMembers", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("CompleteWord", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("QuickInfo", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("ParameterInfo", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("InsertSnippet", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      this.CommandTarget.RegisterCommandHandlers("ExpandRoutine", "ZalbeLia", new CommandHandler(this.RedirectInvokeCommand), new CommandHandler(this.RedirectUpdateCommmand));
      // The same "CodeSnippets" check gates the snippet service in RegisterServices and the
      // snippet command group in RegisterCommands, so the popups, commands and service appear
      // together.
      if (ServiceManager.Features.IsAvailable("CodeSnippets"))
      {
        this.RegisterPopups();
        this.CommandTarget.RegisterCommandHandlers("SnippetManager", "CodeSnippets", new CommandHandler(this.SnippetManager_Invoke), null);
        this.CommandTarget.RegisterCommandHandlers("ShowCodeSnippets", "CodeSnippets", new CommandHandler(this.ShowCodeSnippets_Invoke), null);
      }
    }

    public override void RegisterServices(IServicesIntegration services)
    {
      base.RegisterServices(services);
      // IZalbeLiaService must be registered, because every Redirect handler resolves it on each
      // call.
      services.RegisterService<IZalbeLiaService, ZalbeLiaService>();
      // The snippet service is registered only with the feature, which matches the gated snippet
      // handlers.
      if (ServiceManager.Features.IsAvailable("CodeSnippets"))
        services.RegisterService<ICodeSnippetService, CodeSnippetService>();
    }

    public override void RegisterCommands(ICommandsIntegration commands)
    {
      base.RegisterCommands(commands);
      // The group is added before the commands that name it; the "CodeSnippets" group is added the
      // same way inside its feature branch.
      commands.AddGroup("ZalbeLia");
      commands.Add("ClearSuggestions", "ZalbeLia", "Edit", ZalbeLiaSR.ResetSuggestionsCmdText, ZalbeLiaSR.ResetSuggestionsToolTip, 43, CommandBehaviour.CheckOut);
      commands.Add("CodeCompletionInDocument", "ZalbeLia", "Edit", ZalbeLiaSR.DisableCodeCompletionCmdText, ZalbeLiaSR.DisableCodeCompletionCmdToolTip, 816,
        CommandBehaviour.CheckOut | CommandBehaviour.Check);
      commands.Add("ListMembers", "ZalbeLia", "Edit", ZalbeLiaSR.EditListMembersCmdText, ZalbeLiaSR.EditListMembersCmdToolTip, 204, CommandBehaviour.Track);
      commands.Add("ParameterInfo", "ZalbeLia", "Edit", ZalbeLiaSR.EditParameterInfoCmdText, ZalbeLiaSR.EditParameterInfoCmdToolTip, 205, CommandBehaviour.Track);
      commands.Add("QuickInfo", "ZalbeLia", "Edit", ZalbeLiaSR.EditQuickInfoCmdText, ZalbeLiaSR.EditQuickInfoCmdToolTip, 206, CommandBehaviour.Track);
      commands.Add("CompleteWord", "ZalbeLia", "Edit", ZalbeLiaSR.EditCompleteWordCmdText, ZalbeLiaSR.EditCompleteWordCmdToolTip, 207, CommandBehaviour.Track);
      // Of the commands here, only GotoDeclaration is guarded against an earlier declaration in
      // the same group.
      if (!commands.Contains("GotoDeclaration", "ZalbeLia"))
        commands.Add("GotoDeclaration", "ZalbeLia", "Edit", ZalbeLiaSR.GotoDeclarationCmdText, ZalbeLiaSR.GotoDeclarationCmdToolTip, 709, CommandBehaviour.Track | CommandBehaviour.CheckOut);
      commands.Add("GotoDefinition", "ZalbeLia", "Edit", ZalbeLiaSR.GotoDefinitionCmdText, ZalbeLiaSR.GotoDefinitionCmdToolTip, 216, CommandBehaviour.Track | CommandBehaviour.CheckOut);
      commands.Add("GotoBeginEnd", "ZalbeLia", "Edit", ZalbeLiaSR.GotoBeginEndCmdText, ZalbeLiaSR.GotoBeginEndCmdToolTip, -1, CommandBehaviour.Track | CommandBehaviour.CheckOut);
      commands.Add("GotoBrace", "ZalbeLia", "Edit", ZalbeLiaSR.GotoBraceCmdText, ZalbeLiaSR.GotoBraceCmdToolTip, -1, CommandBehaviour.Track | CommandBehaviour.CheckOut);
      commands.Add("GotoBraceExtend", "ZalbeLia", "Edit", ZalbeLiaSR.GotoBraceCmdText, ZalbeLiaSR.GotoBraceCmdToolTip, -1, CommandBehaviour.Track | CommandBehaviour.CheckOut);
      // ExpandRoutine, DatabaseChanged and RefactorRenameProjectItem carry empty text and tooltip
      // and the None behaviour.
      commands.Add("ExpandRoutine", "ZalbeLia", "Edit", string.Empty, string.Empty, -1, CommandBehaviour.None);
      commands.Add("TogglePreview", "ZalbeLia", null, ZalbeLiaSR.TogglePreviewCmdText, ZalbeLiaSR.TogglePreviewCmdTooltip, 603, CommandBehaviour.None);
      commands.Add("InsertIntoDocument", "ZalbeLia", "Edit", ZalbeLiaSR.InsertIntoDocumentCmdText, ZalbeLiaSR.InsertIntoDocumentCmdTooltip, 604, CommandBehaviour.CheckOut);
      commands.Add("InsertSnippet", "ZalbeLia", "Edit", ZalbeLiaSR.EditInsertSnippetCmdText, ZalbeLiaSR.EditInsertSnippetCmdTooltip, 604, CommandBehaviour.Track | CommandBehaviour.CheckOut);
      commands.Add("DatabaseChanged", "ZalbeLia", "Edit", string.Empty, string.Empty, -1, CommandBehaviour.None);
      commands.Add("RefactorRenameProjectItem", "ZalbeLia", "Edit", string.Empty, string.Empty, -1, CommandBehaviour.None);
      
      if (ServiceManager.Features.IsAvailable("CodeSnippets"))
      {
        commands.AddGroup("CodeSnippets");
        commands.Add("ShowCodeSnippets", "CodeSnippets", "View", ZalbeLiaSR.ViewCodeSnippetsCmdText, ZalbeLiaSR.ViewCodeSnippetsCmdToolTip, 600, CommandBehaviour.None);
        commands.Add("SnippetManager", "CodeSnippets", "Tools", ZalbeLiaSR.ViewSnippetManagerCmdText, ZalbeLiaSR.ViewSnippetManagerCmdTooltip, 600, CommandBehaviour.None);
      }
      // Declared last and outside any feature check, unlike its handler.
      commands.Add("RefactorRename", "ZalbeLia", "Edit", CommonServicesSR.CmdRefactorRenameText, CommonServicesSR.CmdRefactorRenameToolTip, 217, CommandBehaviour.Track | CommandBehaviour.CheckOut | CommandBehaviour.Check);
    }

    /// <summary>
    /// Clears the declaration repository on every call. The command is only forwarded to the
    /// service when ZalbeLia is enabled in options, and the feature use is tracked either way.
    /// </summary>
    private void ClearSuggestions_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // The clear runs before the option check, so suggestions are reset even when the option is
      // off.
      ServiceManager.GetService<IDeclarationRepository>().Clear();
      // The option is read on each call, so toggling it takes effect without re-registering.
      if (ServiceManager.Options.GetValue<bool>("ZalbeLiaOptions", "EnableZalbeLia"))
        ((ICommandTarget) ServiceManager.GetService<IZalbeLiaService>()).InvokeCommand(command, instance);
      ServiceManager.Analytics.TrackFeature("ZalbeLia.Refresh");
    }

    private void RedirectInvokeCommand(ICommand command, ref CommandStatus status, object instance)
    {
      // The incoming status is ignored and overwritten with the service's result.
      status = ((ICommandTarget) ServiceManager.GetService<IZalbeLiaService>()).InvokeCommand(command, instance);
    }

    private void RedirectUpdateCommmand(ICommand command, ref CommandStatus status, object instance)
    {
      // Status queries follow the same path as invocation: the service's answer replaces the
      // incoming status.
      status = ((ICommandTarget) ServiceManager.GetService<IZalbeLiaService>()).UpdateCommand(command, instance);
    }

    /// <summary>
    /// The instance is expected to be a tree node, and the current project is expected to be an
    /// IZalbeLiaEnvironmentDescriptor. Neither cast is checked, so any other input throws a
    /// NullReferenceException.
    /// </summary>
    private void RenameProjectItem_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      INode node = instance as INode;
      IDeclaration declaration = node.NodeObject as IDeclaration;
      IZalbeLiaEnvironmentDescriptor environment = ServiceManager.Projects.CurrentProject as IZalbeLiaEnvironmentDescriptor;
      IIocContainer container = ServiceManager.GetContainer(environment.FactoryId);
      // If the node does not hold a current-model declaration, an older-model one is translated by
      // a name search. If neither yields a declaration, the command ends quietly.
      declaration = declaration ?? this.FindActualDeclaration(container, node.NodeObject as Devart.SytaTor.Repository.Obsolete.IDeclaration);
      if (declaration == null)
        return;
      // The old name comes from the node's DisplayText and the new one from its EditText.
      this.RenameProjectItem(container, environment, DeclarationByPathSearchStrategy.BuildPath(declaration, -1), node.DisplayText, node.EditText);
    }

    private void RenameProjectItem(
      IIocContainer container,
      IZalbeLiaEnvironmentDescriptor environment,
      DeclarationPath path,
      string oldName,
      string newName)
    {
      // The engine is resolved with the container and the environment as its arguments.
      IRefactoringEngine refactoringEngine = IocContainerExtentions.Resolve<IRefactoringEngine>(container, container, environment);
      IRefactoringHelper refactoringHelper = IocContainerExtentions.Resolve<IRefactoringHelper>(container);
      // NewName passes through Validate for the path's declaration type before it is shown or
      // applied. ShowPreview is on, so the dialog lists the occurrences.
      RenameOptions emptyOptionsModel = new RenameOptions()
      {
        NewName = refactoringHelper.Validate(newName, path.Type),
        OldName = oldName,
        ShowPreview = true
      };
      // Occurrences are found once, before the dialog opens, and the controller receives them
      // through the view model.
      RefactoringViewModel refactoringViewModel = refactoringEngine.Find(path);
      // Both the controller and the form are disposed on every exit. Text is replaced only when
      // the dialog returns OK.
      using (RenameController dataSource = new RenameController(container, emptyOptionsModel, refactoringViewModel))
      {
        using (RefactorPreviewForm renameView = new RefactorPreviewForm(dataSource, emptyOptionsModel))
        {
          if (((Form) renameView).ShowDialog() == DialogResult.OK)
            this.RenameAll(dataSource.AllRefactorItems, emptyOptionsModel);
        }
      }
    }

    /// <summary>
    /// Builds two parallel lists in which entry i of each belongs together: an address and the
    /// replacement text. With three items of which two are flagged, it passes two addresses and two
    /// copies of NewName. Unflagged items are skipped, and an empty result still reaches
    /// ReplaceInFiles with empty lists.
    /// </summary>
    private void RenameAll(IList<CodeRefactorItem> result, RenameOptions options)
    {
      List<ITextAddress> textAddressList = new List<ITextAddress>();
      List<string> stringList = new List<string>();
      foreach (CodeRefactorItem codeRefactorItem in result)
      {
        if (codeRefactorItem.PerformRenaming)
        {
          textAddressList.Add(codeRefactorItem.Address);
          stringList.Add(options.NewName);
        }
      }
      FindReplaceUtils.ReplaceInFiles(textAddressList, stringList, false, false);
    }

    private IDeclaration FindActualDeclaration(
      IIocContainer container,
      Devart.SytaTor.Repository.Obsolete.IDeclaration obsoleteDeclaration)
    {
      ISchemaObjectNameConverter converter = IocContainerExtentions.Resolve<ISchemaObjectNameConverter>(container);
      IDeclarationRepository service = ServiceManager.GetService<IDeclarationRepository>();
      // The declaration kind to look for is mapped from the older model's type code.
      BitSet filter = Devart.SytaTor.Repository.Obsolete.DeclarationType.ToNewDeclarationType(obsoleteDeclaration.Type);
      // Database and schema kinds are always allowed as the containing parts of the name. Table
      // source kinds are added when the target is a table-source member, so its containing table
      // can match.
      BitSet bits = DeclarationType.Database | DeclarationType.Schema;
      if (DeclarationType.TableSourceMembers.Contains(filter))
        bits |= IocContainerExtentions.Resolve<IServerTypesTree>(container).TableSourceTypes;
      // The full name is split on '.' and each part has its quotes stripped, so a name with three
      // dotted parts becomes a three-element array.
      DeclarationByFullNameSearchStrategy searchStrategy = new DeclarationByFullNameSearchStrategy(obsoleteDeclaration.FullName.Split('.').Select<string, string>((Func<string, string>) (f => converter.ClearQuotes(f))).ToArray<string>(), filter, bits);
      IZalbeLiaEnvironmentDescriptor current = ServiceManager.Projects.CurrentProject as IZalbeLiaEnvironmentDescriptor;
      // The search is limited to the current project's legal scopes.
      IRepositorySearchResult<IList<IDeclaration>> declarations = service.GetDeclarations<IList<IDeclaration>>(searchStrategy, current.LegalScopes);
      // Only the first match is used; a null or empty result yields null.
      return declarations != null && declarations.Result != null && declarations.Result.Count > 0 ? declarations.Result[0] : (IDeclaration) null;
    }

    private void RegisterPopups() => ((IPopupService) ServiceManager.CommandBars).RegisterPopupProvider(typeof (CodeSnippetHierarchy), (IPopupProvider) CodeSnippetPopupProvider.Instance);

    private void SnippetManager_Invoke(ICommand command, ref CommandStatus status, object instance)
    {
      // The license is checked only when the product info supports it.
      ILicenseInfo productInfo = ServiceManager.Shell.ProductInfo as ILicenseInfo;
      if (productInfo != null)
        productInfo.ValidateLicense(true);
      // Holds the provider id handed to the manager; it stays Guid.Empty when the instance is
      // neither a node nor a Guid.
      Guid empty = Guid.Empty;
      INode node = instance as INode;
      if (node != null)
      {
        // When a node is passed, its parent hierarchy is assumed to be a CodeSnippetHierarchy, and
        // the connection comes from it. Otherwise a Guid instance is used, or Guid.Empty if there
        // is none.
        empty = ((CodeSnippetHierarchy) node.ParentHierarchy).ProviderId;
      }
      else
      {
        if (instance is Guid)
          empty = (Guid) instance;
      }
      // The modal manager form, owned by the main window, is shown inside a system-aware DPI
      // scope. The scope ends only after the dialog closes.
      using (DpiHelper.EnterDpiAwarenessScope(DpiAwarenessContext.SystemAware))
      {
        using (SnippetManagerForm snippetManager = new SnippetManagerForm(empty, node))
          ((Form) snippetManager).ShowDialog((IWin32Window) ServiceManager.MainWindow);
      }
    }

    /// <summary>
    /// Looks up the tool window by the same id CreateToolWindowControl answers, and shows it.
    /// </summary>
    private void ShowCodeSnippets_Invoke(ICommand command, ref CommandStatus status, object instance) => ((IWindow) ServiceManager.Windows.FindToolWindow(ToolWindows.CodeSnippets)).Show();
  }
}

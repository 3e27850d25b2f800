/*
 * Plugs the completion, navigation, refactoring and snippet features into the shell as a module.
 * SetupUI adds the commands and their two groups, and Attach binds handlers to them through a
 * CommandTargetHelper. Most of those handlers forward both invoke and update to the
 * IZalbeLiaService, so the module itself holds no editor state. GetService builds the completion
 * service, with Enabled derived from registry-listed options, and builds the snippet service. The
 * module also handles renaming from the project tree, which finds the declaration, previews
 * matches in a dialog and rewrites every confirmed address. It also opens the snippet manager and
 * the snippet tool window.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia.Refactor;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.ZalbeLia
{
    /// <summary>
    /// The Guid identifies this module to the shell; the registry path in CreateZalbeLiaService
    /// repeats the same value, so the two must change together.
    /// </summary>
    [Guid("f9b3f7cc-8a9e-497c-8672-d3f890f74686")]
    public class ZalbeLiaModule : IModule, ICommandTarget
    {
        public static IZalbeLiaService Service
        {
            // Resolved through ServiceManager on every access rather than cached.
            get { return ServiceManager.GetService<IZalbeLiaService>(); }
        }

        #region IModule Members

        public void Attach()
        {
            RegisterCommandHandlers();
        }

        private void RegisterCommandHandlers()
        {
            // Redirected commands pass both invoke and update through to the service; the others
            // register a null update handler.
            commandTargetHelper.RegisterCommandHandlers("DatabaseChanged", "ZalbeLia", DatabaseChanged_Invoke, null);

            commandTargetHelper.RegisterCommandHandlers("ClearSuggestions", "ZalbeLia", ClearSuggestions_Invoke, null);
            commandTargetHelper.RegisterCommandHandlers("RefactorRename", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            commandTargetHelper.RegisterCommandHandlers("RefactorRenameProjectItem", "ZalbeLia", RenameProjectItem_Invoke, null);

            // The two navigation commands get handlers only when a GoToDefinition feature is
            // registered in the container. SetupUI adds GotoDefinition either way.
            if (ServiceManager.Container.IsRegistered<IFeature>("GoToDefinition"))
            {
                commandTargetHelper.RegisterCommandHandlers("GotoDefinition", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
                commandTargetHelper.RegisterCommandHandlers("GotoDeclaration", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            }

            commandTargetHelper.RegisterCommandHandlers("ListMembers", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            commandTargetHelper.RegisterCommandHandlers("CompleteWord", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            commandTargetHelper.RegisterCommandHandlers("QuickInfo", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            commandTargetHelper.RegisterCommandHandlers("ParameterInfo", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            commandTargetHelper.RegisterCommandHandlers("InsertSnippet", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);
            commandTargetHelper.RegisterCommandHandlers("ExpandRoutine", "ZalbeLia", RedirectInvokeCommand, RedirectUpdateCommmand);

            RegisterPopups();
            commandTargetHelper.RegisterCommandHandlers("SnippetManager", "CodeSnippets", SnippetManager_Invoke, null);
            commandTargetHelper.RegisterCommandHandlers("ShowCodeSnippets", "CodeSnippets", ShowCodeSnippets_Invoke, null);
        }

        public IToolWindowControl CreateToolWindowControl(Guid windowId)
        {
            // Only the code snippets window is served; any other window id gets null.
            if (windowId != ToolWindows.CodeSnippets)
                return null;

            return new CodeSnippetsControl();
        }

        public void Detach()
        {
        }

        public object GetService(Guid serviceId)
        {
            // Each matching request builds a new instance; unknown ids get null.
            if (serviceId == typeof(IZalbeLiaService).GUID)
                return CreateZalbeLiaService();

            if (serviceId == typeof(ICodeSnippetService).GUID)
                return new CodeSnippetService();

            return null;
        }

        public void SetupUI()
        {
            var commands = ServiceManager.Commands;
            // Both command groups are registered under this class's Guid, the one given in the
            // attribute.
            var myGuid = GetType().GUID;

            commands.RegisterCommandGroup("ZalbeLia", myGuid);
            
            commands.AddCommand("Refresh", "ZalbeLia", "Edit", ZalbeLiaSR.RefreshSuggestionsCmdText, ZalbeLiaSR.RefreshSuggestionsCmdToolTip, 43, CommandBehaviour.Check);
            commands.AddCommand("ClearSuggestions", "ZalbeLia", "Edit", ZalbeLiaSR.ResetSuggestionsCmdText, ZalbeLiaSR.ResetSuggestionsToolTip, 51);
            commands.AddCommand("CodeCompletionInDocument", "ZalbeLia", "Edit", ZalbeLiaSR.DisableCodeCompletionCmdText, ZalbeLiaSR.DisableCodeCompletionCmdToolTip, 816, CommandBehaviour.TextItem| CommandBehaviour.Check);
            commands.AddCommand("ListMembers", "ZalbeLia", "Edit", ZalbeLiaSR.EditListMembersCmdText, ZalbeLiaSR.EditListMembersCmdToolTip, 304, CommandBehaviour.Check);
            commands.AddCommand("ParameterInfo", "ZalbeLia", "Edit", ZalbeLiaSR.EditParameterInfoCmdText, ZalbeLiaSR.EditParameterInfoCmdToolTip, 305, CommandBehaviour.Check);
            commands.AddCommand("QuickInfo", "ZalbeLia", "Edit", ZalbeLiaSR.EditQuickInfoCmdText, ZalbeLiaSR.EditQuickInfoCmdToolTip, 306, CommandBehaviour.Check);
            commands.AddCommand("CompleteWord", "ZalbeLia", "Edit", ZalbeLiaSR.EditCompleteWordCmdText, ZalbeLiaSR.EditCompleteWordCmdToolTip, 307, CommandBehaviour.Check);
            // GotoDeclaration is added only if no command of that name exists yet in the
            // ZalbeLia group, so a second registration is avoided.
            if (commands.FindCommand("GotoDeclaration", "ZalbeLia") == null)
            {
                commands.AddCommand("GotoDeclaration", "ZalbeLia", "Edit", ZalbeLiaSR.GotoDeclarationCmdText, ZalbeLiaSR.GotoDeclarationCmdToolTip, 709, CommandBehaviour.Invoke);
            }
            commands.AddCommand("GotoDefinition", "ZalbeLia", "Edit", ZalbeLiaSR.GotoDefinitionCmdText, ZalbeLiaSR.GotoDefinitionCmdToolTip, 316, CommandBehaviour.Invoke);
            // ExpandRoutine, DatabaseChanged and RefactorRenameProjectItem are added with empty
            // text and tooltip and no image index.
            commands.AddCommand("ExpandRoutine", "ZalbeLia", "Edit", string.Empty, string.Empty);

            commands.AddCommand("TogglePreview", "ZalbeLia", null, ZalbeLiaSR.TogglePreviewCmdText, ZalbeLiaSR.TogglePreviewCmdTooltip, 603);
            commands.AddCommand("InsertIntoDocument", "ZalbeLia", "Edit", ZalbeLiaSR.InsertIntoDocumentCmdText, ZalbeLiaSR.InsertIntoDocumentCmdTooltip, 604, CommandBehaviour.TextComboItem);
            commands.AddCommand("InsertSnippet", "ZalbeLia", "Edit", ZalbeLiaSR.EditInsertSnippetCmdText, ZalbeLiaSR.EditInsertSnippetCmdTooltip, 604, CommandBehaviour.Invoke);

            commands.AddCommand("DatabaseChanged", "ZalbeLia", "Edit", string.Empty, string.Empty);
            commands.AddCommand("RefactorRenameProjectItem", "ZalbeLia", "Edit", string.Empty, string.Empty);

            commands.RegisterCommandGroup("CodeSnippets", myGuid);

            commands.AddCommand("ShowCodeSnippets", "CodeSnippets", "View", ZalbeLiaSR.ViewCodeSnippetsCmdText, ZalbeLiaSR.ViewCodeSnippetsCmdToolTip, 600);

            commands.AddCommand("SnippetManager", "CodeSnippets", "Tools", ZalbeLiaSR.ViewSnippetManagerCmdText, ZalbeLiaSR.ViewSnippetManagerCmdTooltip, 600);
            
            commands.AddCommand("RefactorRename", "ZalbeLia", "Edit", CommonServicesSR.CmdRefactorRenameText, CommonServicesSR.CmdRefactorRenameToolTip, 317, CommandBehaviour.TextItem | CommandBehaviour.Invoke);
        }

        #endregion

        #region ICommandTarget Members

        public CommandStatus InvokeCommand(ICommand command, object instance)
        { 
            return commandTargetHelper.InvokeCommand(command, instance);
        }

        public void RegisterCommandHandlers(string commandName, string commandGroup, CommandHandler invoke, CommandHandler update)
        {
            commandTargetHelper.RegisterCommandHandlers(commandName, commandGroup, invoke, update);
        }

        public string ShortcutContext
        {
            get
            {
                return commandTargetHelper.ShortcutContext;
            }
        }

        public CommandStatus UpdateCommand(ICommand command, object instance)
        {
            return commandTargetHelper.UpdateCommand(command, instance);
        }

        /// <summary>
        /// As a field initialiser it runs before any constructor body, so the helper exists before
        /// Attach registers handlers.
        /// </summary>
        CommandTargetHelper commandTargetHelper = new CommandTargetHelper();

        #endregion

        private ZalbeLiaService CreateZalbeLiaService()
        {
            ZalbeLiaService service = new ZalbeLiaService();
            // Stays false when the Options key is missing or lists no values.
            bool hasProvidersEnabled = false;
            RegistryKey root = null;
            try
            {
                // Each value name under this module's Options key is taken as an option key; the
                // service is enabled if any of them has EnableZalbeLia set. The cast throws if
                // that option is absent or not a bool.
                root = Registry.LocalMachine.OpenSubKey(ServiceManager.Shell.GetRegistryRoot(RegistryHive.LocalMachine) + "Modules\\{F9B3F7CC-8A9E-497C-8672-D3F890F74686}\\Options", false);
                if (root != null)
                {
                    foreach (string key in root.GetValueNames())
                    {
                        hasProvidersEnabled |= (bool)ServiceManager.Options.GetValue(key, "EnableZalbeLia");
                    }
                }
            }
            finally
            {
                // Closed in finally so the key is released even when an option cast throws.
                if (root != null)
                    root.Close();
            }
            service.Enabled = hasProvidersEnabled;
            return service;
        }

        private void ClearSuggestions_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The repository is cleared first; then, if the service is enabled, Refresh is invoked
            // so suggestions are rebuilt.
            ServiceManager.GetService<IDeclarationRepository>().Clear();
            if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
                ServiceManager.Commands.InvokeCommand("Refresh", "ZalbeLia", null);
        }

        private void DatabaseChanged_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Forwarded to the service in the same way as the other redirected commands.
            RedirectInvokeCommand(command, ref status, instance);
        }

        private void RedirectInvokeCommand(ICommand command, ref CommandStatus status, object instance)
        {
            // The service's return value overwrites the status passed in by reference.
            status = ServiceManager.GetService<IZalbeLiaService>().InvokeCommand(command, instance);
        }

        private void RedirectUpdateCommmand(ICommand command, ref CommandStatus status, object instance)
        {
            status = ServiceManager.GetService<IZalbeLiaService>().UpdateCommand(command, instance);
        }

        /// <summary>
        /// Expects a tree node whose current project is an IZalbeLiaEnvironmentDescriptor; any
        /// other instance or project throws before a declaration is looked up.
        /// </summary>
        private void RenameProjectItem_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            INode node = instance as INode;

            IDeclaration declaration = node.NodeObject as IDeclaration;
            var environment = ServiceManager.Projects.CurrentProject as IZalbeLiaEnvironmentDescriptor;
            IIocContainer container = ServiceManager.GetContainer(environment.FactoryId);
            // A node carrying an older-style declaration is mapped to a current one by its full
            // name.
            if (declaration == null)
            {
                declaration = FindActualDeclaration(container.Resolve<ISchemaObjectNameConverter>(), node.NodeObject as Repository.Obsolete.IDeclaration);
            }
            if (declaration == null)
            {
                return;
            }

            // The engine is resolved from the project's container and is given the environment.
            var engine = container.Resolve<RefactoringEngine>(environment);
            // NewName is the node's edited text passed through engine.Validate with the
            // declaration type; OldName is the node's current text.
            var options = new RenameOptions
            {
                NewName = engine.Validate(node.EditText, declaration.Type),
                OldName = node.Text,
                ShowPreview = true,
            };
            // Matches are searched within the environment's default owners for an empty position.
            RefactoringResult result = engine.Find(declaration, options, environment.GetDefaultOwners(Point.Empty));

            using (var f = new CodeRefactorPreviewForm(container, options, result.Items))
            {
                // Renaming runs only when the preview dialog returns OK; the form is disposed
                // either way.
                if (f.ShowDialog() == DialogResult.OK)
                {
                    RenameAll(result, options);
                }
            }
        }

        /// <summary>
        /// Builds parallel lists with one new name per address, taking only items still marked
        /// PerformRenaming, then replaces them in a single call. For example, three items with the
        /// second unchecked give two addresses and two copies of NewName.
        /// </summary>
        private void RenameAll(RefactoringResult result, RenameOptions options)
        {
            var addresses = new List<ITextAddress>();
            var newNames = new List<string>();
            foreach (CodeRefactorItem item in result.Items)
            {
                if (item.PerformRenaming)
                {
                    addresses.Add(item.Address);
                    newNames.Add(options.NewName);
                }
            }
            FindReplaceUtils.ReplaceInFiles(addresses, newNames, false, false);
        }

        /// <summary>
        /// Maps the obsolete type to the new one and searches by the dot-split full name with
        /// quotes cleared from each part. Database and Schema are always allowed as containers, and
        /// TableSource is added when the type is a table-source member.
        /// </summary>
        private IDeclaration FindActualDeclaration(ISchemaObjectNameConverter converter, Repository.Obsolete.IDeclaration obsoleteDeclaration)
        {
            IDeclarationRepository declarationRepository = ServiceManager.GetService<IDeclarationRepository>();
            BitSet obsoleteType = Devart.SytaTor.Repository.Obsolete.DeclarationType.ToNewDeclarationType(obsoleteDeclaration.Type);
            BitSet declContainers = DeclarationType.Database | DeclarationType.Schema;

            if (DeclarationType.TableSourceMembers.Contains(obsoleteType))
            {
                declContainers |= DeclarationType.TableSource;
            }

            var searchStrategy = new DeclarationByFullNameSearchStrategy(obsoleteDeclaration.FullName.Split('.').Select(f => converter.ClearQuotes(f)).ToArray(), obsoleteType, declContainers);

            var environment = ServiceManager.Projects.CurrentProject as IZalbeLiaEnvironmentDescriptor;

            var result = declarationRepository.GetDeclarations<IList<IDeclaration>>(searchStrategy, environment.LegalScopes);
            // Returns the first match, or null when the search found nothing.
            if (result == null || result.Result == null || result.Result.Count <= 0)
            {
                return null;
            }
            return result.Result[0];
        }

        private void RegisterPopups()
        {
            ServiceManager.CommandBars.RegisterPopupProvider(typeof(CodeSnippetHierarchy), CodeSnippetPopupProvider.Instance);
        }

        private void SnippetManager_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // The license is validated first whenever the product info implements ILicenseInfo.
            if (ServiceManager.Shell.ProductInfo is ILicenseInfo license)
                license.ValidateLicense(true);

            // The provider id comes from the node's snippet hierarchy, or from a Guid passed
            // directly, and is Guid.Empty otherwise. A node whose parent hierarchy is not a
            // CodeSnippetHierarchy makes the cast throw.
            Guid nodeId;
            if (!(instance is INode n))
            {            
                if (instance is Guid)
                    nodeId = (Guid)instance;
                else
                    nodeId = Guid.Empty;
            }
            else
                nodeId =  ((CodeSnippetHierarchy)n.ParentHierarchy).ProviderId;    
                
            using (SnippetManagerForm frm = new SnippetManagerForm(nodeId, instance as INode))
            {
                // Shown modally, owned by the main window.
                frm.ShowDialog(ServiceManager.MainWindow);
            }
        }

        private void ShowCodeSnippets_Invoke(ICommand command, ref CommandStatus status, object instance)
        {
            // Activates the window found by the same id that CreateToolWindowControl answers to.
            ServiceManager.Windows.FindToolWindow(ToolWindows.CodeSnippets).Activate();
        }
    }
}

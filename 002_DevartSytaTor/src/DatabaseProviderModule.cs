/*
 * An abstract base module that plugs one database provider into the shell. It registers provider
 * menu commands and their handlers, and answers service requests for the provider object factory
 * and the SQL editor factory. The provider factory is built lazily by InternalCreateProvider,
 * which caches it and records a failed attempt; InvokeCommand then retries creation before this
 * group's commands run. The constructor gets an SQL monitor from the subclass and keeps it
 * switched by the Document/WriteToSqlLog option. Its trace events become text in the SqlLog output
 * pane, and per-connection stacks pair Start and End events so nested commands report their own
 * time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Devart.Common;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.SytaTor.LanguageService;
using Devart.SytaTor.Projects;
using Devart.SytaTor.Utils;
using Devart.SytaTor.Wizards;
using Devart.Shell;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Debugger;
using Devart.Shell.Wizard;
using Ionic.Zip;

namespace Devart.SytaTor {

  /// <summary>
  /// Base provider module
  /// </summary>
  public abstract class DatabaseProviderModule : CommandTargetHelper, IModule, IOptionProvider {
    /// <summary>
    /// Holds what a command's Start trace prepared: the message to finish at End, and Time, the
    /// summed durations of nested commands that ended while this entry was on the stack.
    /// </summary>
    private class EventInfo {
      public StringBuilder TraceMessage;
      public double Time;
    }
    /// <summary>
    /// Lets RegisterCommandHandlers run its body once per instance, even if Attach is called again.
    /// </summary>
    private bool commandHandlersRegistered = false;
    protected delegate object ObjectCreator();
    /// <summary>
    /// Prefix removed from a command's trace description before the SQL text is logged.
    /// </summary>
    private const string ExecuteString = "Execute: ";
    /// <summary>
    /// One stack of pending command traces per connection: Start pushes and End pops. Example: A
    /// starts, then B starts, B ends with duration 0.2, and 0.2 is added to A.Time. When A ends
    /// with duration 1.0, A is logged as 1.0 - 0.2 = 0.8.
    /// </summary>
    Dictionary<IDbConnection, Stack<EventInfo>> events = new Dictionary<IDbConnection, Stack<EventInfo>>();
    /// <summary>
    /// Set in the constructor from ContextPrefix. Because a virtual member is read during base
    /// construction, an override of ContextPrefix must not depend on state set in the derived
    /// constructor.
    /// </summary>
    protected string CommandGroup = String.Empty;
    private ProviderErrorHandler errorHandler;
    private IDatabaseProviderObjectFactory databaseProvider;
    /// <summary>
    /// Set when provider creation throws. Outside the standalone IDE it makes later
    /// InternalCreateProvider calls throw OperationCanceledException at once instead of trying
    /// again.
    /// </summary>
    private bool providerCreationFailed;
    /// <summary>
    /// Guid given to the constructor. It keys Container and the product info lookup in Attach,
    /// while InternalCreateProvider uses the abstract ProviderId instead.
    /// </summary>
    private Guid provider;

    /// <summary>
    /// Clases constructor
    /// </summary>
    public DatabaseProviderModule(Guid provider) {
      this.provider = provider;
      CommandGroup = ContextPrefix + "Database";

      // The monitor comes from the abstract factory method and is called during base construction,
      // so the subclass override runs before its own constructor body.
      sqlMonitor = CreateSqlMonitor();
      sqlMonitor.UseApp = false;

      sqlMonitor.TraceEvent += new MonitorEventHandler(sqlMonitor_TraceEvent);

      IOptionService options = ServiceManager.Options;
      // Keeps IsActive in step with later option edits; the handler is removed again in Detach.
      options.OptionsChanged += new EventHandler<OptionsChangedEventArgs>(options_OptionsChanged);
      // Sets the starting state from the stored option value, which is unboxed to bool.
      sqlMonitor.IsActive = (bool) options.GetValue("Document", "WriteToSqlLog");
    }

    /// <summary>
    /// Создает объект, используя делегат.
    /// </summary>
    /// <param name="creator">Делегат, создающий типизированный объект.</param>
    protected static object Instantiate(ObjectCreator creator) {
      // Runs the delegate and returns its result unchanged.
      return creator();
    }
    #region Module Identification
    /// <summary>
    /// Идентификатор модуля Designers.
    /// </summary>
    abstract protected Guid DbEditorsModuleGuid { get; }

    /// <summary>
    /// Идентификатор модуля.
    /// </summary>
    abstract protected Guid ModuleId { get; }

    /// <summary>
    /// Дескриптор поставщика БД.
    /// </summary>
    abstract protected Guid ProviderId { get; }

    /// <summary>
    /// Дескриптор абстрактной фабрики редакторов SQL.
    /// </summary>
    abstract protected Guid EditorFactoryId { get; }

    /// <summary>
    /// Идентификатор IntelliSense-сервиса.
    /// </summary>
    abstract protected Guid LanguageServiceId { get; }

    /// <summary>
    /// Информация о продукте.
    /// </summary>
    public IProductInfo ProductInfo {
      get { return productInfo; }
    }
    #endregion

    #region Containers and services
    private IIocContainer container;
    /// <summary>
    /// IoC-контейнер поставщика.
    /// </summary>
    protected IIocContainer Container {
      get {
        // Resolved on first access and cached in the field. Code that reads the field directly,
        // such as NewProject_Invoke, depends on this getter having run first.
        if (container == null)
          this.container = ServiceManager.GetContainer(provider);
        return container;
      }
    }

    private IDbObjectFactory dbObjectFactory;
    /// <summary>
    /// Фабрика объектов БД.
    /// </summary>
    protected IDbObjectFactory DbObjectFactory {
      get {
        // Resolved once from the provider container and then reused.
        if (dbObjectFactory == null) {
          dbObjectFactory = Container.Resolve<IDbObjectFactory>();
        }

        return dbObjectFactory;
      }
    }

    /// <summary>
    /// Префикс имен команд и групп команд.
    /// </summary>
    protected virtual string ContextPrefix {
      // With an empty prefix, command names carry no prefix and CommandGroup is just "Database".
      get { return String.Empty; }
    }
    #endregion

    #region Creation Providers
    private void InternalCreateProvider() {
      // Once a factory exists, later calls return at once, so handlers can call this before every
      // use.
      if (databaseProvider != null)
        return;
      try {
        // The failure short-circuit and license check apply only to non-standalone IDE types; the
        // standalone IDE retries creation each time.
        if (ServiceManager.Shell.IdeType != IdeType.Standalone) {
          if (providerCreationFailed)
            throw new OperationCanceledException();

          ILicenseInfo licenseInfo = this.productInfo as ILicenseInfo;
          if (licenseInfo != null) {
            // Checked only when the product info also implements ILicenseInfo; an exception here
            // is caught below and marks creation as failed.
            licenseInfo.ValidateLicense(true);
          }
        }
        IIocContainer container = ServiceManager.GetContainer(this.ProviderId);
        // The factory must be the concrete DatabaseProviderObjectFactory because of the cast
        // below. It receives productInfo, which Attach fills in.
        databaseProvider = container.Resolve<IDatabaseProviderObjectFactory>();
        ((DatabaseProviderObjectFactory) databaseProvider).ProductInfo = productInfo;
      }
      catch {
        // Any exception marks the failure and is rethrown unchanged, so the calling command sees
        // the original error.
        providerCreationFailed = true;
        throw;
      }
    }
    #endregion

    #region UI
    /// <summary>
    /// Создает группу команд, дополняющую специализированными 
    /// командами стандартную группу.
    /// </summary>
    public virtual void SetupUI() {
      ICommandService commands = ServiceManager.Commands;
      // The group is registered under ModuleId before any command is added to it.
      commands.RegisterCommandGroup(CommandGroup, ModuleId);

      // Object Explorer
      if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ObjectExplorerGuid)) {
        DatabaseProviderUI.SetupUI(CommandGroup);
      }

      // Опции запуска и остановки SQL-скрипта
      commands.AddCommand("ExecuteScript", CommandGroup, "File", SR.ExecuteScriptMenuText,
        SR.FileExecuteScriptCmdTooltip, 810, 0);

      // Project commands carry ContextPrefix. RegisterCommandHandlers must use the same prefixed
      // names for the handlers to match.
      if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid)) {
        commands.AddCommand(this.ContextPrefix + "NewProject", CommandGroup, "File", SR.FileProjectNewCmdText, SR.FileProjectNewCmdTooltip,
          502, 0);
        commands.AddCommand(this.ContextPrefix + "BlankProject", CommandGroup, "File", SR.FileBlankProjectCmdText, SR.FileBlankProjectCmdTooltip,
          501, 0);
      }
    }
    #endregion

    protected virtual bool IsCommandAllowed(string commandName, string commandGroup) {
      // Default allows every command; an override can stop the snapshot or scripts-folder handlers
      // from being registered.
      return true;
    }

    /// <summary>
    /// Обработка команд для существующей группы команд.
    /// </summary>
    protected virtual void RegisterCommandHandlers() {
      if (commandHandlersRegistered)
        return;

      commandHandlersRegistered = true;

      // These two handlers are always registered and have no update handler, so their state is
      // left to the command service.
      RegisterCommandHandlers("ExecuteScript", CommandGroup, ExecuteScript_Invoke, null);
      RegisterCommandHandlers("NewQuery", CommandGroup, QueryBuilder_Invoke, null);

      #region Project/Schema and data sync
      if (IsCommandAllowed("NewSchemaSnapshot", CommandGroup)) {
        // The menu and plain variants share one invoke handler and differ only in their update
        // handler. Both updates default to Database_Update.
        RegisterCommandHandlers("NewSchemaSnapshotMenu", CommandGroup,
                                CreateSnapshot_Invoke, NewSnapshotMenu_Update);
        RegisterCommandHandlers("NewSchemaSnapshot", CommandGroup,
                                CreateSnapshot_Invoke, Database_Update);
      }

      if (IsCommandAllowed("CreateScriptsFolderOrSnapshot", CommandGroup)) {
        RegisterCommandHandlers("CreateScriptsFolderOrSnapshotMenu", CommandGroup,
                                CreateScriptsFolder_Invoke, CreateScriptsFolderMenu_Update);
        RegisterCommandHandlers("CreateScriptsFolderOrSnapshot", CommandGroup,
                                CreateScriptsFolder_Invoke, CreateScriptsFolderOrSnapshot_Update);
      }

      // Registered only if some other code has already added this command to the group.
      if (ServiceManager.Commands.FindCommand("CreateScriptsFolderMenu", CommandGroup) != null) {
        RegisterCommandHandlers("CreateScriptsFolderMenu", CommandGroup,
          CreateScriptsFolder_Invoke, CreateScriptsFolderMenu_Update);
      }
      
      #endregion

      if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid)) {
        RegisterCommandHandlers(ContextPrefix + "NewProject", CommandGroup, NewProject_Invoke, null);
        RegisterCommandHandlers(ContextPrefix + "BlankProject", CommandGroup, BlankProject_Invoke, null);
      }

      // Commands from other groups receive handlers only if they exist when this runs, so the
      // modules that add them must be set up earlier.
      if (ServiceManager.Commands.FindCommand("Security", ContextPrefix + "SecurityManager") != null)
        RegisterCommandHandlers("Security", ContextPrefix + "SecurityManager", DatabaseSecurity_Invoke, null);

      if (ServiceManager.Commands.FindCommand("SchemaImportMenu", "SchemaExport") != null)
        RegisterCommandHandlers("SchemaImportMenu", "SchemaExport", SchemaImport_Invoke, SchemaImport_Update);

      if (ServiceManager.Commands.FindCommand("Sessions", ContextPrefix + "SessionManager") != null)
        RegisterCommandHandlers("Sessions", ContextPrefix + "SessionManager", SessionManager_Invoke, null);

      if (ServiceManager.Commands.FindCommand("SchemaExport", "SchemaExport") != null) {
        RegisterCommandHandlers("SchemaExportStartPage", CommandGroup, SchemaExportMenu_Invoke, SchemaExportStartPage_Update);
      }
    }

    #region Event handlers
    private void Projects_ProjectAdded(IProject project) {
      // The active project document is kept only if it is currently invalid; a valid one needs no
      // reactivation.
      IProjectDocument active = ServiceManager.Documents.ActiveDocument as IProjectDocument;
      if (active != null && !active.Invalid)
        active = null;

      // Every invalid project document is marked valid again once a project is added.
      foreach (IDocument document in ServiceManager.Documents) {
        IProjectDocument doc;

        doc = document as IProjectDocument;
        if (doc != null && doc.Invalid)
          doc.Invalid = false;
      }

      // Only the previously invalid active document is validated again, and it is reactivated if
      // validation succeeds.
      if (active != null && active.Validate())
        active.OnActivate();
    }

    private void Explorer_DataObjectCreated(IHierarchy hierarchy, DataObjectCreatedArgs args) {
      // Forwards to the virtual hook, which does nothing unless a subclass overrides it.
      OnExplorerDataObjectCreated(hierarchy, args);
    }

    protected virtual void OnExplorerDataObjectCreated(IHierarchy hierarchy, DataObjectCreatedArgs args) { }
    #endregion

    #region Show tool window
    protected void ShowToolWindow(Guid id) {
      // A window id with no matching tool window is ignored by the overload below.
      ShowToolWindow(ServiceManager.Windows.FindToolWindow(id));
    }

    protected void ShowToolWindow(IToolWindow toolWindow) {
      if (toolWindow != null) {
        toolWindow.Activate();
      }
    }
    #endregion

    #region Commands Handlers
    private void NewProject_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // Does nothing when no project service is registered. InternalCreateProvider may throw
      // before any UI appears.
      if (!ServiceManager.IsServiceRegistered<IProjectService>())
        return;
      this.InternalCreateProvider();
      IExplorerService explorer = Container.Resolve<IExplorerService>();
      IDataConnectionService service = ServiceManager.GetService<IDataConnectionService>();
      // In the standalone IDE with a current connection, a running debugger must be stopped first;
      // if TerminateDebug declines, the command ends.
      if (ServiceManager.Shell.IdeType == IdeType.Standalone && explorer.CurrentConnection != null) {
        IDebuggerService debugger = ServiceManager.TryGetService<IDebuggerService>();
        if (debugger != null && debugger.IsStarted() && !debugger.TerminateDebug(true))
          return;
      }

      IDataConnection connection = explorer.CurrentConnection;
      // The explorer's current connection is used only if it belongs to this provider. Otherwise
      // the first valid connection of this provider is taken in the service's enumeration order.
      if (connection == null || connection.Provider != this.ProviderId) {
        connection = null;
        foreach (IDataConnection conn in service) {
          if (conn.IsValid && conn.Provider == this.ProviderId) {
            connection = conn;
            break;
          }
        }
      }
      if (connection == null) {
        ServiceManager.Messages.ShowMessage(null, SR.NewProjectWizardRequiresConnection);
        return;
      }

      ServiceManager.GetContainer(databaseProvider.Guid).Resolve<IWizardFactory>();
      // Reads the container field, which the Container access above has already filled.
      IWizard wizard = container.Resolve<IWizard>("ProjectWizard");
      ((IPropertyProvider) wizard).SetProperty("ConnectionSupport", connection.ConnectionSupport);
      // The project is opened only when the wizard ends in Finish, using the path it stores in its
      // ProjectPath property.
      if (wizard.Execute().State == WizardResultState.Finish)
        ServiceManager.UIShell.OpenProject((string) ((IPropertyProvider) wizard).GetProperty("ProjectPath"));
    }

    protected virtual void BlankProject_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
    }

    protected static void Database_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      IDatabaseProviderService service = ServiceManager.GetService<IDatabaseProviderService>();
      // Enabled when at least one database provider is registered, whichever provider that is.
      command.Enabled = service.Count > 0;
    }

    protected virtual void NewSnapshotMenu_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      Database_Update(command, ref status, instance);
    }

    protected virtual void CreateScriptsFolderMenu_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      Database_Update(command, ref status, instance);
    }
    
    protected virtual void CreateScriptsFolderOrSnapshot_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      Database_Update(command, ref status, instance);
    }

    private void ExecuteScript_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // The provider must exist first because the wizard factory is resolved from the container
      // keyed by its Guid.
      InternalCreateProvider();
      Devart.SytaTor.Wizards.ExecuteScriptWizard wizard = (Devart.SytaTor.Wizards.ExecuteScriptWizard) ServiceManager.GetContainer(this.databaseProvider.Guid).Resolve<IWizardFactory>().CreateWizard("ExecuteScriptWizard");
      wizard.SetProviderGuid(this.ProviderId);
      // The default connection for this provider, if any, is preselected by name; otherwise the
      // wizard opens with no connection set.
      IDataConnection connection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(this.ProviderId);
      if (connection != null)
        wizard.ConnectionName = connection.Name;
      wizard.Execute();
    }

    private void SchemaImport_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      IDataConnection connection = Container.Resolve<IExplorerService>().CurrentConnection;
      // Invokes the same command again through the command service. The explorer's current
      // connection support is passed as the instance, or null, without checking its provider.
      ServiceManager.Commands.InvokeCommand(command, (connection == null) ? null : connection.ConnectionSupport);
    }

    private  void SchemaImport_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      Database_Update(command, ref status, instance);
    }

    private void DatabaseSecurity_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      InternalCreateProvider();
      // The provider factory builds the security manager, which must implement IToolWindowControl.
      // A null result shows nothing.
      IToolWindowControl control = (IToolWindowControl) this.databaseProvider.CreateObject("SecurityManager");
      if (control != null) {
        ShowToolWindow(control.Window);
      }
    }

    private void SqlEditor_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // Opens an empty SQL document in the Code view of this module's editor factory.
      IDocument doc = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(String.Empty, "Code"), "Code", EditorFactoryId, true, null, null, null);
      ServiceManager.Windows.CreateDocumentWindow(doc);
    }

    private void SessionManager_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // Same dispatch as SchemaImport_Invoke, but the provider is created first, so a creation
      // failure stops the command.
      InternalCreateProvider();
      IDataConnection connection = Container.Resolve<IExplorerService>().CurrentConnection;
      ServiceManager.Commands.InvokeCommand(command, (connection == null) ? null : connection.ConnectionSupport);
    }

    private void QueryBuilder_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // Opens an empty SQL document in the Design view; this handler is bound to the NewQuery
      // command.
      IDocument doc = ServiceManager.Documents.CreateDocument(DocumentUtils.GenerateSqlMoniker(String.Empty, "Design"), "Design", EditorFactoryId, true, null, null, null);
      ServiceManager.Windows.CreateDocumentWindow(doc);
    }

    private void NewConnection_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      ServiceManager.GetService<IDataConnectionService>().PromptAndAddConnection(this.ProviderId, true);
    }

    /// <summary>
    /// Обработчик команды "New object". Создает новый объект текущей базы данных.
    /// </summary>
    private void NewObject_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      SytaTorUtils.GetCurrentConnection(true).ConnectionSupport.CreateDatabaseObject();
      // Status is reset to Default after the object is created.
      status = CommandStatus.Default;
    }

    /// <summary>
    /// Обработчик команды "New object". Обновляет доступность команды.
    /// </summary>
    private void NewObject_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      IDataConnection connection = SytaTorUtils.GetCurrentConnection(false);
      command.Visible = true;
      // Always visible, but enabled only for a valid current connection that belongs to this
      // provider.
      command.Enabled = connection != null && connection.IsValid && connection.Provider == this.ProviderId;
      status = CommandStatus.Default;
    }

    private void HelpFeedback_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // The feedback link comes from the product info strings.
      MiscUtils.OpenLinkNewWindow(this.productInfo, productInfo.GetString(ProductInfoString.Feedback), "command");
    }

    private void HelpAbout_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      AboutFormInitParameters parameters = AboutFormInitParameters.FromProductInfo(this.productInfo);
      AboutForm.Show(ref parameters);
    }

    private void Help_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      ShowHelp();
    }

    protected virtual void CheckUpdates_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {

    }

    protected virtual void CheckUpdates_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {

    }

    protected virtual void ShowHelp() {

    }
    #endregion

    #region CommandTargetHelper members
    /// <summary>
    /// Доставляет на обработчик команды информацию об ее состоянии. Состояние
    /// может содержать доступность команды (выключенная/включенная),
    /// активность команды (отжатая/нажатая), видимость команды и другие.
    /// Для некоторых команд отображение содержит текст, который выводится 
    /// (или перед командой, или рядом с ней на кнопке, или другими способами).
    /// Пример - при включенном Ole-Undo-Manager при выполнении операции UNDO
    /// таргетлист отображает, какая именно операция будет выполнена при вызове UNDO.
    /// </summary>
    /// <param name="command">Команда для которой запрашивается информация о состоянии</param>
    /// <param name="instance">Экземпляр окна, с которым работает таргетлист</param>
    public override CommandStatus UpdateCommand(ICommand command, object instance) {
      // Defers entirely to the base implementation.
      return base.UpdateCommand(command, instance);
    }

    public override CommandStatus InvokeCommand(Devart.Shell.ICommand command, object instance) {
      // After a failed provider creation, every command in this group except F1Help, About and
      // Feedback first retries creation. Outside the standalone IDE that throws
      // OperationCanceledException and the command does not run, while help, about and feedback
      // still work.
      if (this.providerCreationFailed && command.Group == this.CommandGroup && command.Name != this.ContextPrefix + "F1Help" && command.Name != this.ContextPrefix + "About" && command.Name != this.ContextPrefix + "Feedback") {
        InternalCreateProvider();
      }
      return base.InvokeCommand(command, instance);
    }
    #endregion

    /// <summary>
    /// Создает контрол, отображаемый в окне панели
    /// </summary>
    /// <param name="windowId">идентификатор окна</param>
    public virtual IToolWindowControl CreateToolWindowControl(Guid windowId) {
      // By default this module supplies no tool window controls.
      return null;
    }

    /// <summary>
    /// Регистрирует поставщика драйвера.
    /// </summary>
    public virtual void Attach() {
      // Product info must be set before InternalCreateProvider runs, because that method passes it
      // on to the provider factory.
      if (productInfo == null)
        productInfo = ServiceManager.GetContainer(provider).Resolve<IProductInfo>();

      IErrorReportService errorReport = ServiceManager.GetService<IErrorReportService>();
      if (errorReport != null) {
        // The handler is kept in a field so Detach can remove the same instance.
        errorHandler = CreateErrorHandler();
        errorReport.AddErrorHandler(errorHandler);
      }

      RegisterHelpKeywords();

      // Command handlers are not registered for one IDE type named in this condition.
      if (ServiceManager.Shell.IdeType != IdeType.CodeRush) {
        RegisterCommandHandlers();
        if (ServiceManager.Modules.IsModuleRegistered(CommonModules.ObjectExplorerGuid)) {
          ServiceManager.Images.GetImageIndex(1000);
          ServiceManager.Images.GetImageIndex(2400);
          ServiceManager.Images.GetImageIndex(1400);
          ServiceManager.Images.GetImageIndex(3900);
        }
      }

      // Обработчик на проекты
      if (ServiceManager.Modules.IsModuleRegistered(DbEditorsModuleGuid) && ServiceManager.Modules.IsModuleRegistered(CommonModules.ProjectsGuid)) {
        // The subscription waits until the project service is created, so it also works when that
        // service appears after Attach.
        ServiceManager.DoWhenServiceCreated<IProjectService>(service => {
          service.ProjectAdded += new ProjectEventHandler(Projects_ProjectAdded);
        }, null);
      }

      if (ServiceManager.Container.IsRegistered<IExplorerService>())
        ServiceManager.Container.Resolve<IExplorerService>().DataObjectCreated += new DataObjectCreatedEventHandler(Explorer_DataObjectCreated);


      INavigationService navigation = ServiceManager.GetService<INavigationService>();
      if (navigation != null) {
        // Each Attach registers a new navigable with the navigation service.
        DocumentNavigable navigable = new DocumentNavigable();
        navigation.RegisterNavigable(navigable);
      }
    }

    /// <summary>
    /// Отменяет регистрацию поставщика драйвера.
    /// </summary>
    public virtual void Detach() {
      sqlMonitor.TraceEvent -= new MonitorEventHandler(sqlMonitor_TraceEvent);
      if (sqlMonitor != null)
        sqlMonitor.Dispose();
      // The field is cleared, so options_OptionsChanged ignores any option change that arrives
      // later.
      sqlMonitor = null;

      // TryGetService lets teardown continue when a service is already gone.
      IOptionService options = ServiceManager.TryGetService<IOptionService>();
      if (options != null)
        options.OptionsChanged -= new EventHandler<OptionsChangedEventArgs>(options_OptionsChanged);

      if (errorHandler != null) {
        IErrorReportService errorReport = ServiceManager.TryGetService<IErrorReportService>();
        if (errorReport != null)
          errorReport.RemoveErrorHandler(errorHandler);
        // Cleared so a second Detach skips the removal.
        errorHandler = null;
      }

      IProjectService projects = ServiceManager.TryGetService<IProjectService>();
      if (projects != null)
        projects.ProjectAdded -= new ProjectEventHandler(Projects_ProjectAdded);

      if (ServiceManager.Container.IsRegistered<IExplorerService>())
        ServiceManager.Container.Resolve<IExplorerService>().DataObjectCreated -= new DataObjectCreatedEventHandler(Explorer_DataObjectCreated);
    }

    /// <summary>
    /// Возвращает Com-объект, предоставляющий интерфейс доступа к вспомогательным 
    /// ресурсам модуля, например, к абстрактной фабрике редакторов Source и 
    /// абстрактной фабрике поставщиков БД.
    /// </summary>
    public virtual object GetService(Guid serviceId) {
      if (serviceId == ProviderId) {
        // Both known ids create the provider first, so they can throw. Any other id returns null.
        InternalCreateProvider();
        return this.databaseProvider;
      }
      if (serviceId == EditorFactoryId) {
        InternalCreateProvider();
        // The editor factory comes from the abstract CreateEditorFactory on every request for this
        // id.
        return CreateEditorFactory();
      }

      return null;
    }

    protected virtual ProviderErrorHandler CreateErrorHandler() {
      // The default handler is bound to this module; a subclass can return its own.
      return new ProviderErrorHandler(this);
    }


    #region IOptionProvider Members

    /// <summary>
    /// No option pages or groups are provided unless a subclass overrides these.
    /// </summary>
    public virtual IOptionPage CreateOptionPage(string id) {
      return null;
    }

    public virtual IOptionGroup CreateOptionGroup(string id) {
      return null;
    }

    #endregion

    #region IDatabaseProviderModule Members
    /// <summary>
    /// Абстрактная фабрика редакторов SQL-исходников.
    /// </summary>
    protected abstract IDocumentFactory CreateEditorFactory();

    /// <summary>
    /// Shared with subclasses; filled in by Attach if it is still null.
    /// </summary>
    protected IProductInfo productInfo;
    #endregion

    /// <summary>
    /// Возвращает монитор запросов для заданного поставщика ADO.NET.
    /// </summary>
    protected abstract IDbMonitor CreateSqlMonitor();

    /// <summary>
    /// Null after Detach; the option handler checks for this.
    /// </summary>
    IDbMonitor sqlMonitor;

    private void options_OptionsChanged(object sender, OptionsChangedEventArgs args) {
      // Only changes to the Document group switch the monitor, using its WriteToSqlLog flag.
      if (sqlMonitor != null && args.OptionGroupId == "Document") {
        sqlMonitor.IsActive = args.OptionGroup.GetValue<bool>("WriteToSqlLog");
      }
    }

    private void sqlMonitor_TraceEvent(object sender, MonitorEventArgs e) {
      IOutputService outputService = ServiceManager.TryGetService<IOutputService>();

      // Nothing is traced without an output window. The WriteToSqlLog option is also read again on
      // every event.
      if (outputService == null || outputService.Window == null)
        return;

      IOptionService services = ServiceManager.TryGetService<IOptionService>();
      if (services == null || !(bool) services.GetValue("Document", "WriteToSqlLog"))
        return;
      
      // Validity is decided before the switch, because End handling depends on whether a stack
      // exists for the connection.
      bool valid = CheckEventValidity(e.EventType, e.TracePoint, sender);

      StringBuilder message;
      IDbCommandExtension command = sender as IDbCommandExtension;
      switch (e.TracePoint) {
        case MonitorTracePoint.Start:
          // Only command starts are recorded; other Start events are dropped.
          if (e.EventType != MonitorEventType.DbCommand)
            return;

          string commandText = e.Description;

          message = new StringBuilder();
          // The leading "Execute: " is removed so only the SQL text is logged.
          if (commandText.StartsWith(ExecuteString)) {
            commandText = commandText.Remove(0, ExecuteString.Length);
          }

          if (message.Length > 0)
            message.AppendLine();
          message.Append(commandText);

          // Each parameter is added on its own tab-indented line as name: value, under a caption
          // line.
          if (command != null && command.Parameters.Count > 0) {
            message.AppendLine();
            message.AppendFormat("{0}:", GlossaryRes.Parameters);
            foreach (IDataParameter parameter in command.Parameters) {
              message.AppendLine();
              message.AppendFormat("\t{0}: {1}", parameter.ParameterName, parameter.Value);
            }
          }
          message.AppendLine();

          // A command without a connection, or a sender that is not an IDbCommandExtension, is
          // written at once with no timing.
          if (!valid) {
            WriteToOutputLog(message, outputService);
            break;
          }
          if (!events.ContainsKey(command.Connection))
            events.Add(command.Connection, new Stack<EventInfo>());
          // A stack holding more than 100 pending entries is emptied before the push, so unmatched
          // Starts cannot grow it without bound.
          if (events[command.Connection].Count > 100)
            events[command.Connection].Clear();
          // Time starts at zero and gains the durations of nested commands as they end.
          events[command.Connection].Push(new EventInfo() {
            TraceMessage = message,
            Time = 0
          });
          break;
        case MonitorTracePoint.End:
          switch (e.EventType) {
            case MonitorEventType.DbCommand:
              EventInfo info = null;
              if (valid) {
                // Pops the latest Start of the same connection; End events for a connection with
                // no stack were already marked invalid.
                info = events[command.Connection].Pop();
              }
              message = valid ? info.TraceMessage : new StringBuilder();
              // The logged time excludes nested commands. Example: duration 1.5 with 0.5 in
              // children gives 1.0.
              message.AppendFormat(ProviderSR.ExecutionTimeInSeconds, e.Duration - (valid ? info.Time : 0));
              if (valid && events[command.Connection].Count > 0) {
                // The full duration, including its own children, is added to the enclosing
                // command.
                events[command.Connection].Peek().Time += e.Duration;
              }
              // A line break is appended only when the Shell ShowEventTime option is false.
              if (!((bool) services.GetValue("Shell", "ShowEventTime")))
                message.AppendLine();

              WriteToOutputLog(message, outputService);
              message.Length = 0;
              // The connection entry is removed once its stack is empty. A later End without a
              // matching Start then counts as invalid.
              if (valid && events[command.Connection].Count == 0) {
                events.Remove(command.Connection);
              }
              break;
            case MonitorEventType.Compile:
              // Uses the message from the matching Start and adds the description only for
              // commands that are not prepared.
              message = valid ? events[command.Connection].Pop().TraceMessage : new StringBuilder();

              if (command != null && !command.IsPrepared) {
                message.Append(e.Description);
                if (!(bool) services.GetValue("Shell", "ShowEventTime"))
                  message.AppendLine();
              }

              if (message.Length > 0) {
                WriteToOutputLog(message, outputService);
                message.Length = 0;
              }

              // The whole connection entry is removed, dropping any outer pending entries as well.
              if (command != null)
                events.Remove(command.Connection);
              break;
          }
          break;
      }
    }

    private bool CheckEventValidity(MonitorEventType type, MonitorTracePoint tracePoint, object sender) {
      // Command and Compile events need a command with a connection, and End events also need a
      // stack for that connection. Every other event type is valid.
      switch (type) {
        case MonitorEventType.DbCommand:
        case MonitorEventType.Compile:
          IDbCommandExtension command = sender as IDbCommandExtension;
          if (command == null || command.Connection == null)
            return false;
          if (tracePoint == MonitorTracePoint.End && !events.ContainsKey(command.Connection))
            return false;

          break;
      }
      return true;
    }

    private static void WriteToOutputLog(StringBuilder message, IOutputService outputService) {
      // All trace output goes to the SqlLog pane.
      outputService.OutputString("SqlLog", message.ToString(), false);
    }

    /// <summary>
    /// Called from Attach before command handlers are registered.
    /// </summary>
    protected abstract void RegisterHelpKeywords();

    private void SchemaExportMenu_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      // Prefers the explorer's current connection of this provider and falls back to the
      // provider's default connection; null is passed when neither exists.
      IDataConnection connection = Container.IsRegistered<IExplorerService>() ? Container.Resolve<IExplorerService>().CurrentConnection : null;
      if ((connection == null) || (connection.Provider != ProviderId))
        connection = ServiceManager.GetService<IDataConnectionService>().GetDefaultConnection(ProviderId);

      ICommand exportCommand = ServiceManager.Commands.FindCommand("SchemaExport", "SchemaExport");
      ServiceManager.Commands.InvokeCommand(exportCommand, (connection == null) ? null : connection.ConnectionSupport);
    }

    private void SchemaExportStartPage_Update(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status, object instance) {
      Database_Update(command, ref status, instance);
    }

    private void CreateSnapshot_Invoke(Devart.Shell.ICommand command,  ref Devart.Shell.CommandStatus status, object instance) {
      // Opens the shared export form in schema snapshot mode.
      OpenSnapshotOrScriptsFolder(instance, StorageTypes.SchemaSnapshot);
    }

    protected IDataSourceExportForm CreateScriptsForm() {
      // The form is resolved through the comparison service's own container, found in the
      // container for ProviderId.
      return ServiceManager.GetContainer(ProviderId).Resolve<IComparisonService>().Container.Resolve<IDataSourceExportForm>();
    }
    
    private void CreateScriptsFolder_Invoke(Devart.Shell.ICommand command, ref Devart.Shell.CommandStatus status,  object instance) {
      // Opens the same export form in scripts folder mode.
      OpenSnapshotOrScriptsFolder(instance, StorageTypes.ScriptsFolder);
    }

    private void OpenSnapshotOrScriptsFolder(object instance, StorageTypes type) {
      string database = null;
      IDataConnection connection = null;

      // With a popup instance, the database object's Owner becomes the database and its connection
      // is used.
      if (instance != null) {
        IDbObject dbObject = PopupProviderUtils.GetDbObject(instance);
        if (dbObject != null) {
          database = dbObject.Owner;
          connection = dbObject.ConnectionSupport.DataConnection;
        }
      }
      else {
        if (ServiceManager.Container.IsRegistered<IExplorerService>()) {
          IExplorerService explorer = ServiceManager.Container.Resolve<IExplorerService>();
          if (explorer.HierarchyWindow != null) {
            IList<INode> objects = explorer.HierarchyWindow.SelectedNodes;
            IDataConnectionSupport support = null;
            // With an explorer selection, only the first node counts: its database name if it has
            // one, or else its connection support's database.
            if (objects != null && objects.Count > 0) {
              support = PopupProviderUtils.GetConnectionSupportByObject(objects[0], true);
              IDatabase db = PopupProviderUtils.GetDatabase(objects[0]);
              database = (db != null) ? db.Name : ((support != null) ? support.Database : null);
            }
            else {
              // With nothing selected, the connection support is looked up without an object.
              support = PopupProviderUtils.GetConnectionSupportByObject(null, true);
              database = (support != null) ? support.Database : null;
            }
            connection = (support != null) ? support.DataConnection : null;
          }
        }
      }

      // The form opens even when no connection or database was found; both are then passed as
      // null.
      IDataSourceExportForm window = CreateScriptsForm();
      window.InitFromDb(connection, database, type);

      // The form is registered with the window service before it is activated.
      ServiceManager.GetService<IWindowService>().RegisterWindow(window);
      window.Activate();
    }
  }
}

/*
 * Registers service factories with the service manager, keyed by interface GUID for services and
 * by pane id for tool windows. Optional services are registered only when their feature flag is
 * on. Each optional factory checks the flag again and returns null when it is off.
 * RegisterServices then builds the command bars and requests the shortcut manager.
 */
using System;

using Devart.Shell;

public partial class ShellApplication : IUserSettings, IDisposable
{
    protected override void RegisterServiceFactories()
    {
        base.RegisterServiceFactories();
        ProductShellParameters initParams = (ProductShellParameters) this.InitParameters;

        // The main form, command, command bar, document, file change, window and status bar
        // services are registered in every configuration.
        AddService(typeof(IMainForm).GUID, new ServiceFactory(CreateStudioService));
        AddService(typeof(ICommandService).GUID, new ServiceFactory(CreateCommandService));
        AddService(typeof(ICommandBarService).GUID, new ServiceFactory(CreateCommandBarService));
        AddService(typeof(IDocumentService).GUID, new ServiceFactory(CreateDocumentService));
        AddService(typeof(IFileChangeService).GUID, new ServiceFactory(CreateFileChangeService));
        AddService(typeof(IWindowService).GUID, new ServiceFactory(CreateWindowService));
        AddService(typeof(IStatusBarService).GUID, new ServiceFactory(CreateStatusBarService));
        // The Shortcuts, OutputWindow, PropertyBrowser, ErrorList, DocumentOutline and FindReplace
        // flags decide which optional keys get a factory at all.
        if (initParams.Features.Shortcuts)
            AddService(typeof(IShortcutManager).GUID, new ServiceFactory(CreateShortcutManager));
        if (initParams.Features.OutputWindow)
            AddService(typeof(IOutputService).GUID, new ServiceFactory(CreateOutputService));
        if (initParams.Features.PropertyBrowser)
            AddService(typeof(IPropertyBrowserService).GUID, new ServiceFactory(CreatePropertyBrowserService));
        if (initParams.Features.ErrorList)
            AddService(typeof(IErrorListService).GUID, new ServiceFactory(CreateErrorListService));
        // Tool window panes use PaneIds keys; the Output and Property panes share the OutputWindow
        // and PropertyBrowser flags with their services.
        if (initParams.Features.DocumentOutline)
            AddService(PaneIds.DocumentOutlineWindow, new ServiceFactory(CreateDocumentOutline));
        if (initParams.Features.OutputWindow)
            AddService(PaneIds.OutputWindow, new ServiceFactory(CreateOutputWindow));
        if (initParams.Features.PropertyBrowser)
            AddService(PaneIds.PropertyWindow, new ServiceFactory(CreatePropertyWindow));
        if (initParams.Features.ErrorList)
            AddService(PaneIds.ErrorListWindow, new ServiceFactory(CreateErrorListWindow));

        // Find and replace registers two panes under one flag.
        if (initParams.Features.FindReplace)
        {
            AddService(PaneIds.FindReplaceWindow, new ServiceFactory(CreateFindReplace));
            AddService(PaneIds.FindResultsWindow, new ServiceFactory(CreateFindResultsWindow));
        }
    }

    /// <summary>
    /// Factories like this take no arguments and only construct the service when the service
    /// manager calls them.
    /// </summary>
    private object CreateCommandBarService()
    {
        return new CommandBarService();
    }

    /// <summary>
    /// Overrides the base options service factory with ShellOptionsService.
    /// </summary>
    protected override object CreateShellOptions()
    {
        return new ShellOptionsService();
    }

    private object CreateCommandService()
    {
        return new CommandService();
    }

    private object CreateDocumentService()
    {
        return new DocumentManager();
    }

    private object CreateErrorListService()
    {
        ProductShellParameters initParams = (ProductShellParameters)this.InitParameters;
        // Repeating the flag check keeps the factory returning null if it is ever reached with the
        // feature off.
        if (initParams.Features.ErrorList)
            return new ErrorListService();
        return null;
    }

    private object CreateFileChangeService()
    {
        return new FileChangeService(ServiceManager.SyncInvoke);
    }

    /// <summary>
    /// The IMainForm factory builds the MainForm that InitGuiMode later fetches and casts back to
    /// MainForm.
    /// </summary>
    private object CreateStudioService()
    {
        return new MainForm();
    }

    private object CreateOutputService()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.OutputWindow)
            return new OutputWindowPane();
        return null;
    }

    private object CreatePropertyBrowserService()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.PropertyBrowser)
            return new PropertyBrowserService();
        return null;
    }

    private object CreateShortcutManager()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.Shortcuts)
            return new ShortcutManager();
        return null;
    }

    private object CreateStatusBarService()
    {
        return new StatusBarService();
    }

    private object CreateWindowService()
    {
        return new ShellWindowManager();
    }

    /// <summary>
    /// Document outline has no separate service here, only this pane factory.
    /// </summary>
    private object CreateDocumentOutline()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.DocumentOutline)
            return new DocumentOutlineService();
        return null;
    }

    private object CreateOutputWindow()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.OutputWindow)
            return new OutputView();
        return null;
    }

    private object CreatePropertyWindow()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.PropertyBrowser)
            return new PropertyBrowserView();
        return null;
    }

    private object CreateErrorListWindow()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.ErrorList)
            return new ErrorListView();
        return null;
    }

    /// <summary>
    /// The FindReplaceWindow factory returns a FindReplaceSettings instance, and the
    /// FindResultsWindow factory below returns FindReplaceDialog.
    /// </summary>
    private object CreateFindReplace()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.FindReplace)
            return new FindReplaceSettings();
        return null;
    }

    private object CreateFindResultsWindow()
    {
        ShellInitParameters initParams = (ShellInitParameters)this.InitParameters;
        if (initParams.Features.FindReplace)
            return new FindReplaceDialog();
        else
            return null;
    }

    /// <summary>
    /// Base services are registered before CreateCommandBars reads the command and command bar
    /// services. The final GetService result is discarded; the call only makes the shortcut
    /// manager, if registered, get created.
    /// </summary>
    public override void RegisterServices()
    {
        base.RegisterServices();
        CreateCommandBars();
        ServiceManager.GetService(typeof(IShortcutManager));
    }
}

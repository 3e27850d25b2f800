using System;
using System.Reflection;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.ZalbeLia;
using Devart.Shell;
using Devart.Shell.Utils;
using Devart.Shell.Vs;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using VsEditors;

/// <summary>
/// Forwards only the editor, VS standard 97 and VSStd2K command groups to the shell command
/// service. Any other group, or a missing command service, returns the unknown-group HRESULT so the
/// host can try other targets.
/// </summary>
internal sealed class CommandTarget : IOleCommandTarget
{
	private const int UnknownCommandGroup = unchecked((int)0x80040104);

	#region IOleCommandTarget Members

	public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, OLECMD[] prgCmds, IntPtr pCmdText)
	{
        if (guidCmdGroup != EditorGuids.CommandSetGuid
           && guidCmdGroup != Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97
           && guidCmdGroup != Microsoft.VisualStudio.VSConstants.VSStd2K
           )
		{
			return UnknownCommandGroup;
		}

        if (ServiceManager.Commands == null)
            return UnknownCommandGroup;
        else
            return ((IVsCommandService)ServiceManager.Commands).QueryStatus(ref guidCmdGroup, cCmds, prgCmds, pCmdText, null, null);
	}

	public int Exec(ref Guid guidCmdGroup, uint nCmdID, uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
	{
        if (guidCmdGroup != EditorGuids.CommandSetGuid
           && guidCmdGroup != Microsoft.VisualStudio.VSConstants.GUID_VSStandardCommandSet97
           && guidCmdGroup != Microsoft.VisualStudio.VSConstants.VSStd2K)
		{
			return UnknownCommandGroup;
		}

        if (ServiceManager.Commands == null)
            return UnknownCommandGroup;
        else
		    return ((IVsCommandService)ServiceManager.Commands).Exec(ref guidCmdGroup, nCmdID, nCmdexecopt, pvaIn, pvaOut, null, null);
    }

	#endregion
}


/// <summary>
/// Reads extension header properties by reflection through public instance getters, so no
/// compile-time reference to the header type is needed. A missing member throws from the
/// constructor, and a SystemComponent that is not a bool fails the cast.
/// </summary>
internal class ExtensionMetadata
{
	object extension;
	Type type;
	string author;
	string description;
	string name;
	bool systemComponent;

	public ExtensionMetadata(object header)
	{
		extension = header;
		type = header.GetType();

		BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;

		string authorValue = type.InvokeMember("Author", bindingFlags, null, header, null) as string;
		SetAuthor(authorValue);

		string descriptionValue = type.InvokeMember("Description", bindingFlags, null, header, null) as string;
		SetDescription(descriptionValue);

		string nameValue = type.InvokeMember("Name", bindingFlags, null, header, null) as string;
		SetName(nameValue);

		bool systemComponentValue = (bool)type.InvokeMember("SystemComponent", bindingFlags, null, header, null);
		SetSystemComponent(systemComponentValue);
	}


	public string GetAuthor()
	{
		return author;
	}


	private void SetAuthor(string value)
	{
		author = value;
	}


	public string GetDescription()
	{
		return description;
	}


	private void SetDescription(string value)
	{
		description = value;
	}


	public string GetName()
	{
		return name;
	}


	private void SetName(string value)
	{
		name = value;
	}


	public bool GetSystemComponent()
	{
		return systemComponent;
	}


	private void SetSystemComponent(bool value)
	{
		systemComponent = value;
	}
}

internal class InstalledExtension
{
	object extension;
	Type type;
    ExtensionMetadata metadata;

	string installPath;

	SummaryMode state;

	/// <summary>
	/// Built by reflection from an extension manager item. The State value is cast straight to
	/// SummaryMode, so it must be an enum value compatible with that type.
	/// </summary>
	public InstalledExtension(object extension)
	{
		this.extension = extension;
		type = extension.GetType();

		BindingFlags bindingFlags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.GetProperty;

		object obj = type.InvokeMember("Header", bindingFlags, null, extension, null);

        SetMetadata(new ExtensionMetadata(obj));

		string installPathValue = type.InvokeMember("InstallPath", bindingFlags, null, extension, null) as string;
		SetInstallPath(installPathValue);

		SummaryMode stateValue = (SummaryMode)type.InvokeMember("State", bindingFlags, null, extension, null);
		SetState(stateValue);
	}


    public ExtensionMetadata GetMetadata()
	{
		return metadata;
	}


    private void SetMetadata(ExtensionMetadata value)
	{
		metadata = value;
	}


	public string GetInstallPath()
	{
		return installPath;
	}


	private void SetInstallPath(string value)
	{
		installPath = value;
	}


	public SummaryMode GetState()
	{
		return state;
	}


	private void SetState(SummaryMode value)
	{
		state = value;
	}
}

internal class InstalledExtensionReader
{
	object extensionManager;

	public InstalledExtensionReader()
	{
		extensionManager = Devart.SytaTor.Vs.ServicesSupplier.GetService(ToolConstants.ComponentGuid316F4DE6);
	}

	private bool HasExtensionManager()
	{
		return extensionManager != null;
	}

    /// <summary>
    /// Never throws. An extension that fails to read is skipped, and any failure while listing
    /// gives whatever was collected up to that point, possibly an empty list.
    /// </summary>
    public System.Collections.Generic.IList<InstalledExtension> ReadInstalledExtensions()
	{
        System.Collections.Generic.List<InstalledExtension> list = new System.Collections.Generic.List<InstalledExtension>();
		try
		{
			if (this.HasExtensionManager())
			{
				System.Collections.IEnumerable extensions = extensionManager.GetType().InvokeMember("GetInstalledExtensions", BindingFlags.Instance | BindingFlags.Public | BindingFlags.InvokeMethod, null, this.extensionManager, null) as System.Collections.IEnumerable;

				foreach (object ext in extensions)
				{
					try
					{
						list.Add(new InstalledExtension(ext));
					}
					catch{}
				}
			}
		}
		catch{}
		return list;
	}
}

#if DE_VS_EDITOR_HOST // the completion host helper over Visual Studio's core editor: its host, VsEditors's VsZalbeLiaWindowHost, is another completion host version (left out); only the left-out IocModuleRegistration registers the helper
internal class ZalbeLiaHostHelper : ZalbeLiaWindowHostHelper, IZalbeLiaWindowMultiHostHelper
{
    private IScriptScopeProvider scriptScopeProvider;

    public ZalbeLiaHostHelper(IIocContainer container, ICodeEditor codeEditor, IZalbeLiaEnvironmentDescriptor environment, System.Windows.Forms.Control sqlEditor)
        : base(container, codeEditor, environment, sqlEditor)
    {
    }

    public ZalbeLiaHostHelper(IIocContainer container, ICodeEditor codeEditor, IZalbeLiaEnvironmentDescriptor environment)
        : base(container, codeEditor, environment, null)
    {
    }

    /// <summary>
    /// One-shot handler: it unsubscribes itself before building the adapter, so the adapter is
    /// created only once per pane even if the event fires again.
    /// </summary>
    void codeEditorHelper_EditorInitialized(object sender, System.EventArgs e)
    {
        VsCoreEditorPane pane = (VsCoreEditorPane)sender;
        pane.EditorInitialized -= new System.EventHandler(codeEditorHelper_EditorInitialized);
        CreateAdapterInternal(pane);
    }

    void CreateAdapterInternal(VsCoreEditorPane pane)
    {
        adapter = new VsZalbeLiaWindowHost(pane, scriptScopeProvider, environment);
        ServiceManager.GetService<IZalbeLiaService>().AddZalbeLiaHost(adapter, environment);
    }

    protected override IZalbeLiaEnvironmentDescriptor AdaptEnvironment(IZalbeLiaEnvironmentDescriptor environment)
    {
        IZalbeLiaEnvironmentDescriptorEx ex = environment as IZalbeLiaEnvironmentDescriptorEx;
        IIocContainer factoryContainer = ServiceManager.GetContainer(environment.FactoryId);
        if (ex != null && ((IIocContainerBuilder)factoryContainer).IsRegistered<IZalbeLiaEnvironmentDescriptor>())
            return IocContainerExtentions.Resolve<IZalbeLiaEnvironmentDescriptor>(factoryContainer, new object[] { ex });

        return base.AdaptEnvironment(environment);
    }

    /// <summary>
    /// The scope provider is stored before the adapter is built, because CreateAdapterInternal
    /// reads it. If the pane has no text view yet, creation waits for EditorInitialized.
    /// </summary>
    public override void CreateAdapter(IScriptScopeProvider scopeProvider)
    {
        VsCoreEditorPane pane = (VsCoreEditorPane)(object)codeEditor;
        if (scopeProvider == null)
        {
            // With no provider passed in, the named "ScriptScopeProvider" is resolved from the
            // container.
            scriptScopeProvider = (IScriptScopeProvider)IocContainerExtentions.Resolve<IScopeProviderFactory>(container, new object[0]).GetScopeProvider("ScriptScopeProvider");
        }
        else
        {
            scriptScopeProvider = scopeProvider;
        }
        if (VsZalbeLiaWindowHost.GetTextViewFromPane(pane) == null)
        {
            pane.EditorInitialized += new System.EventHandler(codeEditorHelper_EditorInitialized);
            return;
        }
        CreateAdapterInternal(pane);
    }

    public void InitializeWithoutEditor()
    {
        // Builds the adapter with a null pane. The host constructor then passes
        // GetTextViewFromPane(null) to its base.
        CreateAdapterInternal(null);
    }

    public void CreateAdapterHelpers(IScriptScopeProvider scopeProvider)
    {
        CreateAdapter(scopeProvider);
    }

    public bool IsHosted
    {
        get { return adapter != null; }
    }

    public void RemoveAdapterHelpers()
    {
        Dispose();
    }

    /// <summary>
    /// Removes the pending EditorInitialized handler so a pane initialized after disposal does not
    /// create an adapter.
    /// </summary>
    public override void Dispose()
    {
        VsCoreEditorPane pane = codeEditor as VsCoreEditorPane;
        if (pane != null)
            pane.EditorInitialized -= new System.EventHandler(codeEditorHelper_EditorInitialized);
        base.Dispose();
    }

    public void InsertSnippet(ICodeFragment snippet)
    {
        if (adapter != null)
            adapter.InsertSnippet(snippet);
    }
}

#endif

#if DE_EDITOR_COPIES // copies of VsEditors/SqlEditorSettings.cs and VsEditors/VsZalbeLiaWindowHost.cs (VsEditors's are the ones built; ZalbeLiaHostHelper takes VsEditors's through its using)
/// <summary>
/// Line-state numbers that NativeEditorSettings works with: 2 and 3 are the quoted-identifier
/// states, and the values in the prohibited list are the states that list excludes.
/// </summary>
internal class SqlEditorSettings : NativeEditorSettings
{
	protected override System.Collections.Generic.List<int> ProhibitedStates
	{
		get { return prohibited; }
	}

	public override int QuotedIdentifierLineState
	{
		get
		{
			return 2;
		}
	}

	public override int AnsiQuotedIdentifierLineState
	{
		get
		{
			return 3;
		}
	}

	private System.Collections.Generic.List<int> prohibited = new System.Collections.Generic.List<int>
	{
		1,
		6,
		8,
		10,
	};
}

/// <summary>
/// SQL completion host over a Visual Studio core editor pane. It subscribes to events in the
/// constructor and unsubscribes in Dispose, so the two calls must stay paired.
/// </summary>
internal class VsZalbeLiaWindowHost : ZalbeLiaWindowHost
{
	private VsCoreEditorPane editorPane;
	private IScriptScopeProvider sctSCPPrvdr;
	private IZalbeLiaEnvironmentDescriptor environment;
	private SqlEditorSettings nativeEditorSettings;
	private IVsTextView primaryView;

	internal static IVsTextView GetTextViewFromPane(VsCoreEditorPane pane)
	{
		return (IVsTextView)VsHelper.GetUserData(pane, typeof(IVsTextView).GUID);
	}

	private IntPtr windowHandle = IntPtr.Zero;

	public VsZalbeLiaWindowHost(VsCoreEditorPane pane, IScriptScopeProvider sctSCPPrvdr, IZalbeLiaEnvironmentDescriptor environment)
        : base((EnvDTE80.DTE2)ServiceManager.Globals[ToolConstants.EnvDteObjectKey], GetTextViewFromPane(pane))
	{
		editorPane = pane;
		this.environment = environment;
		RegisterTargetProvider(sctSCPPrvdr);
		SubscribeToEvents(true);
	}

	private IVsTextView GetPrimaryView()
	{
		if (primaryView == null)
			primaryView = (IVsTextView)VsHelper.GetUserData(editorPane, typeof(IVsTextView).GUID);
		return primaryView;
	}

	protected override IZalbeLiaEnvironmentDescriptor Environment
	{
		get { return environment; }
	}

	protected override NativeEditorSettings EditorSettings
	{
		get
		{
			if (nativeEditorSettings == null)
				nativeEditorSettings = new SqlEditorSettings();

			return nativeEditorSettings;
		}
	}

	/// <summary>
	/// The handle is looked up once and cached. Zero counts as "not yet read", so a zero result is
	/// looked up again on every access.
	/// </summary>
	public override IntPtr Handle
	{
		get
		{
			if (windowHandle == IntPtr.Zero)
				windowHandle = (IntPtr)VsHelper.GetUserData(editorPane, ToolConstants.ComponentGuid2A69E870);

			return windowHandle;
		}
	}

	public override object Control
	{
		get
		{
			return editorPane.GetProperty("WpfTextView");
		}
	}

	/// <summary>
	/// Reports EditorKind.Ssms whenever the pane exposes a WPF text view, and the base kind
	/// otherwise.
	/// </summary>
	public override EditorKind Kind
	{
		get
		{
			if (editorPane.GetProperty("WpfTextView") == null)
				return base.Kind;
			return EditorKind.Ssms;
		}
	}

	/// <summary>
	/// The target provider is registered only when the pane has a source. Without one, the scope
	/// provider is not stored either.
	/// </summary>
	private void RegisterTargetProvider(IScriptScopeProvider sctSCPPrvdr)
	{
		if (editorPane != null && editorPane.Source != null)
		{
			this.sctSCPPrvdr = sctSCPPrvdr;
			(editorPane.Source as Devart.SytaTor.LanguageService.Source).RegisterTargetProvider(new Devart.SytaTor.LanguageService.ScriptTargetProvider(sctSCPPrvdr));
		}
	}

	private void ParseWindow(System.Drawing.Point location)
	{
		if (ServiceManager.GetService<IZalbeLiaService>().Enabled)
            ((IDbSource)editorPane.Source).ParseWindow(location, 50000, 10000);
	}

	protected override ITextHighlighter CreateHighlighter()
	{
		return new VsTextHighlighter(this, GetPrimaryView(), (EnvDTE80.DTE2)ServiceManager.Globals[ToolConstants.EnvDteObjectKey]);
	}

    /// <summary>
    /// The window is parsed first, only when completion is enabled, so that GetText works on
    /// up-to-date parse results.
    /// </summary>
    public override string GetTextToPrompt(System.Drawing.Point location, bool cutTextToLocation, out TextSpan textRange)
    {
        textRange = null;
        ParseWindow(location);
        return ((IDbSource)editorPane.Source).GetText(location, TextAction.GetText, cutTextToLocation, out textRange);
    }

	public override void Dispose()
	{
		SubscribeToEvents(false);
		base.Dispose();
	}
}

#endif

#if DE_VIEW_COMMANDS // another copy of 039's global DocumentViewCommands (built; the same handlers as ActivateView and UpdateViewCommandStatus)
internal class DocumentViewCommands
{
	public static void ActivateDocumentView(ICommand command, ref CommandStatus status)
	{
	    IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
	    if (window != null)
	    {
	        IDocumentView view = window.Document.Views[command.Name];
	        if (view != null)
	            window.ActiveView = view;

	        status = CommandStatus.Default;
	    }
	}

	public static void UpdateDocumentViewStatus(ICommand command, ref CommandStatus status)
	{
		command.Checked = command.Enabled = command.Visible = false;

		IDocumentWindow window = ServiceManager.Windows.ActiveWindow as IDocumentWindow;
	    if (window != null)
	    {
	        IDocument document = window.Document;

	        if (document.Views.Count > 1)
	        {
	            IDocumentView view = document.Views[command.Name];
	            if (view != null)
	            {
	                command.Visible = view.Visible || view.CanShowWhenHidden;

	                if (command.Visible)
	                {
	                    command.Enabled = command.Visible = true;
	                    command.Checked = window.ActiveView == view;
	                    command.Text = view.Caption;
	                }
	            }
	        }
	    }

        status = CommandStatus.Default;
	}
}
#endif

internal class DatabaseProviderRegistry : DatabaseProviderList
{
    protected override DatabaseProviderInfo CreateProviderInfo(System.IO.Stream stream)
    {
        VsDatabaseProviderInfo providerInfo = new VsDatabaseProviderInfo(stream);
        providerInfo.Initialized += new System.EventHandler(providerInfo_Initialized);
        return providerInfo;
    }

	public void SetProviderException(Guid guid, Exception exception)
	{
		((VsDatabaseProviderInfo)this[guid]).SetLoadException(exception);
	}

	public void SetProviderFactory(Guid guid, IDatabaseProviderObjectFactory factory)
	{
		((VsDatabaseProviderInfo)this[guid]).SetFactory(factory);
	}

	public void SetProviderObject(Guid guid, object package)
	{
		((VsDatabaseProviderInfo)this[guid]).SetUserData(package);
	}

    private void ThrowProviderInfoErrors(VsDatabaseProviderInfo providerInfo, bool showDialog)
    {
        // With showDialog, an OperationAbortedException is rethrown as it is. Any other load
        // exception is wrapped in a MessageException naming the provider. A null exception throws
        // nothing.
        if ((providerInfo.GetLoadException() is OperationAbortedException) && showDialog)
            throw providerInfo.GetLoadException();
        else if (providerInfo.GetLoadException() != null && !(providerInfo.GetLoadException() is OperationAbortedException))
            throw new MessageException(String.Format("Failed to load database provider for {0}.", providerInfo.DisplayName), providerInfo.GetLoadException());
    }

    /// <summary>
    /// Runs when a provider finishes initializing. Load errors already recorded are rethrown first.
    /// If a package object is set, a usable factory returns at once; otherwise the package shows
    /// its load error before rethrowing.
    /// </summary>
    void providerInfo_Initialized(object sender, System.EventArgs e)
    {
        IDatabaseProvider provider = (IDatabaseProvider)sender;
        VsDatabaseProviderInfo providerInfo = this[provider.Guid] as VsDatabaseProviderInfo;
        if (providerInfo == null)
            throw new System.InvalidOperationException("Package database provider is not VsDatabaseProviderInfo");

        ThrowProviderInfoErrors(providerInfo, false);

        if (providerInfo.GetUserData() != null)
        {
            if (providerInfo.GetLoadException() == null && providerInfo.GetFactory() != null)
                return;

            IVsDatabasePackage package = providerInfo.GetUserData() as IVsDatabasePackage;
            if (package != null)
                package.ShowLoadError(true);

            ThrowProviderInfoErrors(providerInfo, true);
        }

        // Looks up the factory as a service keyed by the provider Guid. A null result is turned
        // into OperationAbortedException so it is recorded like any other load failure.
        try
        {
            IVsServiceProvider site = (IVsServiceProvider)ServiceManager.Globals[ToolConstants.ServiceProviderKey];
            providerInfo.SetFactory((IDatabaseProviderObjectFactory)site.GetService(provider.Guid));
            if (providerInfo.GetFactory() == null)
                throw new OperationAbortedException();
        }
        catch (System.Exception exception)
        {
            // The failure is recorded on the info before rethrowing, so the provider keeps
            // reporting it. A non-abort error surfaces here as a MessageException; an abort is
            // rethrown by the throw below.
            providerInfo.SetFactory(null);
            providerInfo.SetLoadException(exception);
            Tracer.WriteException(exception);

            ThrowProviderInfoErrors(providerInfo, true);

            throw;
        }
        ThrowProviderInfoErrors(providerInfo, true);
    }

    private class VsDatabaseProviderInfo : DatabaseProviderInfo
    {
		private DatabaseProvider provider;
		private IDatabaseProviderObjectFactory objectFactory;
		private System.Exception loadException;
		private object package;

		public VsDatabaseProviderInfo(System.IO.Stream stream)
			: base(stream)
		{
		}

		public VsDatabaseProviderInfo(IIocContainer container)
			: base(container)
		{
		}

		public System.Exception GetLoadException()
		{
			return loadException;
		}

		/// <summary>
		/// Each setter pushes its value to the provider right away, once the provider exists.
		/// </summary>
		public void SetLoadException(System.Exception value)
		{
			loadException = value;
			UpdateProvider();
		}

		public IDatabaseProviderObjectFactory GetFactory()
		{
			return objectFactory;
		}

		public void SetFactory(IDatabaseProviderObjectFactory value)
		{
			objectFactory = value;
			UpdateProvider();
		}

		public object GetUserData()
		{
			return package;
		}

		public void SetUserData(object value)
		{
			package = value;
		}

		/// <summary>
		/// The provider is created on first use and then receives the factory and exception already
		/// stored, so values set before creation are not lost.
		/// </summary>
		protected override IDatabaseProvider GetProvider()
		{
			if (provider == null)
			{
				provider = (DatabaseProvider)base.GetProvider();
				UpdateProvider();
			}

			return provider;
		}

		private void UpdateProvider()
		{
			if (provider != null)
			{
				provider.SetFactory(objectFactory);
				provider.SetLoadException(loadException);
			}
		}
    }
}

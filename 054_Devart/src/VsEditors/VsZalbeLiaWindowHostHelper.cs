/*
 * Attaches a VsZalbeLiaWindowHost to a Visual Studio core editor pane for the ZalbeLia window host
 * helper base. CreateAdapter chooses the scope provider. It then builds the host at once if the
 * pane already has a text view, or waits for the pane's EditorInitialized event and builds it
 * there. The built host is stored in the base's adapter field and registered with the ZalbeLia
 * service. Snippet insertion goes through that host once it exists.
 */
using System;
using System.Windows.Forms;
using Devart.SytaTor;
using Devart.SytaTor.DeclarationRepository;
using Devart.SytaTor.Vs;
using Devart.Shell;
using Devart.Shell.Vs;

namespace VsEditors
{
    internal class VsZalbeLiaWindowHostHelper : ZalbeLiaWindowHostHelper, IZalbeLiaWindowMultiHostHelper, IDisposable, ICodeSnippetTarget
    {
        /// <summary>
        /// Chosen in CreateAdapter and read later by CreateHost, possibly from the
        /// EditorInitialized handler.
        /// </summary>
        private IScriptScopeProvider scopeProvider;

        public VsZalbeLiaWindowHostHelper(IIocContainer container, ICodeEditor editor, IZalbeLiaEnvironmentDescriptor environment, Control control)
          : base(container, editor, environment, control)
        {
        }

        public VsZalbeLiaWindowHostHelper(IIocContainer container, ICodeEditor editor, IZalbeLiaEnvironmentDescriptor environment)
          : base(container, editor, environment, (Control) null)
        {
        }

        private void OnEditorInitialized(object sender, EventArgs e)
        {
            VsCoreEditorPane editorPane = (VsCoreEditorPane) sender;
            // Unsubscribes first, so one subscription builds the host only once.
            editorPane.EditorInitialized -= new EventHandler(this.OnEditorInitialized);
            this.CreateHost(editorPane);
        }

        /// <summary>
        /// Every call builds and registers a new host. Calling CreateAdapter again registers
        /// another one.
        /// </summary>
        private void CreateHost(VsCoreEditorPane editorPane)
        {
            this.adapter = (IZalbeLiaWindowHost) new VsZalbeLiaWindowHost(editorPane, this.scopeProvider, this.environment);
            ServiceManager.GetService<IZalbeLiaService>().AddZalbeLiaHost(this.adapter, this.environment);
        }

        protected override IZalbeLiaEnvironmentDescriptor AdaptEnvironment(
          IZalbeLiaEnvironmentDescriptor descriptor)
        {
            IZalbeLiaEnvironmentDescriptorEx descriptorEx = descriptor as IZalbeLiaEnvironmentDescriptorEx;
            IIocContainer factoryContainer = ServiceManager.GetContainer(descriptor.FactoryId);
            // Uses the factory container's own descriptor registration, resolved with the extended
            // descriptor as argument. This happens only when the descriptor is extended and that
            // container has a registration; otherwise the base adaptation runs.
            if (descriptorEx != null && factoryContainer.IsRegistered<IZalbeLiaEnvironmentDescriptor>())
                return factoryContainer.Resolve<IZalbeLiaEnvironmentDescriptor>((object) descriptorEx);
            return base.AdaptEnvironment(descriptor);
        }

        public override void CreateAdapter(IScriptScopeProvider provider)
        {
            // The code editor must be a VsCoreEditorPane, or this cast throws
            // InvalidCastException.
            VsCoreEditorPane editorPane = (VsCoreEditorPane) this.codeEditor;
            // Without a provider, the "ScriptScopeProvider" scope provider is resolved from the
            // container's factory.
            if (provider == null)
                this.scopeProvider = (IScriptScopeProvider) this.container.Resolve<IScopeProviderFactory>().GetScopeProvider("ScriptScopeProvider");
            else
                this.scopeProvider = provider;
            // A missing text view means the pane's editor has not initialized yet, so host
            // creation is deferred to its EditorInitialized event.
            if (VsZalbeLiaWindowHost.GetTextView(editorPane) == null)
                editorPane.EditorInitialized += new EventHandler(this.OnEditorInitialized);
            else
                this.CreateHost(editorPane);
        }

        public void ClearShadowAdapters()
        {
        }

        /// <summary>
        /// Delegates to CreateAdapter, so each call creates and registers another host.
        /// </summary>
        public void CreateAdapterHelpers(IScriptScopeProvider provider)
        {
            this.CreateAdapter(provider);
        }

        public override void Dispose()
        {
            if (this.codeEditor is VsCoreEditorPane editorPane)
                editorPane.EditorInitialized -= new EventHandler(this.OnEditorInitialized);
            base.Dispose();
        }

        public void InsertSnippet(ICodeFragment snippet)
        {
            // A snippet arriving before the host is built is silently ignored.
            if (this.adapter == null)
                return;
            this.adapter.InsertSnippet(snippet);
        }
    }
}

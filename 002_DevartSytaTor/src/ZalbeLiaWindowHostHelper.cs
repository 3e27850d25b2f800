/*
 * Manages one editor's completion adapter from creation to disposal. CreateAdapter builds a
 * ZalbeLiaWindowHostAdapter, registers it with IZalbeLiaService under the environment, and, when
 * NeedRegisterTargets is set, registers a script target provider on the editor's database source.
 * Dispose reverses this by unregistering the provider and then removing and disposing the adapter.
 */
using System;
using Devart.SytaTor.LanguageService;
using Devart.Shell;
using Devart.Shell.LanguageService;

namespace Devart.SytaTor
{
    public class ZalbeLiaWindowHostHelper : IZalbeLiaWindowHostHelper
    {
        protected IZalbeLiaWindowHost adapter;
        protected IIocContainer container;
        protected ICodeEditor codeEditor;
        protected IZalbeLiaEnvironmentDescriptor environment;
        private System.Windows.Forms.Control nativeEditor;
        private ScriptTargetProvider targetProvider;

        public ZalbeLiaWindowHostHelper(IIocContainer container, ICodeEditor editor, IZalbeLiaEnvironmentDescriptor environment, System.Windows.Forms.Control nativeEditor)
        {
            this.container = container;
            this.codeEditor = editor;
            this.environment = AdaptEnvironment(environment);
            this.nativeEditor = nativeEditor;
            // Defaults to true; setting it false before CreateAdapter skips registering the target
            // provider.
            this.NeedRegisterTargets = true;
        }

        public bool NeedRegisterTargets
        {
            get;
            set;
        }

        /// <summary>
        /// Called from the base constructor, so an override runs before a subclass's own
        /// constructor body and cannot rely on fields that body sets.
        /// </summary>
        protected virtual IZalbeLiaEnvironmentDescriptor AdaptEnvironment(IZalbeLiaEnvironmentDescriptor environment)
        {
            return environment;
        }

        /// <summary>
        /// When the service is unavailable, the adapter is neither removed nor disposed.
        /// </summary>
        private void RemoveAdapter(IZalbeLiaWindowHost adapter)
        {
            IZalbeLiaService zalbeLiaService = ServiceManager.GetService<IZalbeLiaService>();
            if (zalbeLiaService != null)
            {
                zalbeLiaService.RemoveZalbeLiaHost(adapter);

                IDisposable disposable = adapter as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
        }

        private void RegisterTargetsProvider(IScriptScopeProvider scopeProvider)
        {
            if (NeedRegisterTargets)
            {
                // Builds the provider from the scope provider when one is given, otherwise from
                // the container.
                targetProvider = scopeProvider == null
                    ? new ScriptTargetProvider(container)
                    : new ScriptTargetProvider(scopeProvider);
                ((IDbSource)codeEditor.Source).RegisterTargetProvider(targetProvider);
            }
        }

        private void UnregisterTargetsProvider()
        {
            // Unregisters only when a provider was created; the field keeps its value afterwards.
            if (this.targetProvider != null)
            {
                ((IDbSource)codeEditor.Source).UnregisterTargetProvider(targetProvider);
            }
        }

        public IZalbeLiaWindowHost Adapter
        {
            get
            {
                return this.adapter;
            }
        }

        public virtual void CreateAdapter(IScriptScopeProvider scopeProvider)
        {
            this.adapter = new ZalbeLiaWindowHostAdapter(container, codeEditor, this.nativeEditor);
            // The service is used without a null check, so CreateAdapter requires IZalbeLiaService
            // to be registered.
            ServiceManager.GetService<IZalbeLiaService>().AddZalbeLiaHost(this.adapter, environment);
            this.RegisterTargetsProvider(scopeProvider);
        }

        public virtual void Dispose()
        {
            this.UnregisterTargetsProvider();
            if (adapter != null)
            {
                this.RemoveAdapter(adapter);
                adapter = null;
            }
        }
    }
}

/*
 * Connects a Visual Studio project to the language service by finding its script files and parsing
 * each one against a shared project scope. The constructor builds server information, resolves the
 * scope provider for the project's full name, and subscribes to hierarchy events if the solution
 * resolves the project. Parse walks ProjectItems recursively. ParseItem records each file with the
 * tracker, parses its full text from disk, then unregisters the provider. Any item added to the
 * hierarchy reparses the whole project, and RaiseRenamed rebuilds server information and reparses
 * before raising Renamed.
 */
namespace oE98CoimHpEoII3iul2 {
    using System;
    using System.Collections.Generic;
    using System.Runtime.CompilerServices;
    using Devart.SytaTor;
    using Devart.SytaTor.DeclarationRepository;
    using Devart.SytaTor.Integration;
    using Devart.SytaTor.Integration.Interfaces;
    using Devart.SytaTor.LanguageService;
    using Devart.SytaTor.Utils;
    using Devart.Shell;
    using Devart.Shell.LanguageService;
    using EnvDTE;
    using Microsoft.VisualStudio.Shell.Interop;

    internal class SsdtProject : ISSDTProject, IVsHierarchyEvents, IDisposable {
        readonly Project project;
        readonly IIocContainer container;
        readonly ILanguageService languageService;
        readonly IProjectScopeProvider scopeProvider;
        readonly ProjectItemTracker itemTracker;
        /// <summary>
        /// Caches one target provider per file path, reused across parses. All of them wrap the
        /// same scopeProvider.
        /// </summary>
        readonly Dictionary<string, ISyntaxTargetProvider> targetProviders;
        IVsHierarchy hierarchy;
        /// <summary>
        /// Holds the cookie from AdviseHierarchyEvents. A value of 0 means not subscribed, which
        /// Dispose checks.
        /// </summary>
        uint cookie;
        bool disposed;
        IServerInformation information;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public SsdtProject(IIocContainer container, ProjectItemTracker tracker, Project project) {
            this.project = project;
            this.container = container;
            itemTracker = tracker;
            Information = new ServerInfo(project, yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(20390));
            targetProviders = new Dictionary<string, ISyntaxTargetProvider>();
            languageService = ServiceManager.GetService<ILanguageService>();
            IScopeProviderFactory factory = container.Resolve<IScopeProviderFactory>();
            // Moniker reads project.FullName, so project must already be assigned, which happens
            // above.
            ProjectScopeSettings settings = new ProjectScopeSettings(Moniker);
            // The result must implement IProjectScopeProvider. GetTargetProvider also casts it to
            // IScriptScopeProvider and throws InvalidCastException if it does not implement that.
            scopeProvider = (IProjectScopeProvider) factory.GetScopeProvider(yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(20400), settings);
            IVsHierarchy projectHierarchy;
            int ret = ServiceManager.GetService<IIntegratedServiceProvider>().GetService<IVsSolution>().GetProjectOfUniqueName(Moniker, out projectHierarchy);
            // 0 is S_OK. On failure, hierarchy stays null and cookie stays 0, so no events arrive
            // and Dispose skips unadvising.
            if (ret == 0) {
                hierarchy = projectHierarchy;
                projectHierarchy.AdviseHierarchyEvents(this, out cookie);
            }
        }


        public string Moniker {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return project.FullName; }
        }

        public IServerInformation Information {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return information; }
            [MethodImpl(MethodImplOptions.NoInlining)]
            private set { information = value; }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ISyntaxTargetProvider GetTargetProvider(string fileName) {
            ISyntaxTargetProvider provider;
            // The first call for a path creates and caches a provider, and later calls return that
            // same instance. The default string comparer is case-sensitive, so paths that differ
            // only in case get separate providers.
            if (targetProviders.TryGetValue(fileName, out provider)) {
                return provider;
            }
            provider = new ScriptTargetProvider((IScriptScopeProvider) scopeProvider);
            targetProviders.Add(fileName, provider);
            return provider;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parse() {
            ParseItems(project.ProjectItems);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddProjectItem(ProjectItem item) {
            // The tracker receives every added item, script or not. A parsed script file reaches
            // qRII4aCWZU a second time inside ParseItem.
            itemTracker.qRII4aCWZU(item);
            Parse(item);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Parse(ProjectItem item) {
            if ((item != null) && IsPhysicalFile(item) && IsScriptFile(item) ) {
                ParseItem(item);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ResetScope(string name) {
            scopeProvider.Reset(name);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal void RaiseRenamed(string name) {
            // Rebuilt the same way as in the constructor, so sources parsed afterward get fresh
            // server information.
            Information = new ServerInfo(project, yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(20390));
            Parse();
            // Renamed fires only after the reparse has finished.
            Renamed?.Invoke(this, new EventArgs<string>(name));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseItems(ProjectItems items) {
            foreach (ProjectItem item in items) {
                if (IsPhysicalFile(item) && IsScriptFile(item)) {
                    ParseItem(item);
                } else if ((item.ProjectItems != null) && (item.ProjectItems.Count > 0)) {
                    ParseItems(item.ProjectItems);
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsPhysicalFile(ProjectItem item) {
            // Compares the item's Kind GUID with the constant lHWHds2L5. new Guid throws
            // FormatException if Kind is not GUID text.
            return new Guid(item.Kind) == oJqtQA5vqJQy7h5OTG.ProjectKinds.lHWHds2L5;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private bool IsScriptFile(ProjectItem item) {
            // Single-argument EndsWith is a case-sensitive, culture-sensitive comparison.
            return item.Name.EndsWith(yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(20444));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void ParseItem(ProjectItem item) {
            itemTracker.qRII4aCWZU(item);
            IDbSource source = (IDbSource) languageService.CreateSource();
            // This path serves as the source moniker, the provider cache key and the file read by
            // FileBuffer.
            string fileName = (string) item.Properties.Item(yGn9YsdwiKIxiFqfnSF.StringTable.i3yQAh4PHy(20456)).Value;
            ISyntaxTargetProvider provider = GetTargetProvider(fileName);
            // Every parsed source shares the current Information instance.
            source.ServerInformation = Information;
            ((ICodeSource) source).Moniker = fileName;
            source.RegisterTargetProvider(provider);
            try {
                ((ICodeSource) source).TextBuffer = new FileBuffer(fileName, null);
                source.Parse(new ParseOptions(ParseRequest.FullText), null);
            } finally {
                // The provider stays registered only for this parse and is removed even if reading
                // or parsing throws.
                source.UnregisterTargetProvider(provider);
            }
        }


        public event EventHandler <EventArgs<string>> Renamed;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int OnItemAdded(uint itemidParent, uint itemidSiblingPrev, uint itemidAdded) {
            // Adding any single item reparses every script file in the project.
            Parse();
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int OnItemsAppended(uint itemidParent) {
            // The remaining hierarchy notifications return 0 (S_OK) and are otherwise ignored.
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int OnItemDeleted(uint itemid) {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int OnPropertyChanged(uint itemid, int propid, uint flags) {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int OnInvalidateItems(uint itemidParent) {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int OnInvalidateIcon(IntPtr icon) {
            return 0;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            // The disposed flag turns repeat calls, including the finalizer's, into no-ops.
            // Resetting cookie records that the subscription is gone.
            if (!disposed && (cookie != 0)) {
                hierarchy.UnadviseHierarchyEvents(cookie);
                cookie = 0;
            }
            disposed = true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        ~SsdtProject() {
            Dispose();
        }
    }
}

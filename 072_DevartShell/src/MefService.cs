/*
 * Finds MEF exports in the assemblies named by a configuration file, writes them to a cache stream
 * and reads them back, so the shell can look exports up by contract without composing the
 * assemblies each time. SaveToCache reads the container id from the config and calls
 * ExploreMefAssemblies. That method first lets MefServiceExplorer read the assemblies already
 * loaded in this domain, then has a second explorer in a temporary AppDomain load and read the
 * rest, and merges both results. LoadFromCache rebuilds the same contract-keyed dictionary from
 * the stream, and GetExports filters one contract's entries by feature availability.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using Devart.Shell.Common;
using System.Reflection;
using System.Security.Policy;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System.Diagnostics;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;

namespace Devart.Shell
{
    /// <summary>
    /// The exports field is filled only by LoadFromCache or SaveToCache, so one of them must run
    /// before GetExports.
    /// </summary>
    [Serializable]
    internal class MefService: IMefService, ICacheable
    {
        /// <summary>
        /// One export as the cache stores it; it is serializable so the dictionaries built in the
        /// explorer domain can be copied back to this one.
        /// </summary>
        [Serializable]
        [DebuggerDisplay("{Type}")]
        private class ExportDefinition : IExportDefinition
        {

            /// <summary>
            /// Properties starts empty so ExploreAssembly and LoadFromCache can add entries without
            /// a null check.
            /// </summary>
            public ExportDefinition()
            {
                this.Properties = new Dictionary<string, object>();
            }

                #region Properties
        
            public System.Guid ContainerId
            {
                get;
                set;
            }
        
            public string Contract
            {
                get;
                set;
            }
        
            public string Type
            {
                get;
                set;
            }
        
            public string Assembly
            {
                get;
                set;
            }
        
            public IDictionary<string, object> Properties
            {
                get;
                set;
            }
        
            public string CodeBase
            {
                get;
                set;
            }
        
                #endregion Properties


                #region Public methods

            /// <summary>
            /// A missing key gives default(TValue); a stored value of another type throws
            /// InvalidCastException on the cast, e.g. an int read with TValue string.
            /// </summary>
            public TValue GetProperty<TValue>(string name)
            {
                object value;
                if (this.Properties.TryGetValue(name, out value))
                    return (TValue)value;
                return default(TValue);
            }

                #endregion Public methods

        }

        /// <summary>
        /// Derives from MarshalByRefObject so that a copy created in another AppDomain is called
        /// through a proxy and its serializable results are copied back.
        /// </summary>
        private class MefServiceExplorer : MarshalByRefObject
        {
            public MefServiceExplorer()
            {
            }

            /// <summary>
            /// Works on the assemblies already loaded in this domain and removes each one it has
            /// explored from the caller's list, so only the rest are left for ExploreAssemblies in
            /// the other domain.
            /// </summary>
            public Dictionary<string, List<ExportDefinition>> ExploreAssembliesLocal(List<string> assemblies, System.Guid containerId)
            {
                var result = new Dictionary<string, List<ExportDefinition>>(assemblies.Count);

                for (int i = 0; i < assemblies.Count; i++)
                {
                    string name = assemblies[i];
                    Assembly assembly = FindLoadedAssembly(name);

                    if (assembly != null)
                    {
                        try
                        {
                            // If exploring throws, the name is not removed and the other domain
                            // tries it again.
                            if (!ExploreAssembly(result, assembly, containerId))
                                Tracer.WriteErrorLine(string.Format("Assembly has no MEF components: {0}.\r\nRemove it from MEF assmblies!", assembly.FullName));

                            assemblies.Remove(name);
                            // Steps the index back after the removal so the item that moved into
                            // this slot is not skipped: with [A, B, C] and A found at 0, the list
                            // becomes [B, C] and B is read next at 0.
                            i--;
                        }
                        catch (Exception exception)
                        {
                            Tracer.WriteException(exception);
                        }
                    }
                }
                return result;
            }

            /// <summary>
            /// A name matches an assembly's simple name, or the file name of its CodeBase ignoring
            /// case, so both "Foo" and "foo.dll" find Foo.dll; null if nothing matches.
            /// </summary>
            private Assembly FindLoadedAssembly(string name)
            {
                foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                {
                    // Dynamic assemblies have no CodeBase to compare; reading it on one throws.
                    if (assembly.IsDynamic)
                        continue;

                    if (assembly.GetName().Name == name)
                        return assembly;

                    if (string.Compare(Path.GetFileName(assembly.CodeBase), name, StringComparison.InvariantCultureIgnoreCase) == 0)
                        return assembly;
                }
                return null;
            }

            /// <summary>
            /// Called on the remote explorer right after it is created, before ExploreAssemblies,
            /// so that exploration logs with the caller's Tracer state.
            /// </summary>
            public void ConfigureTracer(MarshalByRefObject state)
            {
                Tracer.Configure(state);
            }

            /// <summary>
            /// The assembly's parts; where some of its types cannot load (under Mono: the WPF windows, whose
            /// PresentationFramework it lacks), the exported types among those that do (a type whose members name a missing assembly is left out).
            /// </summary>
            private static ComposablePartCatalog LoadableCatalog(Assembly assembly)
            {
                try
                {
                    // GetTypes throws ReflectionTypeLoadException when any type fails to load; its
                    // Types array then holds null for each of those.
                    assembly.GetTypes();
                    return new AssemblyCatalog(assembly);
                }
                catch (ReflectionTypeLoadException exception)
                {
                    Tracer.WriteException(exception);
                    // Only types marked with an ExportAttribute (inherited ones included) on the
                    // type itself are kept, so a type whose exports are only on its members is
                    // lost in this fallback.
                    return new TypeCatalog(exception.Types.Where(type => type != null && type.IsDefined(typeof(ExportAttribute), true) && LoadsAsPart(type)));
                }
            }

            /// <summary>
            /// True when a catalog of the type yields at least one part; a type or file load
            /// failure means false, and any other exception propagates.
            /// </summary>
            private static bool LoadsAsPart(Type type)
            {
                try
                {
                    return new TypeCatalog(type).Parts.Any();
                }
                catch (Exception exception) when (exception is TypeLoadException || exception is FileNotFoundException)
                {
                    return false;
                }
            }

            /// <summary>
            /// Runs in the temporary domain and loads each name with Assembly.Load; a name that
            /// fails to load or explore is logged and skipped.
            /// </summary>
            public Dictionary<string, List<ExportDefinition>> ExploreAssemblies(List<string> assemblies, System.Guid containerId)
            {
                var result = new Dictionary<string, List<ExportDefinition>>(assemblies.Count);

                foreach (string name in assemblies)
                {
                    Assembly assembly = null;
                    try
                    {
                        assembly = Assembly.Load(name);
                        if (!ExploreAssembly(result, assembly, containerId))
                            Tracer.WriteErrorLine(string.Format("Assembly has no MEF components: {0}.\r\nRemove it from MEF assmblies!", assembly.FullName));
                    }
                    catch (Exception exception)
                    {
                        Tracer.WriteException(exception);
                    }
                }
                return result;
            }

            /// <summary>
            /// Opens the given file as an exe configuration, whatever its name, so callers can read
            /// its appSettings and custom sections.
            /// </summary>
            public static System.Configuration.Configuration OpenConfiguration(string configFile)
            {
                var fileMap = new ExeConfigurationFileMap() { ExeConfigFilename = configFile };
                return ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            }

            /// <summary>
            /// Adds each export of the assembly to the contract-keyed dictionary and returns
            /// whether there was at least one.
            /// </summary>
            private bool ExploreAssembly(Dictionary<string, List<ExportDefinition>> exports, Assembly assembly, System.Guid containerId)
            {
                Tracer.WriteInfoLine("MEF Explore: " + assembly.FullName);

                bool hasExports = false;
                var container = new CompositionContainer(LoadableCatalog(assembly),
                    CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);

                foreach (ComposablePartDefinition part in container.Catalog)
                {
                    var element = part as ICompositionElement;
                    if (element == null)
                        continue;

                    // Parts from a TypeCatalog have no AssemblyCatalog origin, so the explored
                    // assembly is used instead.
                    Assembly origin = (element.Origin as AssemblyCatalog)?.Assembly ?? assembly;

                    foreach (System.ComponentModel.Composition.Primitives.ExportDefinition export in part.ExportDefinitions)
                    {
                        hasExports = true;

                        // Type joins the part's display name and the assembly's full name, e.g.
                        // "Ns.Part" and "Lib, Version=..." give "Ns.Part, Lib, Version=...".
                        var exportDefinition = new ExportDefinition()
                        {
                            ContainerId = containerId,
                            Contract = export.ContractName,
                            CodeBase = origin.CodeBase,
                            Assembly = origin.FullName,
                            Type = element.DisplayName + ", " + origin.FullName
                        };

                        foreach (var pair in export.Metadata)
                        {
                            // Type values are stored as assembly-qualified name strings so the
                            // cache can write them with its string code; values other than int,
                            // bool or string that are kept here make SaveToCache throw.
                            if (pair.Value is Type)
                                exportDefinition.Properties.Add(pair.Key, ((Type)pair.Value).AssemblyQualifiedName);
                            // A list (the editor exports of the Visual Studio parts built into the same assembly:
                            // content types, drop formats) has no type code in the cache, and the shell reads none.
                            else if (!(pair.Value is Array))
                                exportDefinition.Properties.Add(pair.Key, pair.Value);
                        }

                        // The list is keyed by the contract name, which is the key GetExports and
                        // LoadFromCache use too.
                        List<ExportDefinition> list;
                        if (exports.TryGetValue(exportDefinition.Contract, out list))
                            list.Add(exportDefinition);
                        else
                        {
                            list = new List<ExportDefinition>(5);
                            list.Add(exportDefinition);
                            exports.Add(exportDefinition.Contract, list);
                        }
                    }
                }

                container.Dispose();
                return hasExports;
            }
        }

        /// <summary>
        /// Contract name to the exports with that contract.
        /// </summary>
        private Dictionary<string,List<ExportDefinition>> exports;
        /// <summary>
        /// Path of the configuration file that holds the "id" setting and the "mefModules" section.
        /// </summary>
        private string config;
        private System.Guid id;
        /// <summary>
        /// The name of the last assembly the resolve handler was asked for.
        /// </summary>
        private string resolvingAssembly;

        #region Constructor

        /// <summary>
        /// Uses the product assembly's location plus ".config", e.g. Product.dll gives
        /// Product.dll.config.
        /// </summary>
        public MefService()
        {
            this.config = ServiceManager.Shell.ProductInfo.GetType().Assembly.Location + ".config";
        }

        public MefService(string config)
        {
            this.config = config;
        }

        #endregion Constructor

        #region IService members

        public System.Guid Id
        {
            get { return this.id; }
            private set { this.id = value; }
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Looks up the list whose contract equals the full name of T and copies it, leaving out
        /// exports whose "Feature" is set and reported unavailable.
        /// </summary>
        public IEnumerable<IExportDefinition> GetExports<T>()
        {
            IFeaturesService featuresService = ServiceManager.GetService<IFeaturesService>();

            List<ExportDefinition> list;
            if (this.exports.TryGetValue(typeof(T).FullName, out list))
            {
                List<ExportDefinition> result = new List<ExportDefinition>(list.Count);

                foreach (var exExport in list)
                {
                    string featureName = exExport.GetProperty<string>("Feature");

                    // Without a features service, or with no "Feature" property, the export is
                    // always kept.
                    if (featuresService != null && !String.IsNullOrEmpty(featureName))
                    {
                        if (!featuresService.IsAvailable(featureName))
                            continue;
                    }

                    result.Add(exExport);
                }
                return result;
            }
            // A contract with no exports gives null rather than an empty list.
            return null;
        }

        public void DiscardLoadedData()
        {
        }

        /// <summary>
        /// Load and DiscardLoadedData do nothing; data comes only through the cache methods.
        /// </summary>
        public void Load()
        {
        }

        public void Unload()
        {
            this.Dispose();
        }

        #endregion IService members

        #region ICacheable

        /// <summary>
        /// Reads the layout SaveToCache writes: a total count, then for each export its assembly,
        /// code base, container id, contract and type strings, and its properties. Id is not set
        /// here.
        /// </summary>
        public void LoadFromCache(Stream stream)
        {
            this.exports = new Dictionary<string, List<ExportDefinition>>(10);
            int count = StreamHelper.ReadInt(stream);

            for (int i = 0; i < count; i++)
            {
                ExportDefinition exportDefinition = new ExportDefinition();
                exportDefinition.Assembly = StreamHelper.ReadString(stream);
                exportDefinition.CodeBase = StreamHelper.ReadString(stream);
                string id = StreamHelper.ReadString(stream);
                exportDefinition.ContainerId = new System.Guid(id);
                exportDefinition.Contract = StreamHelper.ReadString(stream);
                exportDefinition.Type = StreamHelper.ReadString(stream);

                int propCount = StreamHelper.ReadInt(stream);
                
                for (int j = 0; j < propCount; j++)
                {
                    string key = StreamHelper.ReadString(stream);
                    int typeCode = StreamHelper.ReadInt(stream);
                    object value = null;

                    // Codes 0, 1 and 2 mean int, bool and string, as SaveToCache writes them.
                    if (typeCode == 0)
                        value = StreamHelper.ReadInt(stream);
                    else if (typeCode == 1)
                        value = StreamHelper.ReadBool(stream);
                    else if (typeCode == 2)
                        value = StreamHelper.ReadString(stream);

                    exportDefinition.Properties.Add(key, value);

                    }

                // Regroups the flat list of entries by contract, rebuilding the dictionary
                // SaveToCache wrote out.
                List<ExportDefinition> list;
                if (this.exports.TryGetValue(exportDefinition.Contract, out list))
                        list.Add(exportDefinition);
                else
                    {
                        list = new List<ExportDefinition>(10);
                        list.Add(exportDefinition);
                        this.exports.Add(exportDefinition.Contract, list);
                    }
        }
        }

        /// <summary>
        /// Reads the container id from the config, explores the assemblies again and writes every
        /// export, so the cache always reflects the current assemblies.
        /// </summary>
        public void SaveToCache(Stream stream)
        {
            var settings = MefServiceExplorer.OpenConfiguration(this.config).AppSettings.Settings;
            // A missing "id" setting, or no settings at all, throws below; a value that is not a
            // Guid throws from the Guid constructor.
            KeyValueConfigurationElement elementId = (settings.Count > 0) ? settings["id"] : null;

            if (elementId == null)
                throw new InvalidOperationException("Config file ID not found.");

            this.Id = new System.Guid(elementId.Value);

            this.exports = this.ExploreMefAssemblies(this.config);

            // The stream starts with the total number of exports over all contracts, not the
            // number of contracts.
            int count = 0;
            foreach (var item in this.exports)
            {
                count += item.Value.Count;
            }

            StreamHelper.WriteInt(stream, count);

            foreach (var item in this.exports)
            {
                foreach (var exportDefinition in item.Value)
                {
                    StreamHelper.WriteString(stream, exportDefinition.Assembly);
                    StreamHelper.WriteString(stream, exportDefinition.CodeBase);
                    StreamHelper.WriteString(stream, exportDefinition.ContainerId.ToString());
                    StreamHelper.WriteString(stream, exportDefinition.Contract);
                    StreamHelper.WriteString(stream, exportDefinition.Type);

                    // Null values are not written and the count matches, so LoadFromCache never
                    // sees them.
                    var filteredProperties = from p in exportDefinition.Properties where p.Value != null select p;
                    StreamHelper.WriteInt(stream, filteredProperties.Count());

                    foreach (var pair in filteredProperties)
                    {                        
                        StreamHelper.WriteString(stream, pair.Key);

                        if (pair.Value is int)
                        {
                            StreamHelper.WriteInt(stream, 0);
                            StreamHelper.WriteInt(stream, (int)pair.Value);
                        }
                        else if (pair.Value is bool)
                        {
                            StreamHelper.WriteInt(stream, 1);
                            StreamHelper.WriteBool(stream, (bool)pair.Value);
                        }
                        else if (pair.Value is string)
                        {
                            StreamHelper.WriteInt(stream, 2);
                            StreamHelper.WriteString(stream, (string)pair.Value);
                        }
                        else
                        {
                            // Any other value type, such as a double in export metadata, stops the
                            // whole save.
                            throw new InvalidOperationException("Unsupported parameter type. Use: string, int, bool");
                        }
                    }
                }
            }
        }

        #endregion ICacheable
        
        #region Private methods

        /// <summary>
        /// The "mefModules" section must exist in the file; its assembly names are explored first
        /// in this domain, then the rest in a new domain that is unloaded when done.
        /// </summary>
        private Dictionary<string, List<ExportDefinition>> ExploreMefAssemblies(string configFile)
        {
            // The temporary domain probes the directory of this assembly for the assemblies it
            // loads.
            var setupInfo = new AppDomainSetup()
            {
                ApplicationBase = Path.GetDirectoryName(this.GetType().Assembly.Location),
            };

            var config = MefServiceExplorer.OpenConfiguration(configFile).GetSection("mefModules") as AssembliesConfigSection;
            var assemblies = new List<string>((config.Assemblies).Count);
            foreach (AssemblyConfigElement ace in config.Assemblies)
            {
                assemblies.Add(ace.Name);
            }
            Dictionary<string, List<ExportDefinition>> dict, dict2;
            
            Tracer.WriteInfoLine("MEF Explore: Local");
            var mefService = new MefServiceExplorer();
            // This call removes the names it handled from assemblies, so the list passed to the
            // other domain holds only the rest.
            dict = mefService.ExploreAssembliesLocal(assemblies, this.Id);

            Tracer.WriteInfoLine("MEF Explore: Domain");
            var domain = AppDomain.CreateDomain(Guid.NewGuid().ToString(), null, setupInfo);
            try
            {

            // Assemblies the new domain cannot find are resolved by Domain_AssemblyResolve.
            domain.AssemblyResolve += new ResolveEventHandler(Domain_AssemblyResolve);

            // Creates the explorer inside the new domain and unwraps the handle to a proxy, so
            // calls on instance run there.
            var instance = (MefServiceExplorer)Activator.CreateInstance(domain,
                typeof(MefServiceExplorer).Assembly.FullName,
                typeof(MefServiceExplorer).FullName,
                false,
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                null,
                null,
                System.Globalization.CultureInfo.CurrentCulture,
                new object[] { }).Unwrap();

            instance.ConfigureTracer(Tracer.GetState());

            // The name list and the returned dictionary are copied between the domains.
            dict2 = instance.ExploreAssemblies(assemblies, this.Id);
            }
            finally
            {
            // Unloading the domain in finally also happens when exploring throws, releasing the
            // assemblies it loaded.
            AppDomain.Unload(domain);
            }

            // The local results are added to the other domain's dictionary, which is the one
            // returned.
            MergeDictionaries(dict2, dict);

            return dict2;
        }

        /// <summary>
        /// Adds each target entry to source: lists for an existing contract are appended, new
        /// contracts take the target's list itself.
        /// </summary>
        private void MergeDictionaries(Dictionary<string, List<ExportDefinition>> source,
            Dictionary<string, List<ExportDefinition>> target) //merge target into source
        {
            List<ExportDefinition> list = null;
            foreach (var item in target)
            {
                if (source.TryGetValue(item.Key, out list))
                    list.AddRange(item.Value);
                else
                    source.Add(item.Key, item.Value);
            }
        }

        /// <summary>
        /// Looks first for &lt;simple name&gt;.dll beside this assembly, then tries Assembly.Load
        /// on the full name, returning null when that file is missing.
        /// </summary>
        private Assembly Domain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // Asking again for the name just handled returns null, which ends the recursion when
            // the Assembly.Load below raises this event again for the same name.
            if (this.resolvingAssembly == args.Name)
            {
                return null;
            }

            string thisDir = Path.GetDirectoryName(this.GetType().Assembly.Location);
            AssemblyName aName = new AssemblyName(args.Name);
            // Only the simple name is used for the file, so version and culture in the request are
            // ignored.
            string path = Path.Combine(thisDir, aName.Name) + ".dll";
            this.resolvingAssembly = args.Name;

            System.Diagnostics.Trace.WriteLine("MEF Resolve: " + args.Name);

            if (File.Exists(path))
                return Assembly.LoadFrom(path);

            Assembly result=null;
            try
            {
                // Only FileNotFoundException is caught; other load failures propagate to the
                // caller.
                result = Assembly.Load(args.Name);
            }
            catch (FileNotFoundException)
            {
                System.Diagnostics.Trace.TraceError("MEF Resolve failed!");
            }

            return result;
        }

        #endregion Private methods

    }

    /// <summary>
    /// Carries a module id and type fixed at construction, plus a Module left null by the
    /// constructor that can be set later.
    /// </summary>
    internal class ResolveModuleEventArgs : EventArgs
    {
        public ResolveModuleEventArgs(Guid id, Type type)
        {
            this.Id = id;
            this.ModuleType = type;
        }

        public Type ModuleType
        {
            get;
            private set;
        }

        public Guid Id
        {
            get;
            private set;
        }

        public IModule Module
        {
            get;
            set;
        }
    }

}

/*
 * Builds and caches a map from MEF contract name to descriptions of the exported parts found in
 * the assemblies listed in a config file's mefModules section. SaveToCache reads the config id,
 * explores the assemblies and writes every description to a stream. LoadFromCache rebuilds the map
 * from that stream. GetExports answers from whichever of the two last ran and is empty before
 * either. Exploring uses already loaded assemblies first, then loads the rest in a temporary child
 * AppDomain that is unloaded afterwards, and merges both results.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.Configuration;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

using Devart.Shell.Common;

namespace Devart.Shell
{
	[Serializable]
	internal class MefService : IMefService
	{
		#region Structs
		/// <summary>
		/// The explorer in the child domain returns these by value across the domain boundary,
		/// which needs them to be serializable.
		/// </summary>
		[Serializable]
		[DebuggerDisplay("{Type}")]
		class ExportDefinition : IExportDefinition
		{
			public ExportDefinition()
			{
				Properties = new Dictionary<string, object>();
			}

			public Guid ContainerId { get; set; }
			public string Contract { get; set; }
			public string Type { get; set; }
			public string Assembly { get; set; }
			public IDictionary<string, object> Properties { get; set; }
			public string CodeBase { get; set; }

			/// <summary>
			/// A missing name gives default(TValue); a stored value of another type makes the cast
			/// throw InvalidCastException.
			/// </summary>
			public TValue GetProperty<TValue>(string name)
			{
				object value;
				if (Properties.TryGetValue(name, out value))
					return (TValue)value;
				else
					return default(TValue);
			}
		}
		#endregion

		#region Fields
		private string config;
		private string resolvingAssembly;

		/// <summary>
		/// Keyed by contract name; GetExports looks up typeof(T).FullName, so only contracts named
		/// by a full type name are found.
		/// </summary>
		private Dictionary<string, List<ExportDefinition>> exports = new Dictionary<string, List<ExportDefinition>>(10);
		#endregion

		#region Constructors
		public MefService()
		{
			// The default config sits beside the product assembly, with ".config" appended to its
			// full path.
			this.config = ServiceManager.Shell.ProductInfo.GetType().Assembly.Location + ".config";
		}

		public MefService(string config)
		{
			this.config = config;
		}
		#endregion

		#region IMefService
		/// <summary>
		/// Set only in SaveToCache from the config's id setting and stamped as ContainerId on each
		/// explored export.
		/// </summary>
		public Guid Id { get; private set; }

		public void Dispose()
		{
		}

		/// <summary>
		/// Keeps an export when there is no features service, when it has no Feature property, or
		/// when that feature is available. The result is a new list, so callers cannot change the
		/// cached one.
		/// </summary>
		public IEnumerable<IExportDefinition> GetExports<T>()
		{
			List<ExportDefinition> list;
			if (exports.TryGetValue(typeof(T).FullName, out list))
			{
				var features = ServiceManager.GetService<IFeaturesService>();
				var result = new List<ExportDefinition>(list.Count);

				foreach (var e in list)
				{
					var feature = e.GetProperty<string>("Feature");
					if (features == null || string.IsNullOrEmpty(feature) || features.IsAvailable(feature))
						result.Add(e);
				}

				return result;
			}
			else
			{
				return Enumerable.Empty<IExportDefinition>();
			}
		}

		public void DiscardLoadedData()
		{
			// do nothing
		}

		public void Load()
		{
			// do nothing
		}

		public void Unload()
		{
			Dispose();
		}
		#endregion

		#region ICacheable
		/// <summary>
		/// Reads records in exactly the order SaveToCache writes them and replaces the whole map.
		/// Each property is a key, a type tag (0 int, 1 bool, 2 string) and the value; any other
		/// tag stores null. A key repeated within one record makes Add throw.
		/// </summary>
		public void LoadFromCache(Stream stream)
		{
			exports = new Dictionary<string, List<ExportDefinition>>(10);
			int count = StreamHelper.ReadInt(stream);

			for (int i = 0; i < count; i++)
			{
				ExportDefinition e = new ExportDefinition();
				e.Assembly = StreamHelper.ReadString(stream);
				e.CodeBase = StreamHelper.ReadString(stream);
				string containerId = StreamHelper.ReadString(stream);
				// The container id is stored as its Guid string and parsed back here.
				e.ContainerId = new Guid(containerId);
				e.Contract = StreamHelper.ReadString(stream);
				e.Type = StreamHelper.ReadString(stream);

				int propCount = StreamHelper.ReadInt(stream);
				for (int j = 0; j < propCount; j++)
				{
					string key = StreamHelper.ReadString(stream);
					int valueIndicator = StreamHelper.ReadInt(stream);
					object value = null;
					if (valueIndicator == 0)
						value = StreamHelper.ReadInt(stream);
					else if (valueIndicator == 1)
						value = StreamHelper.ReadBool(stream);
					else if (valueIndicator == 2)
						value = StreamHelper.ReadString(stream);

					e.Properties.Add(key, value);
				}

				List<ExportDefinition> list;
				if (exports.TryGetValue(e.Contract, out list))
					list.Add(e);
				else
				{
					list = new List<ExportDefinition>(10);
					list.Add(e);
					exports.Add(e.Contract, list);
				}
			}
		}

		/// <summary>
		/// Writes a total record count first: for two contracts with 3 and 2 exports the count is
		/// 5, followed by the five records.
		/// </summary>
		public void SaveToCache(Stream stream)
		{
			System.Configuration.Configuration cfg = AssemblyExplorer.OpenConfiguration(config);

			var settings = cfg.AppSettings.Settings;
			// Indexing is skipped on an empty collection, so a config with no appSettings reports
			// the missing id.
			KeyValueConfigurationElement idElement = settings.Count > 0 ? settings["id"] : null;
			if (idElement == null)
				throw new InvalidOperationException("Config file ID not found.");

			Id = new Guid(idElement.Value);
			exports = ExploreMefAssemblies(config);
			int count = 0;

			foreach (var e in exports)
				count += e.Value.Count;

			StreamHelper.WriteInt(stream, count);

			foreach (var e in exports)
			{
				foreach (ExportDefinition def in e.Value)
				{
					StreamHelper.WriteString(stream, def.Assembly);
					StreamHelper.WriteString(stream, def.CodeBase);
					StreamHelper.WriteString(stream, def.ContainerId.ToString());
					StreamHelper.WriteString(stream, def.Contract);
					StreamHelper.WriteString(stream, def.Type);

					// Null values are left out both from the written count and from the records,
					// so the count always matches the entries that follow.
					var properties = def.Properties.Where(p => p.Value != null);
					StreamHelper.WriteInt(stream, properties.Count());

					foreach (var p in properties)
					{
						StreamHelper.WriteString(stream, p.Key);

						if (p.Value is int)
						{
							StreamHelper.WriteInt(stream, 0);
							StreamHelper.WriteInt(stream, (int)p.Value);
						}
						else if (p.Value is bool)
						{
							StreamHelper.WriteInt(stream, 1);
							StreamHelper.WriteBool(stream, (bool)p.Value);
						}
						else if (p.Value is string)
						{
							StreamHelper.WriteInt(stream, 2);
							StreamHelper.WriteString(stream, (string)p.Value);
						}
						else
							throw new InvalidOperationException("Unsupported parameter type. Use: string, int, bool");
					}
				}
			}
		}
		#endregion

		/// <summary>
		/// The child domain is given the config file and this assembly's folder as its base, so
		/// assemblies load from there.
		/// </summary>
		private Dictionary<string, List<ExportDefinition>> ExploreMefAssemblies(string configFile)
		{
			// setup for the child appdomain
			AppDomainSetup appDomainSetup = new AppDomainSetup() { ConfigurationFile = configFile, ApplicationBase = Path.GetDirectoryName(GetType().Assembly.Location) };

			System.Configuration.Configuration cfg = AssemblyExplorer.OpenConfiguration(configFile);
			// The config must contain a mefModules section of type AssembliesConfigSection; its
			// entries are the names used to find or load assemblies.
			AssembliesConfigSection section = cfg.GetSection("mefModules") as AssembliesConfigSection;

			List<string> assemblies = new List<string>(section.Assemblies.Count);
			foreach (AssemblyConfigElement e in section.Assemblies)
			{
				assemblies.Add(e.Name);
			}

			// explore MEF locally
			Tracer.WriteInfoLine("MEF Explore: Local");

			AssemblyExplorer loadDomain = new AssemblyExplorer();
			// ExploreLocal removes every assembly it handled from this list, so only the remaining
			// names are loaded in the child domain.
			var localExports = loadDomain.ExploreLocal(assemblies, Id);

			// explore MEF in child appdomain
			Tracer.WriteInfoLine("MEF Explore: Domain");

			AppDomain childDomain = AppDomain.CreateDomain(Guid.NewGuid().ToString(), null, appDomainSetup);
			Dictionary<string, List<ExportDefinition>> domainExports;
			try
			{
				// The resolver delegate is passed into the child domain together with its
				// MefService target, which is why that class is serializable.
				childDomain.AssemblyResolve += new ResolveEventHandler(Domain_AssemblyResolve);
				// AssemblyExplorer derives from MarshalByRefObject, so this returns a proxy and
				// the calls below run inside the child domain.
				AssemblyExplorer eplorerDomain = (AssemblyExplorer)childDomain.CreateInstanceAndUnwrap(typeof(AssemblyExplorer).Assembly.FullName, typeof(AssemblyExplorer).FullName, false, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, null, CultureInfo.CurrentCulture, new object[0]);
				// Hands the tracer state over so that messages from the child domain go to the
				// same tracer.
				eplorerDomain.Configure(Tracer.GetState());
				domainExports = eplorerDomain.ExploreDomain(assemblies, Id);
			}
			finally
			{
				// Unloaded whether or not exploration succeeds.
				AppDomain.Unload(childDomain);
			}

			// Local results are appended to the domain results: matching contracts get their lists
			// extended, new contracts take the local list as is.
			MergeDictionaries(domainExports, localExports);
			return domainExports;
		}

		private void MergeDictionaries(Dictionary<string, List<ExportDefinition>> main, Dictionary<string, List<ExportDefinition>> add)
		{
			List<ExportDefinition> list = null;
			foreach (var item in add)
			{
				if (main.TryGetValue(item.Key, out list))
				{
					list.AddRange(item.Value);
				}
				else
				{
					main.Add(item.Key, item.Value);
				}
			}
		}

		/// <summary>
		/// resolvingAssembly holds the last requested name and is never reset, so a repeated
		/// request for that name, including one raised while loading it, returns null.
		/// </summary>
		private Assembly Domain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			if (resolvingAssembly == args.Name)
				return null;

			var path = Path.GetDirectoryName(GetType().Assembly.Location);
			AssemblyName name = new AssemblyName(args.Name);
			// For "Foo.Core, Version=..." this gives "<dir>\Foo.Core.dll"; a name ending in ".exe"
			// is used unchanged.
			var file = Path.Combine(path, name.Name) + (name.Name.EndsWith(".exe") ? "" : ".dll");

			resolvingAssembly = args.Name;

			Tracer.WriteLine("MEF Resolve: " + args.Name);

			if (File.Exists(file))
			{
				return Assembly.LoadFrom(file);
			}
			else
			{
				Assembly a = null;
				try
				{
					a = Assembly.Load(args.Name);
				}
				catch(FileNotFoundException ex)
				{
					Tracer.WriteErrorLine("MEF Resolve failed: " + ex.Message);
					return null;
				}
				
				return a;
			}
		}

		class AssemblyExplorer : MarshalByRefObject
		{
			/// <summary>
			/// Loads each name with Assembly.Load in the current domain. An assembly with no
			/// exports is only logged, while any load or explore error is logged and rethrown,
			/// stopping the whole exploration.
			/// </summary>
			public Dictionary<string, List<ExportDefinition>> ExploreDomain(List<string> assemblies, Guid containerId)
			{
				Dictionary<string, List<ExportDefinition>> exp = new Dictionary<string, List<ExportDefinition>>(assemblies.Count);
				foreach (var item in assemblies)
				{
					Assembly assembly = null;
					try
					{
						assembly = Assembly.Load(item);

						if (!ExploreAssembly(exp, assembly, containerId))
						{
							Tracer.WriteErrorLine("Assembly has no MEF components: " + assembly.FullName + ".\r\nRemove it from MEF assemblies!");
						}
					}
					catch(Exception ex)
					{
						Tracer.WriteErrorLine("MEF loading failed, assembly '" + item + "'. Exception: " + ex.Message);
						throw;
					}
				}

				return exp;
			}

			/// <summary>
			/// Handles only assemblies already loaded in this domain and removes each from the
			/// caller's list. With [A, B, C] and A loaded, A is removed at index 0, i drops to -1
			/// and the next pass checks B at index 0.
			/// </summary>
			public Dictionary<string, List<ExportDefinition>> ExploreLocal(List<string> assemblies, Guid containerId)
			{
				Dictionary<string, List<ExportDefinition>> exp = new Dictionary<string, List<ExportDefinition>>(assemblies.Count);
				for (int i = 0; i < assemblies.Count; i++)
				{
					var item = assemblies[i];
					var assembly = GetLoadedAssembly(item);

					if (assembly != null)
					{
						try
						{
							if (!ExploreAssembly(exp, assembly, containerId))
							{
								Tracer.WriteErrorLine("Assembly has no MEF components: " + assembly.FullName + ".\r\nRemove it from MEF assemblies!");
							}

							assemblies.Remove(item);
							i--;
						}
						catch(Exception ex)
						{
							Tracer.WriteErrorLine("MEF loading failed (local), assembly '" + item + "'. Exception: " + ex.Message);
							throw;
						}
					}
				}

				return exp;
			}

			/// <summary>
			/// Matches either the simple assembly name or the CodeBase file name ignoring case, so
			/// both "Foo" and "Foo.dll" find Foo. Dynamic assemblies have no file location and are
			/// skipped.
			/// </summary>
			private Assembly GetLoadedAssembly(string name)
			{
				foreach (var item in AppDomain.CurrentDomain.GetAssemblies())
				{
					if (!item.IsDynamic)
					{
						if (item.GetName().Name == name)
							return item;
						if (string.Compare(Path.GetFileName(item.CodeBase), name, StringComparison.InvariantCultureIgnoreCase) == 0)
							return item;
					}
				}

				return null;
			}

			public void Configure(MarshalByRefObject state)
			{
				Tracer.Configure(state);
			}

			public static System.Configuration.Configuration OpenConfiguration(string filePath)
			{
				return ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap() { ExeConfigFilename = filePath }, ConfigurationUserLevel.None);
			}

			/// <summary>
			/// Returns true if at least one export was recorded. Type metadata is stored as an
			/// assembly-qualified name string, since only int, bool and string values can later be
			/// cached.
			/// </summary>
			private bool ExploreAssembly(Dictionary<string, List<ExportDefinition>> exp, Assembly ass, Guid containerId)
			{
				Tracer.WriteInfoLine("MEF Explore: " + ass.FullName);

				bool result = false;
				// DisableSilentRejection makes composition problems raise errors instead of
				// quietly dropping parts.
				CompositionContainer container = new CompositionContainer(new AssemblyCatalog(ass), CompositionOptions.DisableSilentRejection | CompositionOptions.IsThreadSafe);

				foreach (var item in container.Catalog)
				{
					var cp = item as ICompositionElement;
					if (cp != null)
					{
						var ac = (AssemblyCatalog)cp.Origin;
						var asm = ac.Assembly;

						foreach (var e in item.ExportDefinitions)
						{
							result = true;

							var d = new ExportDefinition()
							{
								ContainerId = containerId,
								Contract = e.ContractName,
								CodeBase = asm.CodeBase,
								Assembly = asm.FullName,
								Type = cp.DisplayName + ", " + asm.FullName,
							};

							foreach (var m in e.Metadata)
							{
								if (m.Value is Type)
									d.Properties.Add(m.Key, ((Type)m.Value).AssemblyQualifiedName);
								else
									d.Properties.Add(m.Key, m.Value);
							}

							List<ExportDefinition> list;
							if (exp.TryGetValue(d.Contract, out list))
								list.Add(d);
							else
							{
								list = new List<ExportDefinition>(5);
								list.Add(d);
								exp.Add(d.Contract, list);
							}
						}
					}
				}

				// Only the extracted descriptions are kept; the container is disposed once the
				// catalog is read.
				container.Dispose();
				return result;
			}
		}
	}
}

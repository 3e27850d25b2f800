/*
 * Maps command-line switch names to provider type names so that a switch can later be turned into
 * a provider instance. SaveToCache rebuilds the map from the MEF exports of ICommandLineProvider
 * and writes it to the stream as a count followed by name and type-name string pairs.
 * LoadFromCache clears the map and reads that same layout back. GetCommandLineProvider looks a
 * switch up in the map and creates the provider from its stored type name, while Arguments exposes
 * the known switch names.
 */
namespace Devart.Shell {
	using System;
	using System.Collections.Generic;
	using Devart.Shell.Common;

	internal class CommandLineService : ICommandLineService, IService, IDisposable, ICacheable {
		/// <summary>
		/// Keyed by switch name; Dictionary.Add throws ArgumentException on a repeated key, so two
		/// exports with the same Name, or a cache holding a repeated name, make loading or saving
		/// fail.
		/// </summary>
		private Dictionary<string, ProviderDescription> switches = new Dictionary<string, ProviderDescription>(5);
		public void Dispose()
		{
		}

		#region ICommandLineService members
		public IEnumerable<string> Arguments {
			get { return this.switches.Keys; }
		}
		#endregion

		#region IService members
		public void Load() {
		}

		public void Unload() {
			this.DiscardLoadedData();
		}
		#endregion

		#region ICachable members
		public void DiscardLoadedData() {
			this.switches.Clear();
		}

		public void LoadFromCache(System.IO.Stream cacheStream) {
			// Clearing first keeps entries from an earlier load or save from colliding with the
			// cached names added below.
			this.DiscardLoadedData();
			// The read order (count, then name and type per entry) must match the write order in
			// SaveToCache.
			int count = StreamHelper.ReadInt(cacheStream);
			for(int i = 0; i < count; i++) {
				string name = StreamHelper.ReadString(cacheStream);
				string type = StreamHelper.ReadString(cacheStream);
                this.switches.Add(name, new ProviderDescription(name, type));
			}
		}

		public void SaveToCache(System.IO.Stream cacheStream) {
			var providers = ServiceManager.GetService<IMefService>().GetExports<ICommandLineProvider>();
			// With no exports the method returns before writing anything, so the stream gets no
			// count and the current map is left as it was.
			if (providers == null) {
				return;
			}

			this.switches.Clear();
			foreach(var provider in providers) {
                ProviderDescription d = new ProviderDescription(provider.GetProperty<string>("Name"), provider.Type);
				this.switches.Add(d.Name, d);
			}

			// The count goes first so that LoadFromCache knows how many name and type pairs
			// follow.
			StreamHelper.WriteInt(cacheStream, this.switches.Count);
			foreach(var item in this.switches) {
				StreamHelper.WriteString(cacheStream, item.Value.Name);
                StreamHelper.WriteString(cacheStream, item.Value.GetTypeName());
			}
		}

		#endregion

		#region ICommandLineService members

        public ICommandLineProvider GetCommandLineProvider(string arg)
        {
            ICommandLineProvider ret = null;
            // A null or empty switch yields null without a lookup; a non-empty switch missing from
            // the map throws CommandLineUsageException with the switch in its message.
            if (!string.IsNullOrEmpty(arg)) {
                ProviderDescription d = null;
                if (!this.switches.TryGetValue(arg, out d)) {
                    throw new CommandLineUsageException(string.Format(ShellSR.CmdLineInvalidSwitch, arg));
                }
                // The cast throws InvalidCastException if the created object does not implement
                // ICommandLineProvider.
                ret = (ICommandLineProvider)Utils.MiscUtils.CreateInstanceWithContainer(d.GetTypeName(), Guid.Empty);
            }
            return ret;
        }
		#endregion

		/// <summary>
		/// Pairs a switch name with the provider's type name as a string, which is the form written
		/// to and read from the cache.
		/// </summary>
		private class ProviderDescription {
			private string name;
			private string type;
			public ProviderDescription(string name, string type)
			{
				this.Name = name;
				this.SetTypeName(type);
			}

			#region public properties
            
			public string Name
			{
				get
				{
					return this.name;
				}
				private set
				{
					this.name = value;
				}
			}
			#endregion
			#region private methods
			
			public string GetTypeName() {
				return this.type;
			}
			private void SetTypeName(string value) {
				this.type = value;
			}
			#endregion
		}
	}
}

/*
 * Maps command-line switch names to provider type names and creates providers on demand.
 * SaveToCache rebuilds the map from the MEF exports of ICommandLineProvider, using each export's
 * "Name" property as key and its type name as value, then writes it. LoadFromCache reads the same
 * layout back, so one of the two must run before GetCommandLineProvider can find any switch.
 * Unload and DiscardLoadedData empty the map.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Reflection;
using Devart.Shell.Common;
using Devart.Shell.Common.Utils;
using Devart.Shell.IocContainer;

namespace Devart.Shell
{
    internal class CommandLineService : ICommandLineService, IService, IDisposable, ICacheable
    {
        /// <summary>
        /// Pairs a switch name with the type name of the provider that handles it.
        /// </summary>
        private class ArgumentInfo
        {
            public ArgumentInfo(string name, string type)
            {
                Name = name;
                Type = type;
            }

            public string Name { get; private set; }
            public string Type { get; private set; }
        }

        private Dictionary<string, ArgumentInfo> arguments = new Dictionary<string, ArgumentInfo>(5);

        public CommandLineService()
        {
        }

        public void Dispose()
        {
        }

        public IEnumerable<string> Arguments { get { return arguments.Keys; } }

        public void Load()
        {
        }

        public void Unload()
        {
            this.DiscardLoadedData();
        }

        #region ICacheable members

        public void DiscardLoadedData()
        {
            arguments.Clear();
        }

        public void LoadFromCache(System.IO.Stream stream)
        {
            this.DiscardLoadedData();

            // The layout is an int count followed by name and type string pairs, in the order
            // SaveToCache writes them; a name read twice makes Add throw.
            int argumentsCount = StreamHelper.ReadInt(stream);
			
			for (int i = 0; i < argumentsCount; i++)
			{
                string name = StreamHelper.ReadString(stream);
                string type = StreamHelper.ReadString(stream);
                arguments.Add(name, new ArgumentInfo(name, type));
            }
        }

        public void SaveToCache(System.IO.Stream stream)
        {
            IEnumerable<IExportDefinition> argumentEnumerator = ServiceManager.GetService<IMefService>().GetExports<ICommandLineProvider>();
            // When MEF yields no export list, both the existing map and the stream are left
            // untouched.
            if (argumentEnumerator == null)
                return;

            arguments.Clear();
            foreach (IExportDefinition item in argumentEnumerator)
            {
                ArgumentInfo argInfo = new ArgumentInfo(item.GetProperty<string>("Name"),item.Type);
                // Two exports with the same Name make Add throw before anything is written to the
                // stream.
                arguments.Add(argInfo.Name, argInfo);
            }

			// Example: two exports write 2, then name1, type1, name2, type2.
			StreamHelper.WriteInt(stream, arguments.Count);

            foreach (KeyValuePair<string, ArgumentInfo> item in arguments)
            {
                StreamHelper.WriteString(stream, item.Value.Name);
                StreamHelper.WriteString(stream, item.Value.Type);
            }
        }
        #endregion

        public ICommandLineProvider GetCommandLineProvider(string argument)
        {
            ICommandLineProvider commandLineProvider = null;
            // A null or empty argument returns null instead of throwing.
            if (!string.IsNullOrEmpty(argument))
            {
                ArgumentInfo argInfo = null;
                if (!arguments.TryGetValue(argument, out argInfo))
                {
                    // An unknown switch throws CommandLineUsageException with the invalid-switch
                    // message formatted around it.
                    throw new CommandLineUsageException(string.Format(SharedRes.ShellSR.CmdLineInvalidSwitch, argument));
                }
                // Nothing is cached here, so every call asks MiscUtils.CreateInstanceWithContainer
                // again for the stored type name, with Guid.Empty.
                return (ICommandLineProvider)MiscUtils.CreateInstanceWithContainer(argInfo.Type, Guid.Empty);
            }
            return commandLineProvider;
        }
    }
}

/*
 * Collects SQL Server instance names from the settings that SQL Server Management Studio saves for
 * the user. Import gathers candidate install directories from three registry locations and, for
 * each one, calls ImportByPath. ImportByPath loads the UserSettings assembly found there, reads
 * the settings file path from it through reflection, deserializes that file with a binder tied to
 * the loaded dll, and adds each server instance it has not seen yet. The targetDllPath field is
 * shared state: Import sets it before each ImportByPath call, and both ImportByPath and the
 * CheckLoaded resolve handler read it. A failing directory is traced and skipped, and the merged
 * list is sorted before it is returned.
 */
using Devart.Shell.Common;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Microsoft.Win32;

namespace Devart.SytaTor.SqlServer
{
    class SsmsConnectionsGetter : MarshalByRefObject
    {
        /// <summary>
        /// Prefix that the binder matches against the assembly names recorded in the serialized
        /// stream.
        /// </summary>
        private const string targetAssemblyName = "Microsoft.SqlServer.Management.UserSettings";
        /// <summary>
        /// Directory of the current import; the resolve handler also probes it, so it must hold the
        /// directory being deserialized.
        /// </summary>
        private string targetDllPath;

        public List<string> Import()
        {
            List<string> servers = new List<string>();
            // Union drops repeated directories, so a folder reported by more than one registry
            // source is processed only once.
            List<String> directories = new List<string>(GetInstallDirectoriesSsms2008().Union(GetInstallDirectoriesSsms2008x32().Union(GetInstallDirectoriesSsms2012())));
            foreach (var directory in directories)
            {
                targetDllPath = directory;
                try
                {
                    // An exception here affects only this directory; servers gathered from earlier
                    // directories stay in the list.
                    ImportByPath(servers);
                }
                catch (Exception ex)
                {
                    Tracer.WriteException(ex);
                }
            }
            // Servers are already unique within the list, so sorting alone yields the final ordered
            // list.
            servers.Sort();
            // Empty when no directory yields a readable settings file.
            return servers;
        }

        private void ImportByPath(List<string> servers)
        {
            // Joined with a literal backslash, so a directory value that ends in a separator gives
            // a doubled separator.
            string targetAssemblyFullPath = targetDllPath + @"\Microsoft.SqlServer.Management.UserSettings.dll";
            if (!File.Exists(targetAssemblyFullPath))
                return;
            string binaryPath = GetBinaryPathFromAssembly(targetAssemblyFullPath);
            if (!File.Exists(binaryPath))
                return;
            MemoryStream stream = new MemoryStream(File.ReadAllBytes(binaryPath));
            // Removing the handler before adding it keeps exactly one subscription, even though
            // this method runs once per directory; delegates built from the same instance and
            // method compare equal, so the removal matches. The handler stays subscribed after the
            // method returns.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CheckLoaded);
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CheckLoaded);
            // The result is dynamic because its types exist only in the assembly loaded at run
            // time. If the settings do not have the expected shape, the member access below throws
            // at run time, and Import catches that.
            dynamic settings = new BinaryFormatter
            {
                Binder = new PreMergeToMergedDeserializationBinder(targetAssemblyName, targetAssemblyFullPath)
            }.Deserialize(stream);
            foreach (var serverType in settings.SSMS.ConnectionOptions.ServerTypes)
                foreach (var server in serverType.Value.Servers)
                {
                    // The linear Contains check keeps instances unique across every directory
                    // processed.
                    if (!servers.Contains(server.Instance))
                        servers.Add(server.Instance);
                }


        }

        private Assembly CheckLoaded(object sender, ResolveEventArgs args)
        {
            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
                if (assembly.FullName.Equals(args.Name))
                    return assembly;
            string candidatePath = Path.Combine(targetDllPath, args.Name.Split(',')[0] + ".dll");
            return File.Exists(candidatePath) ? Assembly.LoadFile(candidatePath) : null;
        }


        /// <summary>
        /// Reads the static non-public UserSettingsFile property of the closed generic
        /// Settings&lt;SqlStudio&gt; type. If either type or the property is absent, or the value
        /// is not a FileInfo, a null dereference throws, and Import catches it.
        /// </summary>
        private string GetBinaryPathFromAssembly(string targetAssemblyFullPath)
        {
            var loadedAssembly = Assembly.LoadFrom(targetAssemblyFullPath);
            var sqlStudioType = loadedAssembly.GetType("Microsoft.SqlServer.Management.UserSettings.SqlStudio");
            return (loadedAssembly
                .GetType("Microsoft.SqlServer.Management.UserSettings.Settings`1").MakeGenericType(sqlStudioType)
                .GetProperty("UserSettingsFile", BindingFlags.Static | BindingFlags.NonPublic)
                .GetValue(null, BindingFlags.Static | BindingFlags.NonPublic, null, null, null)
                as FileInfo).FullName;
        }


        /// <summary>
        /// Scans HKCU version subkeys whose names end in "0". Under each, it reads the SchemeName
        /// value of Tools\Shell\Keyboard and keeps the directory part of that path.
        /// </summary>
        List<string> GetInstallDirectoriesSsms2008()
        {
            List<string> directories = new List<string>();
            RegistryKey rootKey = null;
            try
            {
                rootKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Microsoft SQL Server", false);
                if (rootKey == null)
                    return directories;
                var subKeys = rootKey.GetSubKeyNames();
                foreach (var key in subKeys)
                {
                    if (!key.EndsWith("0"))
                        continue;
                    // The using blocks dispose each subkey even when continue leaves the iteration
                    // early.
                    using (var versionKey = rootKey.OpenSubKey(key))
                    {
                        if (versionKey == null)
                            continue;
                      using (var keyboardKey = versionKey.OpenSubKey(@"Tools\Shell\Keyboard"))
                        {
                       if (keyboardKey == null)
                            continue;
                        string installPath = keyboardKey.GetValue("SchemeName") as string;
                            if (string.IsNullOrEmpty(installPath))
                                continue;
                            directories.Add(Path.GetDirectoryName(installPath));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An error stops the scan, but the directories found so far are still returned.
                Tracer.WriteException(ex);
            }
            finally
            {
                // The root key is opened outside a using block, so it is closed here on every
                // path.
                if (rootKey != null)
                    rootKey.Close();
            }
            return directories;
        }
        /// <summary>
        /// Same scan as the HKCU version, but under HKLM, reading the SqlToolsPath value of
        /// Tools\ClientSetup and keeping its directory part.
        /// </summary>
        List<string> GetInstallDirectoriesSsms2008x32()
        {
            List<string> directories = new List<string>();
            RegistryKey rootKey = null;
            try
            {
                rootKey = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft SQL Server", false);
                if (rootKey == null)
                    return directories;
                var subKeys = rootKey.GetSubKeyNames();
                foreach (var key in subKeys)
                {
                    if (!key.EndsWith("0"))
                        continue;
                    using (var versionKey = rootKey.OpenSubKey(key))
                    {
                        if (versionKey == null)
                            continue;
                        using (var keyboardKey = versionKey.OpenSubKey(@"Tools\ClientSetup"))
                        {
                            if (keyboardKey == null)
                                continue;
                            string installPath = keyboardKey.GetValue("SqlToolsPath") as string;
                            if (string.IsNullOrEmpty(installPath))
                                continue;
                            directories.Add(Path.GetDirectoryName(installPath));
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
            finally
            {
                if (rootKey != null)
                    rootKey.Close();
            }
            return directories;
        }


        /// <summary>
        /// Scans HKCU subkeys ending in "_Config" and keeps their InstallDir value exactly as
        /// stored, without taking its parent directory.
        /// </summary>
        List<string> GetInstallDirectoriesSsms2012()
        {
            List<string> directories = new List<string>();
            RegistryKey rootKey = null;
            try
            {
                rootKey = Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\SQL Server Management Studio", false);
                if (rootKey == null)
                    return directories;
                var subKeys = rootKey.GetSubKeyNames();
                foreach (var key in subKeys)
                {
                    if (!key.EndsWith("_Config"))
                        continue;
                    using (var versionKey = rootKey.OpenSubKey(key))
                    {
                        if (versionKey == null)
                            continue;

                        string installPath = versionKey.GetValue("InstallDir") as string;
                        if (string.IsNullOrEmpty(installPath))
                            continue;
                        directories.Add(installPath);
                    }
                }
            }
            catch (Exception ex)
            {
                Tracer.WriteException(ex);
            }
            finally
            {
                if (rootKey != null)
                    rootKey.Close();
            }
            return directories;

        }

        /// <summary>
        /// Redirects every type whose assembly name starts with the target prefix to the dll at the
        /// given path, whatever version the stream records. Any other assembly is loaded by its
        /// full name.
        /// </summary>
        internal sealed class PreMergeToMergedDeserializationBinder : SerializationBinder
        {
            private string targetAssemblyName;
            private string targetDllFullName;
            public PreMergeToMergedDeserializationBinder(string targetAssemblyName, string targetDllFullName)
            {
                this.targetAssemblyName = targetAssemblyName;
                this.targetDllFullName = targetDllFullName;
            }
            public override Type BindToType(string assemblyName, string typeName)
            {
                var assembly = assemblyName.StartsWith(targetAssemblyName) ? Assembly.LoadFile(targetDllFullName) : Assembly.Load(assemblyName);
                // Returns null when the assembly has no type with that name.
                return assembly.GetType(typeName);
            }
        }
    }
}

#region Usings

using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

#endregion

namespace Devart.SytaTor
{
	/// <summary>
	/// Helper that tries to find needed dlls in debug folders.
	/// </summary>
	/// <remarks>Helps to reduce compile-times. And allows to run separate applications in debug without the needs to copy dependencies around.</remarks>
	internal static class DebugModeAssemblyResolver
	{
		#region Statics

		static DebugModeAssemblyResolver()
		{
			assemblyPaths = new List<string>();			
			BranchFolder = SytaTorUtils.GetBranchFolder();
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets the name of the dlls folder. Depends on the VS Solution Configuration.
		/// </summary>
		/// <value>The name of the bindll folder.</value>
		public static string BinFolderName
		{
			get
			{
				return "Debug";					
			}
		}

		/// <summary>
		/// Gets the name of the bin folder within ShellNet.
		/// </summary>
		public static string ShellBinFolderName
		{
			get
			{
				return "Debug";				
			}
		}
			
		/// <summary>
		/// Gets or sets branch's folder.
		/// </summary>
		public static string BranchFolder
		{
			get;
			private set;
		}
		
		#endregion
		
		#region Methods

        /// <summary>
        /// Initialize NetShell application.
        /// </summary>
        public static void Initialize()
        {
            // Each call subscribes the handler again, and Free removes only one subscription.
            AppDomain.CurrentDomain.AssemblyResolve += new ResolveEventHandler(CurrentDomain_AssemblyResolve);

            AddProbbingPath(Path.Combine(BranchFolder, @"Shared\NetShell\1.00\Bin\" + ShellBinFolderName));

            // #111185
            AddProbbingPath(Path.Combine(BranchFolder, @"Shared\ThirdParty\DevExpress\12.1\"));
            AddProbbingPath(Path.Combine(BranchFolder, @"SytaTor\bin\" + BinFolderName));
            AddProbbingPath(Path.Combine(BranchFolder, @"ThirdParty\Autofac\DLL\"));

			// #162177
			AddProbbingPath(Path.Combine(BranchFolder, @"Common\References\"));
        }

        /// <summary>
        /// Adds the probbing path.
        /// </summary>
        /// <param name="assemblyFilePath">Path to add.</param>
        public static void AddProbbingPath(string assemblyFilePath)
        {
            // Duplicates are detected by exact string comparison, so differing case or trailing
            // separators count as distinct paths.
            if (!assemblyPaths.Contains(assemblyFilePath))
                assemblyPaths.Add(assemblyFilePath);
        }

        /// <summary>
        /// Frees the resolver.
        /// </summary>
        public static void Free()
        {
            // Removal works with a new delegate because delegates to the same static method
            // compare equal.
            AppDomain.CurrentDomain.AssemblyResolve -= new ResolveEventHandler(CurrentDomain_AssemblyResolve);
        }

		#endregion

		#region Event Handlers

		/// <summary>
        /// Currents the domain_ assembly resolve.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="args">The <see cref="System.ResolveEventArgs"/> instance containing the event data.</param>
        /// <returns>
		/// Resolved assembly.
		/// </returns>
        private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            try
            {
                string targetAssemblyName = new AssemblyName(args.Name).Name;

                // Folders are probed in the order they were added, and the first folder holding a
                // matching file ends the search. A load failure there is not retried in later
                // folders.
                foreach (string assemblyPath in assemblyPaths)
                {
                    string assemblyFullDllPath = Path.Combine(assemblyPath, targetAssemblyName + ".dll");
                    string assemblyFullExePath = Path.Combine(assemblyPath, targetAssemblyName + ".exe");

                    string foundedAssembly = string.Empty;

                    // In the same folder, a .dll is preferred over an .exe with the same name.
                    if (File.Exists(assemblyFullDllPath))
                        foundedAssembly = assemblyFullDllPath;
                    else if (File.Exists(assemblyFullExePath))
                        foundedAssembly = assemblyFullExePath;

                    // bugfix #34587
                    if (!string.IsNullOrEmpty(foundedAssembly))
                    {
                        Assembly[] loadedAssemblies = AppDomain.CurrentDomain.GetAssemblies();
                        Assembly assembly = Array.Find(loadedAssemblies,
                                                       delegate(Assembly a)
                                                       {
                                                           AssemblyName assemblyName = new AssemblyName(a.FullName);
                                                           return assemblyName.Name == targetAssemblyName;
                                                       });

                        if (assembly != null)
                            return assembly;
                        
                        // Reuse any already loaded assembly whose simple name matches, whatever
                        // its version, culture or key, so the same library is not loaded a second
                        // time from this folder.
                        return Assembly.LoadFrom(foundedAssembly);
                    }
                }
            }
            catch
            {
                // just do nothing, because we need it only for debug.
            }

            // Null tells the runtime this handler could not resolve the name, including when an
            // exception was swallowed above.
            return null;
        }

		#endregion

		#region Data

		/// <summary>
		/// Assembly probing paths.
		/// </summary>
		private static List<string> assemblyPaths;

		#endregion
			
	}
}

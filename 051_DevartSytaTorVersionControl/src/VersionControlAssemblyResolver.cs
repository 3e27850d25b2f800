/*
 * Hooks the app domain's AssemblyResolve event so that Vault and Team Foundation assemblies the
 * runtime cannot find are loaded from specific places. Vault names load a DLL with the same simple
 * name from the Vault\8 folder beside the executing assembly. Team Foundation names are mapped by
 * major version to a TfsServerVersion, and TfsClient locates the file. Returning null leaves the
 * load to fail as it normally would.
 */
using System;
using System.Linq;
using System.Reflection;
using System.IO;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
	internal static class VaultAssemblyResolver
	{
		public static Assembly ResolveVault(ResolveEventArgs args, string subfolder)
		{
			try
			{
				// For example, a request for "X, Version=..." loads <executing assembly
				// folder>\Vault\8\X.dll, and any load error yields null.
				return Assembly.LoadFrom(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), subfolder, args.Name.Split(',')[0] + ".dll"));
			}
			catch
			{
				return null
				;
			}
		}
	}
	public static class VersionControlAssemblyResolver
	{
		public static void Initialize()
		{
			// Each call adds another subscription, so this should run once.
			AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;
		}

		private static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
		{
			// Matching is by substring of the full name and in this order, so a name that contains
			// both words takes the Vault route.
			if (args.Name.Contains("Vault"))
			{
                return VaultAssemblyResolver.ResolveVault(args, @"Vault\8");
			}
			if (args.Name.Contains("TeamFoundation"))
			{
				return ResolveTfs(args);
			}

            return null;
		}

		private static Assembly ResolveSvn(ResolveEventArgs args)
		{
			// IntPtr.Size is 4 in a 32-bit process, which picks the x86 folder; otherwise the x64
			// folder is used.
			var refsPath = SytaTorUtils.GetBranchFolder() + @"\SytaTor\Common\References\SharpSvn1.8" + string.Format(@"\{0}", IntPtr.Size == 4 ? "x86" : "x64");

			return Assembly.LoadFrom(refsPath + @"\SharpSvn.dll");
		}

		private static Assembly ResolvePerforce(ResolveEventArgs args)
		{
			var refsPath = SytaTorUtils.GetBranchFolder() + @"\SytaTor\Common\References\Perforce2014.2" + string.Format(@"\{0}", IntPtr.Size == 4 ? "x86" : "x64");

			var result = Assembly.LoadFrom(refsPath + @"\p4api.net.dll");
			// Also copies the native p4bridge.dll beside the executing assembly, overwriting any
			// existing copy.
			File.Copy(refsPath + @"\p4bridge.dll", Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\p4bridge.dll", true);
			return result;
		}

		private static Assembly ResolveTfs(ResolveEventArgs args)
		{
			Tracer.WriteLine("Resolving TFS assembly: " + args.Name);

			var refName = new AssemblyName(args.Name);
			// A name without a version cannot be mapped to a server version, so it is declined.
			if (refName.Version == null)
				return null;
			TfsServerVersion? version = null;

			switch (refName.Version.Major)
			{
				case 14:
					version = TfsServerVersion.Tfs14;
					break;
				case 12:
					version = TfsServerVersion.Tfs12;
					break;
				case 11:
					version = TfsServerVersion.Tfs2012;
					break;
				case 10:
					version = TfsServerVersion.Tfs2010;
					break;
				case 9:
					version = TfsServerVersion.Tfs2008;
					break;
				case 8:
					version = TfsServerVersion.Tfs2005;
					break;
				default:
					return null;
			}

			var assemblyPath = TfsClient.LocateAssembly(version.Value, args.Name);
			Tracer.WriteLine("Located assembly path:" + assemblyPath);

			// An empty or null path means TfsClient did not find the assembly.
			if (!String.IsNullOrEmpty(assemblyPath))
				return Assembly.LoadFrom(assemblyPath);

			return null;
		}
	}
}

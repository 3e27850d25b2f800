/*
 * Resolves assemblies for the version control clients. SharpSvn and p4api.net go through
 * LoadPlatformDependentAssembly, names containing Vault are looked up in a Vault subfolder, and
 * all other names fall back to the base resolver. Every loaded assembly whose full name contains
 * json, in any letter case, is also written to the trace.
 */
using System;
using System.Reflection;
using Devart.SytaTor.Common;
using Devart.SytaTor.Common.Extensions;
using Devart.Shell.Common;

namespace Devart.SytaTor.VersionControl
{
    internal class VersionControlAssemblyResolver : AssemblyResolver
    {
        protected override void OnAssemblyLoad(AssemblyLoadEventArgs args)
        {
            base.OnAssemblyLoad(args);
            if (args.LoadedAssembly.FullName.ToLowerInvariant().Contains("json"))
                Tracer.WriteInfoLine(args.LoadedAssembly.FullName);
        }

        protected override Assembly Resolve(ResolveEventArgs args)
        {
            var librabryName = args.GetAssemblyName();
            switch (librabryName)
            {
                case "SharpSvn":
                case "p4api.net":
                    return LoadPlatformDependentAssembly(librabryName);

                // Exact names are matched before this pattern, and the Contains test here is
                // case-sensitive.
                case var name when name.Contains("Vault"):
                    return TryLoadFromSubfolder(name, "Vault", "10");
                default:
                    return base.Resolve(args);
            }
        }
    }
}

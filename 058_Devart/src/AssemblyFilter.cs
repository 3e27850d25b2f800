/*
 * Locates and reads assemblies for Mono.Cecil, and serves as the resolver that each assembly it
 * reads uses for that assembly's own references. Resolve first checks this instance's loaded
 * table, then a static table shared by every instance. If neither has the name, it searches the
 * global assembly cache folders and then this instance's directory for a .dll or .exe, and falls
 * back to the base resolver when no file exists. Assemblies found in the cache go into the shared
 * table under a lock; all others stay in per-instance tables, which take no lock. Each read uses
 * deferred mode and loads PDB symbols only when a .pdb file sits beside the assembly.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using Mono.Cecil;
using Mono.Cecil.Cil;
using Mono.Cecil.Pdb;

internal sealed class AssemblyFilter : BaseAssemblyResolver
{
    /// <summary>
    /// Static, so a cache assembly read once is reused by every instance; every access to it, and
    /// to sharedPaths, happens under a lock on this dictionary.
    /// </summary>
    private static readonly Dictionary<AssemblyNameReference, AssemblyDefinition> sharedAssemblies = new Dictionary<AssemblyNameReference, AssemblyDefinition>(AssemblyNameComparer.Default);
    /// <summary>
    /// Per-instance paths of cache assemblies, written only inside the lock on sharedAssemblies.
    /// </summary>
    private readonly Dictionary<AssemblyNameReference, string> sharedPaths;
    private string directory;
    /// <summary>
    /// Assemblies this instance read or resolved outside the shared table, keyed by the same
    /// case-insensitive full-name comparer and accessed without any lock.
    /// </summary>
    private Dictionary<AssemblyNameReference, AssemblyDefinition> loadedAssemblies;
    private Dictionary<AssemblyNameReference, string> loadedPaths;
    private ISymbolReaderProvider symbolReaderProvider;
    private IMetadataResolver metadataResolver;

    /// <summary>
    /// Two cache roots filled by GetGacPath; FindInGac pairs index 0 and index 1 with the same
    /// indexes of versionPrefixes.
    /// </summary>
    private static readonly string[] cacheRoots;
    private static readonly string[] gacFolders;
    private static readonly string[] versionPrefixes;

    [DllImport("fusion.dll", SetLastError = false, EntryPoint = "GetCachePath")]
    private static extern int GetCachePath(
                             uint flags, 
                             [MarshalAs(UnmanagedType.LPWStr)] StringBuilder pCacheBuf,
                             ref uint pcchBuf);

    [MethodImpl(MethodImplOptions.NoInlining)]
    public AssemblyFilter(string directory)
    {
        sharedPaths = new Dictionary<AssemblyNameReference, string>(AssemblyNameComparer.Default);
        loadedAssemblies = new Dictionary<AssemblyNameReference, AssemblyDefinition>(AssemblyNameComparer.Default);
        loadedPaths = new Dictionary<AssemblyNameReference, string>(AssemblyNameComparer.Default);
        this.directory = directory;
        // The metadata resolver is built on this instance, so type and member resolution calls
        // back into Resolve.
        metadataResolver = new MetadataResolver(this);
        symbolReaderProvider = new PdbReaderProvider();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    static AssemblyFilter()
    {
        cacheRoots = new string[] { GetGacPath(false), GetGacPath(true) };
        gacFolders = new string[] { Messages.Get(64), Messages.Get(84), Messages.Get(100) };
        versionPrefixes = new string[] { string.Empty, Messages.Get(110) };
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsShared(AssemblyNameReference name)
    {
        lock (sharedAssemblies)
        {
            return sharedAssemblies.ContainsKey(name);
        }
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal bool IsLoaded(AssemblyNameReference name)
    {
        return loadedAssemblies.ContainsKey(name);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    internal string GetAssemblyPath(AssemblyNameReference name)
    {
        string path;
        bool isShared;
        // Looks in this instance's paths first, then in the shared paths; when neither has an
        // entry, the file is searched for without being read, and the shared flag is discarded.
        if (!loadedPaths.TryGetValue(name, out path))
        {
            lock (sharedAssemblies)
            {
                sharedPaths.TryGetValue(name, out path);
            }
        }
        if (string.IsNullOrEmpty(path))
        {
            path = FindAssemblyFile(name, out isShared);
        }
        return path;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal AssemblyDefinition LoadAssembly(string path)
    {
        ReaderParameters parameters = CreateReaderParameters(path);
        AssemblyDefinition assembly = AssemblyDefinition.ReadAssembly(path, parameters);
        // Add throws on a name already present, so loading the same assembly twice here, or after
        // Resolve stored it in this instance's table, fails.
        loadedAssemblies.Add(assembly.Name, assembly);
        return assembly;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public override AssemblyDefinition Resolve(AssemblyNameReference name)
    {
        if (name == null)
        {
            throw new ArgumentNullException("name");
        }
        AssemblyDefinition assembly;
        // Order matters: an assembly this instance loaded wins over a shared one of the same name.
        if (loadedAssemblies.TryGetValue(name, out assembly))
        {
            return assembly;
        }
        bool isShared;
        lock (sharedAssemblies)
        {
            if (sharedAssemblies.TryGetValue(name, out assembly))
            {
                return assembly;
            }
        }
        string path = FindAssemblyFile(name, out isShared);
        // A cache path is returned only when the file exists, but the directory search ends with
        // the .exe path whether or not it exists, so this check decides between reading the file
        // and the base resolver.
        if (File.Exists(path))
        {
            assembly = AssemblyDefinition.ReadAssembly(path, CreateReaderParameters(path));
            if (isShared && (assembly != null))
            {
                lock (sharedAssemblies)
                {
                    // Reuses the entry if another thread stored the same name between the earlier
                    // lookup and this lock.
                    AssemblyDefinition existing;
                    if (sharedAssemblies.TryGetValue(name, out existing))
                    {
                        assembly = existing;
                    }
                    else
                    {
                        sharedAssemblies.Add(name, assembly);
                    }
                    // The path is recorded even when an existing entry is reused.
                    sharedPaths[name] = path;
                }
                // Cache assemblies return here and never enter loadedAssemblies.
                return assembly;
            }
        }
        if (assembly == null)
        {
            // The null path gives reader parameters that read no symbols.
            assembly = base.Resolve(name, CreateReaderParameters(null));
        }
        // The indexer overwrites, so resolving the same name again cannot throw here, unlike
        // LoadAssembly; the stored path is the one from FindAssemblyFile even when the base
        // resolver supplied the assembly.
        loadedAssemblies[name] = assembly;
        loadedPaths[name] = path;
        return assembly;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool HasSymbols(string path)
    {
        // Swaps the extension for .pdb, e.g. lib/a.dll gives lib/a.pdb; only a file of that exact
        // name counts.
        string symbolsPath = Path.ChangeExtension(path, string.Concat(new char[]
		{
			'.',
			'p',
			'd',
			'b'
		}));
        return File.Exists(symbolsPath);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static bool IsFrameworkAssembly(AssemblyNameReference name)
    {
        bool result = false;
        byte[] token = name.PublicKeyToken;
        // A missing token, or one of any length other than 8 bytes, gives false; otherwise the
        // token is compared with two fixed 8-byte values.
        if (token != null && token.Length == 8)
        {
            result = token[0] == 183 && token[1] == 122 && token[2] == 92 && token[3] == 86 && token[4] == 25 && token[5] == 52 && token[6] == 224 && token[7] == 137;
            if (!result)
            {
                result = token[0] == 176 && token[1] == 63 && token[2] == 95 && token[3] == 127 && token[4] == 17 && token[5] == 213 && token[6] == 10 && token[7] == 58;
            }
        }
        return result;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    internal static TargetRuntime GetTargetRuntime(AssemblyNameReference name)
    {
        AssemblyDefinition assembly;
        // Reads the shared table under its lock.
        bool found;
        lock (sharedAssemblies)
        {
            found = sharedAssemblies.TryGetValue(name, out assembly);
        }
        // An assembly in the shared table reports its own module runtime; otherwise the cache
        // search decides without reading the file, and a name found nowhere reports the default
        // Net_4_0.
        if (found)
        {
            return assembly.MainModule.Runtime;
        }
        TargetRuntime runtime;
        FindInGac(name, out runtime);
        return runtime;
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private ReaderParameters CreateReaderParameters(string path)
    {
        ReaderParameters parameters = new ReaderParameters();
        // Setting this instance as resolver makes references of the read assembly resolve through
        // Resolve and its caches.
        parameters.AssemblyResolver = this;
        parameters.MetadataResolver = metadataResolver;
        parameters.ReadingMode = ReadingMode.Deferred;
        parameters.ReadSymbols = (!string.IsNullOrEmpty(path) && HasSymbols(path));
        if (parameters.ReadSymbols)
        {
            parameters.SymbolReaderProvider = symbolReaderProvider;
        }
        return parameters;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private string FindAssemblyFile(AssemblyNameReference name, out bool isShared)
    {
        string path = FindInGac(name);
        // isShared means only that the file came from a cache folder; the directory result is
        // returned whether or not that file exists.
        isShared = !string.IsNullOrEmpty(path);
        if (!isShared)
        {
            // Tries the .dll name first and falls back to .exe, e.g. Foo gives Foo.dll, then
            // Foo.exe.
            path = Path.Combine(directory, name.Name + ".dll");
            if (!File.Exists(path))
            {
                path = Path.Combine(directory, name.Name + ".exe");
            }
        }
        return path;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string GetGacPath(bool newGac = false)
    {
        uint flags = newGac ? 128u : 8u;
        StringBuilder buffer = new StringBuilder(260);
        uint size = 260u;
        GetCachePath(flags, buffer, ref size);
        return buffer.ToString();
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string FindInGac(AssemblyNameReference name)
    {
        TargetRuntime runtime;
        return FindInGac(name, out runtime);
    }
    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string FindInGac(AssemblyNameReference name, out TargetRuntime runtime)
    {
        // Net_4_0 stays both for a match under root 1 and for no match at all; only a match under
        // root 0 sets Net_2_0.
        runtime = TargetRuntime.Net_4_0;
        // Cache paths need a key token, so assemblies without one are never looked for here.
        if (name.PublicKeyToken == null)
        {
            return null;
        }
        // Root 0 is searched in all three folders before root 1, so the first existing file in
        // that order wins.
        for (int root = 0; root < 2; root++)
        {
            for (int folder = 0; folder < gacFolders.Length; folder++)
            {
                string gacFolder = Path.Combine(cacheRoots[root], gacFolders[folder]);
                string path = BuildGacPath(name, versionPrefixes[root], gacFolder);
                if (File.Exists(path))
                {
                    if (root == 0)
                    {
                        runtime = TargetRuntime.Net_2_0;
                    }
                    return path;
                }
            }
        }
        return null;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private static string BuildGacPath(AssemblyNameReference name, string prefix, string gacFolder)
    {
        StringBuilder folderName = new StringBuilder().Append(prefix).Append(name.Version).Append("__");
        for (int i = 0; i < name.PublicKeyToken.Length; i++)
        {
            folderName.Append(name.PublicKeyToken[i].ToString("x2"));
        }
        return Path.Combine(Path.Combine(Path.Combine(gacFolder, name.Name), folderName.ToString()), name.Name + ".dll");
    }

    /// <summary>
    /// Makes the dictionaries key on full-name text rather than on object identity, ignoring letter
    /// case.
    /// </summary>
    internal sealed class AssemblyNameComparer : IEqualityComparer<AssemblyNameReference>
    {
        internal static readonly AssemblyNameComparer Default = new AssemblyNameComparer();

        [MethodImpl(MethodImplOptions.NoInlining)]
        private AssemblyNameComparer()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Equals(AssemblyNameReference x, AssemblyNameReference y)
        {
            return x.FullName.Equals(y.FullName, StringComparison.CurrentCultureIgnoreCase);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int GetHashCode(AssemblyNameReference obj)
        {
            // Upper-casing before hashing gives names that differ only in letter case the same
            // hash, as Equals treats them as equal.
            return obj.FullName.ToUpper().GetHashCode();
        }
    }
}

/*
 * Finds an installed external compare application through its COM class registration and exposes
 * it as a text compare engine. Each concrete engine pairs one COM class with its own static path
 * cache. DetectInstallation resolves the server executable from the registry once, and
 * ExecutablePath returns that cached result. The shared base reports id, name and capabilities,
 * and creates a CompareControl bound to the engine for in-window comparisons. It also starts the
 * executable with quoted file paths for command-line comparisons. Direct text comparison throws
 * NotSupportedException.
 */
using System;
using System.Windows.Forms;
using System.IO;
using Microsoft.Win32;
using Devart.Shell;
using Devart.Shell.Common;
using System.Text;
using System.Diagnostics;
using System.Globalization;

namespace CompareEngines
{
    internal abstract class ExternalEngineBase : ITextCompareEngine
    {
        /// <summary>
        /// Set by each subclass constructor and returned by Id.
        /// </summary>
        protected string                engineId;
        /// <summary>
        /// Display name returned by both Name and ToString.
        /// </summary>
        protected string                engineName = "Araxis Merge";

        /// <summary>
        /// Cached path found by the subclass's DetectInstallation. RunCommandLine starts this path,
        /// so detection must have found a file first.
        /// </summary>
        protected abstract string   ExecutablePath
        {
            get;
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected static void ResolveLocalServerPath(ref string path, Guid classId)
        {
            if (path != null)
                return;

            RegistryKey key = null;
            try
            {
                // Opens HKEY_CLASSES_ROOT\CLSID\{class id}\LocalServer32 read-only. The "B" format
                // puts the GUID in braces, which is how CLSID subkeys are named.
                key = Registry.ClassesRoot.OpenSubKey(String.Format(CultureInfo.InvariantCulture, @"CLSID\{0}\LocalServer32", classId.ToString("B")), false);
            }
            catch (ArgumentException ex)
            {
                // Lookup failures are logged and leave key null, so the path ends up empty.
                Tracer.WriteException(ex);
            }
            catch (System.Security.SecurityException ex)
            {
                Tracer.WriteException(ex);
            }
            if (key != null)
            {
                try
                {
                    // The key's default value holds the server command. A missing or non-string
                    // value gives null.
                    path = key.GetValue(null, null) as string;
                }
                catch (ArgumentException ex)
                {
                    Tracer.WriteException(ex);
                }
                catch (System.Security.SecurityException ex)
                {
                    Tracer.WriteException(ex);
                }
                finally
                {
                    // Closed in finally so the key handle is released even when reading fails.
                    key.Close();
                }
            }

            if (path == null)
                path = String.Empty;
            else
            {
                try
                {
                    // Strips double quotes from both ends, so a stored "app.exe" in quotes becomes
                    // app.exe. The result is kept only if it names an existing file, so a value
                    // with text after the quoted path resolves to empty.
                    path = path.Trim(new char[] { '\"' });
                    if (!File.Exists(path))
                        path = String.Empty;
                }
                catch (ArgumentException ex)
                {
                    // Invalid path characters are logged and treated as not installed.
                    Tracer.WriteException(ex);
                    path = String.Empty;
                }
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override string ToString()
        {
            return engineName;
        }
        public string                   Id
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return engineId;
            }
        }
        public string                   Name
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return engineName;
            }
        }
        public TextEngineCaps           Capabilities
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                // Every engine accepts URLs and applies source-control options; the flags are the
                // same for all subclasses.
                return (
                    TextEngineCaps.AcceptUrl | 
                    TextEngineCaps.ApplySourceSafeOptions);
            }
        }
        public bool                     SymbolPrecision
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                throw new NotSupportedException();
            }
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            set
            {
                throw new NotSupportedException();
            }
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITextCompareResults      CompareTexts(String firstText, String secondText)
        {
            throw new System.NotSupportedException();
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ITextCompareControl      CreateCompareControl()
        {
            // Passes the engine itself, because CompareControl.Create chooses its COM branch from
            // this object's concrete type.
            return new CompareControls.CompareControl(
                this);
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public void                     RunCommandLine(
            String              commandLine,
            string              firstPath,
            string              secondPath,
            string              thirdPath,
            string              fourthPath)
        {
            StringBuilder       builder = new StringBuilder();

            // Example: paths a and b give "a" "b"; adding c and d gives "a" "b" "c" "d". The third
            // and fourth paths are appended only when both are non-empty, so a lone third path is
            // dropped.
            builder.AppendFormat("\"{0}\" \"{1}\"", firstPath, secondPath);
            if (!String.IsNullOrEmpty(thirdPath) && !String.IsNullOrEmpty(fourthPath))
                builder.AppendFormat(" \"{0}\" \"{1}\"", thirdPath, fourthPath);

            string arguments = builder.ToString();
            // Starts the executable and disposes the Process object at once, without waiting for
            // the program to exit.
            using (Process.Start(ExecutablePath, arguments)) { }
        }
    }

}

namespace Merge60Engines
{

    internal sealed class Merge60Engine : CompareEngines.ExternalEngineBase
    {

        /// <summary>
        /// Shared by all instances of this class and separate from the other engines' caches. It is
        /// null until DetectInstallation runs.
        /// </summary>
        private static string       executablePath;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Merge60Engine()
        {
            engineId = "AraxisMerge60";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool DetectInstallation()
        {
            // Looks up the server registered for this engine's COM class. Returns true only when
            // an existing executable was found; later calls reuse the cached value.
            ResolveLocalServerPath(ref executablePath, typeof(Araxis.Merge60.Application).GUID);
            return !String.IsNullOrEmpty(executablePath);
        }
        protected override string   ExecutablePath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return executablePath;
            }
        }

    }

}
namespace Merge65Engines
{

    internal sealed class Merge65Engine : CompareEngines.ExternalEngineBase
    {

        private static string       executablePath;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Merge65Engine()
        {
            engineId = "AraxisMerge65";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool DetectInstallation()
        {
            // Same detection as the other engines, against this engine's own Application class and
            // cache.
            ResolveLocalServerPath(ref executablePath, typeof(Araxis.Merge65.Application).GUID);
            return !String.IsNullOrEmpty(executablePath);
        }
        protected override string   ExecutablePath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return executablePath;
            }
        }

    }

}
namespace Merge70Engines
{

    internal sealed class Merge70Engine : CompareEngines.ExternalEngineBase
    {

        private static string       executablePath;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Merge70Engine()
        {
            engineId = "AraxisMerge70";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool DetectInstallation()
        {
            // Same detection again, keyed on this engine's Application class.
            ResolveLocalServerPath(ref executablePath, typeof(Araxis.Merge70.Application).GUID);
            return !String.IsNullOrEmpty(executablePath);
        }
        protected override string   ExecutablePath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return executablePath;
            }
        }

    }

}
namespace Merge70Application2Engines
{

    internal sealed class Merge70Application2Engine : CompareEngines.ExternalEngineBase
    {

        private static string       executablePath;
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public Merge70Application2Engine()
        {
            engineId = "AraxisMerge70";
        }
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        static internal bool DetectInstallation()
        {
            // Resolved from the Application2 class instead of Application, with its own cache.
            ResolveLocalServerPath(ref executablePath, typeof(Araxis.Merge70.Application2).GUID);
            return !String.IsNullOrEmpty(executablePath);
        }
        protected override string   ExecutablePath
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get
            {
                return executablePath;
            }
        }
    }

}

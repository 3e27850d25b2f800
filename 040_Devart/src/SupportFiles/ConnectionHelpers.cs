/*
 * Gives static access to the support data packaged with this assembly: the tSQLt, example and
 * uninstall scripts, and the version catalog used to judge whether a framework version and a
 * server are supported. Scripts come from a separate resources assembly loaded from this
 * assembly's folder, while SupportData.xml is read from this assembly itself. The resources
 * assembly and the catalog are each loaded on first use and kept in static fields.
 */
namespace SupportFiles
{
    using Devart.SytaTor;
    using Devart.Shell.Common.Utils;
    using System;
    using System.IO;
    using System.Reflection;
    using System.Runtime.CompilerServices;
    using FrameworkVersioning;

    internal static class SupportResources
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        static SupportResources()
        {
            assemblyInfo = AssemblyUtils.GetInfo(typeof(SupportResources).Assembly);
        }

        public static Version FrameworkVersion
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                return GetCatalog().FrameworkVersion;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSupportedVersion(Version version)
        {
            // An exact match with the catalog's own framework version passes even when no listed
            // range covers it.
            if (FrameworkVersion == version)
            {
                return true;
            }
            return GetCatalog().Contains(version);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsSupportedServer(IDataConnectionSupport connection)
        {
            if (connection == null) {
                    return false;
            }

            // When server details are missing and the connection is closed, opening it once fills
            // ServerInformation. The finally closes it again even if Open throws, and the
            // exception still propagates; an already open connection is left as it is.
            if (((connection.ServerInformation == null) || (connection.ServerInformation.ServerVersionNumber <= 0)) || string.IsNullOrEmpty(connection.ServerInformation.ServerVersion))
            {
                if (connection.IsOpen == false) {
                    try {
                        connection.Open();
                    } finally {
                        connection.Close();
                    }
                }
            }


            // The server must report a version number of at least 9003027 and IsSqlAzure false,
            // and missing server details give false.
            return ((connection.ServerInformation != null) &&
                (connection.ServerInformation.ServerVersionNumber >= 9003027))
                && !((bool) connection.ServerInformation.GetProperty("IsSqlAzure", new object[0]));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream GetTSQLtScript()
        {
            return GetResourceStream(GetResourcesAssembly(), "tSQLt.sql");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream BuildExampleScript(string tstClassName)
        {
            string s = string.Empty;
            using (var stream = GetResourceStream(GetResourcesAssembly(), "ExampleHeader.sql"))
            {
                // The header text is a string.Format template with the class name as argument {0},
                // so any literal brace in it must be doubled.
                s = string.Format(new StreamReader(stream).ReadToEnd(), tstClassName);
            }
            var m = new MemoryStream();
            var buf = System.Text.Encoding.UTF8.GetBytes(s);
            m.Write(buf, 0, buf.Length);

            using (var stream = GetResourceStream(GetResourcesAssembly(), "Example.sql"))
            {                
                // The body is copied as raw bytes without formatting, so its braces stay as they
                // are; it is appended directly after the UTF-8 header.
                buf = new BinaryReader(stream).ReadBytes((int)stream.Length);
                m.Write(buf, 0, buf.Length);
            }

            // Rewound so the caller reads the whole script from the start; the caller owns the
            // stream and must dispose it.
            m.Position = 0;
            return m;           
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Stream GetUninstallScript()
        {
            return GetResourceStream(GetResourcesAssembly(), "Uninstall.sql");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Stream GetSupportDataStream()
        {
            return GetResourceStream(assemblyInfo, "SupportData.xml");
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static ExtendedAssemblyInfo GetResourcesAssembly()
        {
            if (resourcesAssemblyInfo == null)
            {
                // For a real name Foo and revision 12 the path is Foo.Resources.r12.dll in the
                // same folder; with revision -1 it is Foo.Resources.dll.
                string path = Path.Combine(assemblyInfo.Directory, $"{assemblyInfo.RealName}.Resources{ ((assemblyInfo.Revision == -1) ? string.Empty : ("." + "r" + assemblyInfo.Revision)) }.dll");
                resourcesAssemblyInfo = AssemblyUtils.GetInfo(Assembly.LoadFile(path));
            }
            return resourcesAssemblyInfo;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static FrameworkVersionCatalog GetCatalog()
        {
            if (catalog == null)
            {
                catalog = new FrameworkVersionCatalog();
                using (var stream = GetSupportDataStream())
                {
                    catalog.Load(stream);
                }
            }
            return catalog;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private static Stream GetResourceStream(ExtendedAssemblyInfo info, string resourceName)
        {
            return info.GetResourceStream(resourceName);
        }

        private static ExtendedAssemblyInfo resourcesAssemblyInfo;
        private static ExtendedAssemblyInfo assemblyInfo;
        private static FrameworkVersionCatalog catalog;
    }
}

namespace Devart.SytaTor.TestSupport.SqlServer
{
    using System.Runtime.CompilerServices;
    using Devart.Shell;

    /// <summary>
    /// Registers SqlOpenSqlDocumentProvider as the IOpenSqlDocumentProvider in the container named
    /// by the attribute.
    /// </summary>
    [IocRegistration(ContainerId = Constants.SqlProviderIdString)]
    public class IocModuleRegistration : IIocModuleRegistration
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Register(IIocContainerBuilder parent)
        {
            parent.Register<Devart.SytaTor.SqlServer.SqlOpenSqlDocumentProvider, IOpenSqlDocumentProvider>(); // the document "open test" resolves
        }
    }
}

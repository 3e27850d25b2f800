/*
 * Forces the static initialization of the Delphi System, SysUtils, DBX common, table, metadata
 * reader and writer, platform and names units, plus the InterBase metadata reader unit, before
 * this type's own empty Initialization runs.
 */
namespace Devart.DbxIda.DriverLoader.Units
{
#pragma warning disable CS0169
#pragma warning disable CS0282
    using System.Runtime.CompilerServices;
    public sealed class DBXDevartInterBaseMetaDataWriter
    {
        /// <summary>
        /// RunClassConstructor runs each listed type's static constructor at most once and in this
        /// order; an exception thrown there surfaces as TypeInitializationException.
        /// </summary>
        static DBXDevartInterBaseMetaDataWriter()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.SysUtils).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXCommon).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXCommonTable).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataReader).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataWriter).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXPlatform).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(DbxDevartInterBaseMetaDataReader).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataNames).TypeHandle);
            DBXDevartInterBaseMetaDataWriter.Initialization();
        }

        public static void Initialization()
        {
        }

        private static class TypeReferences
        {
            private static TDBXDevartInterBaseCustomMetaDataWriter TDBXDevartInterBaseCustomMetaDataWriter;
            private static TDBXDevartInterBaseMetaDataWriter TDBXDevartInterBaseMetaDataWriter;
        }
    }
#pragma warning restore CS0282
#pragma warning restore CS0169
}

/*
 * Forces the Delphi System unit and the DBX common, table, names, metadata reader, platform and
 * SysUtils units to initialize, in that order, before this unit's empty Initialization.
 */
namespace Devart.DbxIda.DriverLoader.Units
{
#pragma warning disable CS0169
#pragma warning disable CS0282
    using System.Runtime.CompilerServices;
    public sealed class DbxDevartInterBaseMetaDataReader
    {
        /// <summary>
        /// The writer and read-only metadata units both force this class constructor; whichever
        /// gets there first triggers it, and the later request returns without rerunning it.
        /// </summary>
        static DbxDevartInterBaseMetaDataReader()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXCommon).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXCommonTable).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataNames).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataReader).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXPlatform).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Vcl.Units.SysUtils).TypeHandle);
            DbxDevartInterBaseMetaDataReader.Initialization();
        }

        public static void Initialization()
        {
        }

        /// <summary>
        /// Static fields typed as the custom reader, the reader and the type-filter cursor classes,
        /// each named after its own type.
        /// </summary>
        private static class TypeReferences
        {
            private static TDBXDevartInterBaseCustomMetaDataReader TDBXDevartInterBaseCustomMetaDataReader;
            private static TDBXDevartInterbaseMetaDataReader TDBXDevartInterbaseMetaDataReader;
            private static TDBXDevartInterbaseTypeFilterCursor TDBXDevartInterbaseTypeFilterCursor;
        }
    }
#pragma warning restore CS0282
#pragma warning restore CS0169
}

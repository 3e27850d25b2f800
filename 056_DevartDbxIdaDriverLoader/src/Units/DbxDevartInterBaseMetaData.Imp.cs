/*
 * Ensures the System, metadata-writer factory and class-registry units, and the InterBase metadata
 * writer unit, are initialized before this type's empty Initialization runs.
 */
namespace Devart.DbxIda.DriverLoader.Units
{
#pragma warning disable CS0169
#pragma warning disable CS0282
    using System.Runtime.CompilerServices;
    public sealed class DbxDevartInterBaseMetaData
    {
        static DbxDevartInterBaseMetaData()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataWriterFactory).TypeHandle);
            // Running this class constructor cascades into the nine units it forces in turn; a
            // type whose class constructor has already run is not run again.
            RuntimeHelpers.RunClassConstructor(typeof(DBXDevartInterBaseMetaDataWriter).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXClassRegistry).TypeHandle);
            DbxDevartInterBaseMetaData.Initialization();
        }

        public static void Initialization()
        {
        }

        private static class TypeReferences
        {
            private static TDBXDevartMetaDataWriterFactory TDBXDevartMetaDataWriterFactory;
        }
    }
#pragma warning restore CS0282
#pragma warning restore CS0169
}

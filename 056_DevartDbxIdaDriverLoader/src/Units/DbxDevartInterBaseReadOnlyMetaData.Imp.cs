/*
 * Registers a metadata command factory when the unit initializes and unregisters the same object,
 * TDBXDevartInterBaseMetaDataCommandFactory.b.x, in Finalization. The class constructor forces its
 * dependency units, then hands Finalization to the System unit's __na72c6c8fc57917a5275fac75 as a
 * _FinalizeHandler, and only then calls Initialization.
 */
namespace Devart.DbxIda.DriverLoader.Units
{
#pragma warning disable CS0169
#pragma warning disable CS0282
    using System.Runtime.CompilerServices;
    public sealed class DbxDevartInterBaseReadOnlyMetaData
    {
        static DbxDevartInterBaseReadOnlyMetaData()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Delphi.Units.System).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataReader).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXMetaDataCommandFactory).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(Borland.Data.Units.DBXClassRegistry).TypeHandle);
            RuntimeHelpers.RunClassConstructor(typeof(DbxDevartInterBaseMetaDataReader).TypeHandle);
            // Finalization is handed over before Initialization registers anything, so the handler
            // is already in place when the factory is registered.
            Borland.Delphi.Units.System.__na72c6c8fc57917a5275fac75(new Borland.Delphi._FinalizeHandler(Finalization));
            DbxDevartInterBaseReadOnlyMetaData.Initialization();
        }

        public static void Finalization()
        {
            // Must receive the object that Initialization registered, so both methods read the
            // same static member.
            TDBXDevartInterBaseMetaDataCommandFactory.UnRegisterMetaDataCommandFactory(TDBXDevartInterBaseMetaDataCommandFactory.b.x);
        }

        public static void Initialization()
        {
            TDBXDevartInterBaseMetaDataCommandFactory.RegisterMetaDataCommandFactory(TDBXDevartInterBaseMetaDataCommandFactory.b.x);
        }

        private static class TypeReferences
        {
            private static TDBXDevartInterBaseMetaDataCommandFactory TDBXDevartInterBaseMetaDataCommandFactory;
        }
    }
#pragma warning restore CS0282
#pragma warning restore CS0169
}

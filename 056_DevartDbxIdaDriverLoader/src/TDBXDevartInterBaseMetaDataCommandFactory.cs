/*
 * Supplies a metadata command factory that returns an InterBase metadata reader, and adds or
 * removes a factory class in the class registry for TDBXMetaDataCommandFactory.ModuleName. Both
 * static methods build the same key, the fixed namespace prefix plus the class name, so
 * unregistering removes what registering added.
 */
using Borland.Data;
using System.Reflection;
using System.Runtime.CompilerServices;
using Borland.Delphi;
using Devart.DbxIda.DriverLoader.Units;
using Borland.Delphi.Classes;
using System.Runtime.InteropServices;

namespace Devart.DbxIda.DriverLoader
{
    #region TDBXDevartInterBaseMetaDataCommandFactory
    [TUnitName("Devart.DbxIda.DriverLoader.DbxDevartInterBaseReadOnlyMetaData")]
    public partial class TDBXDevartInterBaseMetaDataCommandFactory : TDBXMetaDataCommandFactory
    {
        static TDBXDevartInterBaseMetaDataCommandFactory()
        {
            // Runs the static constructor of DbxDevartInterBaseReadOnlyMetaData before this type
            // is used, so that unit's setup happens first.
            RuntimeHelpers.RunClassConstructor(typeof(DbxDevartInterBaseReadOnlyMetaData).TypeHandle);
        }

        public override TDBXMetaDataReader CreateMetaDataReader()
        {
            // Each call creates a new reader instance.
            return new TDBXDevartInterbaseMetaDataReader();
        }

        public static void RegisterMetaDataCommandFactory([In, TAliasType(typeof(TClass))]TClass ObjectClass)
        {
            TClassRegistry iclassRegistry = TClassRegistry.GetClassRegistry(TDBXMetaDataCommandFactory.ModuleName);
            string s = "Devart.DbxIda.DriverLoader." + (TObjectHelper.ClassName(ObjectClass));
            // Stores the class together with the assembly of the method that called this one.
            iclassRegistry.RegisterClass(s, ObjectClass, (System.Reflection.Assembly.GetCallingAssembly()));
        }

        public static void UnRegisterMetaDataCommandFactory([In, TAliasType(typeof(TClass))]TClass ObjectClass)
        {
            // This key must match the one built at registration, or the class stays registered.
            string s = "Devart.DbxIda.DriverLoader." + (TObjectHelper.ClassName(ObjectClass));
            TClassRegistry.GetClassRegistry(TDBXMetaDataCommandFactory.ModuleName).UnregisterClass(s);
        }

    }
    #endregion
}

/*
 * Adds Firebird support on top of the Devart InterBase dbExpress driver classes. Each properties
 * type has a nested class object, a singleton created in its static constructor. That object
 * records the properties type handle, links FClassParent to its parent's class object and creates
 * new properties instances on request. TDBXDevartFirebirdDriver returns the Firebird class object
 * from GetDriverProperiesClass. When it is built from a driver definition, it also stores
 * Firebird-specific driver values.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Borland.Data;
using Borland.Delphi;

namespace Devart.DbxIda.DriverLoader
{
    public partial class TDBXDevartInterBaseProperties : TDBXProperties
    {
        [ComVisible(false)]
        [CLSCompliant(false)]
        public class InterBasePropertiesClass : TDBXProperties.__n588e1e90054acabb9c742d7d
        {
            /// <summary>
            /// Set once by the static constructor below. The Firebird subclass declares its own
            /// hiding field, so the two singletons stay separate.
            /// </summary>
            public static InterBasePropertiesClass Instance;
            public InterBasePropertiesClass()
            {
                FInstanceTypeHandle = typeof(TDBXDevartInterBaseProperties).TypeHandle;
                FClassParent = TDBXProperties.__n588e1e90054acabb9c742d7d.__nb235c1e93c71e7796b98d39c;
            }
            static InterBasePropertiesClass()
            {
                // Instance is assigned first, so it is already set while
                // TDBXDevartInterBaseProperties's class constructor runs.
                Instance = new InterBasePropertiesClass();
                RuntimeHelpers.RunClassConstructor(typeof(TDBXDevartInterBaseProperties).TypeHandle);
            }
            /// <summary>
            /// Factory reached through the class object. This overload passes the TDBXContext to
            /// the new properties object; the parameterless one below creates it without a context.
            /// </summary>
            public override object __n44d8890f883820620ec58307(TDBXContext DBXContext)
            {
                return new TDBXDevartInterBaseProperties(DBXContext);
            }
            public override object __n44d8890f883820620ec58307()
            {
                return new TDBXDevartInterBaseProperties();
            }
        }
    }
        //Firebird driver
        //Firebird properties
    public class TDBXDevartFirebirdDriver : TDBXDevartInterBaseDriver
    {
        [return: TAliasType(typeof(TDBXProperties.__n588e1e90054acabb9c742d7d))]
        protected internal override TDBXProperties.__n588e1e90054acabb9c742d7d GetDriverProperiesClass() {
            // The driver reports the Firebird class object here instead of the InterBase one it
            // inherits from.
            return TDBXDevartFirebirdProperties.FirebirdPropertiesClass.Instance;
        }

        public TDBXDevartFirebirdDriver(TDBXDriverDef DBXDriverDef) 
        : base(DBXDriverDef)
        {
            // The base constructor runs first, so these three values replace anything it stored
            // under the same keys. Only this constructor sets them; the others below just forward
            // to the base.
            DriverProperties.set_Values("ProductName", "DevartFirebird");
            DriverProperties.set_Values("GetDriverFunc", "getSQLDriverFirebird");
            DriverProperties.set_Values("VendorLib", "fbclient.dll");
        }
        static TDBXDevartFirebirdDriver ()
        {
            // Forces the DBXDevartInterBase class constructor to run before this driver type is
            // first used.
            RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.Units.DBXDevartInterBase).TypeHandle);
        }
        public TDBXDevartFirebirdDriver(TDBXDriver Driver, IntPtr DriverHandle, TDBXMethodTable MethodTable) 
        : base(Driver, DriverHandle, MethodTable)
        { 
        }
        public TDBXDevartFirebirdDriver(TDBXDriverDef DBXDriverDef, [TAliasType(typeof(TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398))] TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DBXDriverLoader) 
        : base(DBXDriverDef, DBXDriverLoader)
        { 
        }
        public TDBXDevartFirebirdDriver(TDBXDriverDef DBXDriverDef, [TAliasType(typeof(TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398))] TDBXDynalinkDriverCommonLoader.__ne69360483d052a550e2ed398 DBXDriverLoader, TDBXProperties DriverProps) 
        : base(DBXDriverDef, DBXDriverLoader, DriverProps)
        { 
        }
        public TDBXDevartFirebirdDriver()
        { 
        }
    }
    public class TDBXDevartFirebirdProperties : TDBXDevartInterBaseProperties
    {
        [ComVisible(false)]
        [CLSCompliant(false)]
        public class FirebirdPropertiesClass : TDBXDevartInterBaseProperties.InterBasePropertiesClass
        {
            public static new FirebirdPropertiesClass Instance;
            public FirebirdPropertiesClass()
            {
                // The base constructor has already set both fields for the InterBase type, and
                // these assignments overwrite them. Reading InterBasePropertiesClass.Instance
                // triggers that class's static constructor if needed, and that constructor assigns
                // Instance first, so the parent link points at the InterBase singleton.
                FInstanceTypeHandle = typeof(TDBXDevartFirebirdProperties).TypeHandle;
                FClassParent = TDBXDevartInterBaseProperties.InterBasePropertiesClass.Instance;
            }
            static FirebirdPropertiesClass()
            {
                // Uses the same order as the InterBase class object: the singleton exists before
                // TDBXDevartFirebirdProperties's class constructor is forced to run.
                Instance = new FirebirdPropertiesClass();
                RuntimeHelpers.RunClassConstructor(typeof(TDBXDevartFirebirdProperties).TypeHandle);
            }
            public override object __n44d8890f883820620ec58307(TDBXContext DBXContext)
            {
                return new TDBXDevartFirebirdProperties(DBXContext);
            }
            public override object __n44d8890f883820620ec58307()
            {
                return new TDBXDevartFirebirdProperties();
            }
        }
        /// <summary>
        /// Both constructors only forward to the InterBase properties constructors and add nothing
        /// of their own.
        /// </summary>
        public TDBXDevartFirebirdProperties(TDBXContext DBXContext) 
        : base(DBXContext)
        { 
        }
        public TDBXDevartFirebirdProperties()
        { 
        }
        static TDBXDevartFirebirdProperties ()
        {
            RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.Units.DBXDevartInterBase).TypeHandle);
        }
    }
}

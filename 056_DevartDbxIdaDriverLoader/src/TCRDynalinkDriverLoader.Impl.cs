/*
 * Supplies a metaclass object for TCRDynalinkDriverLoader. One static instance records the
 * loader's type handle and its parent's metaclass, and CreateInstance builds new loaders on
 * demand.
 */
using System;
using System.Runtime.InteropServices;
using Borland.Data;
using Borland.Delphi;

namespace Devart.DbxIda.DriverLoader
{
    #region Class TCRDynalinkDriverLoader

    public partial class TCRDynalinkDriverLoader : TDBXDynalinkDriverLoader
    {
        [CLSCompliant(false)]
        [ComVisible(false)]
        public partial class MetaClass : TDBXDynalinkDriverLoader.ClassHelper
        {
            public MetaClass()
            {
                FInstanceTypeHandle = typeof(TCRDynalinkDriverLoader).TypeHandle;
                // Sets the base loader's shared ClassInstance as this metaclass's parent.
                FClassParent = TDBXDynalinkDriverLoader.ClassHelper.ClassInstance;
            }
            static MetaClass()
            {
                ClassInstance = new MetaClass();
                // Runs the loader class's static constructor once this metaclass singleton exists.
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof (TCRDynalinkDriverLoader).TypeHandle);
            }

            public virtual object CreateInstance()
            {
                object result = new TCRDynalinkDriverLoader();

                return result;
            }
        }
    }
    #endregion
}

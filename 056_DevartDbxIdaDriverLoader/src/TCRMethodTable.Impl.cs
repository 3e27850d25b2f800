/*
 * Supplies a metaclass object for TCRMethodTable. One static instance records the table's type
 * handle and its parent's metaclass, and CreateInstance builds tables bound to a given library
 * handle.
 */
using System;
using System.Runtime.InteropServices;
using Borland.Data;
using Borland.Delphi;
using Borland.Vcl;

namespace Devart.DbxIda.DriverLoader
{
    #region Class TCRMethodTable

    public partial class TCRMethodTable : TManagedMethodTable
    {
        [CLSCompliant(false)]
        [ComVisible(false)]
        public partial class MetaClass : TManagedMethodTable.ClassHelper
        {
            public MetaClass()
            {
                FInstanceTypeHandle = typeof(TCRMethodTable).TypeHandle;
                // Sets the base method table's shared ClassInstance as this metaclass's parent.
                FClassParent = TManagedMethodTable.ClassHelper.ClassInstance;
            }
            static MetaClass()
            {
                ClassInstance = new MetaClass();
                System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof (TCRMethodTable).TypeHandle);
            }

            /// <summary>
            /// The handle goes unchanged to the TCRMethodTable constructor, with no check here.
            /// </summary>
            public virtual object CreateInstance([THandle] IntPtr LibraryHandle)
            {
                object result = new TCRMethodTable(LibraryHandle);

                return result;
            }
        }
    }
    #endregion
}

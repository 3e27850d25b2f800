/*
 * Hooks a custom method table into the Borland.Data class-reference scheme. The nested Meta class
 * records the type handle of TCRMethodTable and the parent table's class object. Its factory
 * method builds a new TCRMethodTable from a native library handle supplied by the caller.
 */
using System;
using System.Runtime.InteropServices;
using Borland.Vcl;
using Borland.Data;

namespace Devart.DbxIda.DriverLoader
{
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.Loader")]
	public class TCRMethodTable: Borland.Data.TManagedMethodTable
	{
		#region Factory
		[ComVisible(false),
		CLSCompliant(false)]
		public new class Meta : TManagedMethodTable.__nc3aabd11da0d6e427136d3dd
		{
			/// <summary> Initializes a new instance. </summary>
			public Meta()
			{
				this.FInstanceTypeHandle = typeof(Devart.DbxIda.DriverLoader.TCRMethodTable).TypeHandle;
				this.FClassParent = Borland.Data.TManagedMethodTable.__nc3aabd11da0d6e427136d3dd.__nb235c1e93c71e7796b98d39c;
			}

			/// <summary> Runs the static initializer. </summary>
			static Meta()
			{
				Devart.DbxIda.DriverLoader.TCRMethodTable.Meta.f = new Devart.DbxIda.DriverLoader.TCRMethodTable.Meta();;
				// Running the outer class's static constructor here ties its initialization to
				// Meta's, whichever type is touched first.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.TCRMethodTable).TypeHandle);
			}

			/// <returns>System.Object</returns>
			/// <param name="LibraryHandle">Borland.Vcl.THandle</param>
			public virtual object __n44d8890f883820620ec58307(IntPtr LibraryHandle)
			{
				// The library handle goes to the constructor unchanged, and no check for
				// IntPtr.Zero is made at this point.
				object k = new Devart.DbxIda.DriverLoader.TCRMethodTable(LibraryHandle);
				return k;
			}
		}
		#endregion
	}
}

/*
 * Hooks a custom driver-loader subclass into the Borland.Data class-reference scheme. The nested
 * Meta class stores the type handle of TCRDynalinkDriverLoader and the parent loader's class
 * object. It also serves as a factory whose parameterless method builds new loader instances.
 */
using System;
using System.Runtime.InteropServices;
using Borland.Vcl;
using Borland.Data;

namespace Devart.DbxIda.DriverLoader
{
	[Borland.Delphi.TUnitNameAttribute("Devart.DbxIda.DriverLoader.Loader")]
	public class TCRDynalinkDriverLoader: Borland.Data.TDBXDynalinkDriverLoader
	{
		#region Factory
		[ComVisible(false),
		CLSCompliant(false)]
		public new class Meta : TDBXDynalinkDriverLoader.__n1fb764766073f6f3d1feeb1d
		{
			/// <summary> Initializes a new instance. </summary>
			public Meta()
			{
				this.FInstanceTypeHandle = typeof(Devart.DbxIda.DriverLoader.TCRDynalinkDriverLoader).TypeHandle;
				this.FClassParent = Borland.Data.TDBXDynalinkDriverLoader.__n1fb764766073f6f3d1feeb1d.__nb235c1e93c71e7796b98d39c;
			}

			/// <summary> Runs the static initializer. </summary>
			static Meta()
			{
				Devart.DbxIda.DriverLoader.TCRDynalinkDriverLoader.Meta.g = new Devart.DbxIda.DriverLoader.TCRDynalinkDriverLoader.Meta();;
				// RunClassConstructor makes sure the outer class's static constructor has run by
				// the time Meta is first initialized, and does nothing if it already ran.
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(Devart.DbxIda.DriverLoader.TCRDynalinkDriverLoader).TypeHandle);
			}

			/// <returns>System.Object</returns>
			public virtual object __n44d8890f883820620ec58307()
			{
				object k = new Devart.DbxIda.DriverLoader.TCRDynalinkDriverLoader();
				return k;
			}
		}
		#endregion
	}
}

/*
 * Declares internal license enums and integer constants. Each edition member carries a Description
 * attribute that reflection can read as display text.
 */
using System.ComponentModel;

namespace Devart.li
{
	internal enum LicenseOption
	{
		Value0,
		Value1,
		Value2,
		Value3,
		Value4,
		Value5,
		Value6,
		Value7,
		Value8
	}

	/// <summary>
	/// Const values are copied into each use site when that code is built. Changing one needs a
	/// rebuild of every assembly that uses it.
	/// </summary>
	internal static class LicenseConstants
	{
		internal const int Code0 = 0;

		internal const int Code1 = 1;

		internal const int Code2 = 2;

		internal const int Code3 = 3;

		internal const int Code4 = 4;

		internal const int Code5 = 5;

		internal const int Code6 = 6;

		internal const int Code7 = 7;
	}

	internal enum LicenseEdition
	{
		[Description("Trial")]
		Trial,
		[Description("Free")]
		Free,
		[Description("Professional")]
		Professional
	}

	internal enum LicenseStatus
	{
		Value0,
		Value1,
		Value2
	}
}

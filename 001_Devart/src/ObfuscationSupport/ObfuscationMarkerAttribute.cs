/*
 * Declares an internal, sealed attribute that can be placed on classes, structs, enums,
 * interfaces, delegates, constructors, methods, properties, fields and events. It carries two
 * public boolean flags and is excluded from code coverage.
 */
namespace ObfuscationSupport
{
	[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate)]
	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage()]
	internal sealed class ObfuscationMarkerAttribute : System.Attribute
	{
		/// <summary>
		/// Both flags default to false and are set through named arguments where the attribute is
		/// applied.
		/// </summary>
		public bool FirstOption;
		public bool SecondOption;
		public ObfuscationMarkerAttribute ()
		{
		}
	}
}

/*
 * An attribute that can be applied to classes, structs, enums, constructors, methods, properties,
 * fields, events, interfaces and delegates, with two boolean flags that default to false; the
 * shown code gives it no behaviour.
 */
namespace Devart.SytaTor.UI
{
		[System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate)]
		[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
		internal sealed class MarkerAttribute : System.Attribute
		{
				public bool PrimaryFlag = false;
				public bool SecondaryFlag = false;

				public MarkerAttribute()
				{
				}
		}
}

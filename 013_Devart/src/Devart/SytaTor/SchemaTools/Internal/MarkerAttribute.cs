/*
 * Declares a sealed attribute with two public boolean fields, set as named arguments, that can
 * mark most kinds of types and members and is excluded from code coverage.
 */
namespace Devart.SytaTor.SchemaTools.Internal
{
	using System;

	using System.Diagnostics.CodeAnalysis;


	[System.AttributeUsage(System.AttributeTargets.Enum | System.AttributeTargets.Struct | System.AttributeTargets.Class | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Delegate | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface)]

	[System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]

	internal sealed class MarkerAttribute : System.Attribute
	{
		public bool FirstFlag;

		public bool SecondFlag;

		public MarkerAttribute()
		{

		}
	}

}

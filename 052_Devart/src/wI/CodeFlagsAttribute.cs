/*
 * Defines a sealed attribute, excluded from code coverage, that can mark classes, structs, enums,
 * interfaces, delegates and members, and carries two boolean fields.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace wI
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
	[ExcludeFromCodeCoverage]
	internal sealed class CodeFlagsAttribute : Attribute
	{
		public bool FirstFlag;

		public bool SecondFlag;
	}
}

/*
 * Declares a marker attribute with two public flags, Exclude and ApplyToMembers, which can be
 * placed on types and members and is left out of code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;
namespace Devart.SytaTor.VersionControl
{
	[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
	[ExcludeFromCodeCoverage]
	internal sealed class ProcessingHintAttribute : Attribute
	{
		public bool Exclude;

		public bool ApplyToMembers;
	}
}

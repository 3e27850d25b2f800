/*
 * Defines an internal sealed attribute with two public boolean flags, Exclude and ApplyToMembers,
 * allowed on classes, structs, enums, interfaces, delegates and members.
 */
using System;

namespace vRQE
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    internal sealed class MarkerAttribute : Attribute
    {
        public bool Exclude;
        public bool ApplyToMembers;
    }
}

/*
 * Defines an internal sealed attribute for types, delegates, constructors, methods, properties,
 * fields and events, carrying two boolean fields, Exclude and ApplyToMembers, that stay false
 * unless set; code coverage skips it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Tk1e
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class ObfuscationFlagsAttribute : Attribute
    {
        public bool Exclude = false;
        public bool ApplyToMembers = false;
    }
}

/*
 * Attribute with two public boolean fields that can be placed on types and on most kinds of
 * members. The shown code only declares it and never reads it.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.VersionControl
{
    [ExcludeFromCodeCoverage]
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    internal sealed class ObfuscationSettingsAttribute : Attribute
    {
        public bool Exclude;
        public bool ApplyToMembers;
    }
}

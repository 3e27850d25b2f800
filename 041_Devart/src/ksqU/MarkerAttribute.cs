/*
 * Defines an attribute for types and members that carries two boolean fields, settable as named
 * arguments. It is excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ksqU
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum |
        AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property |
        AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate)]
    [ExcludeFromCodeCoverage]
    internal sealed class MarkerAttribute : Attribute
    {
        public bool
            Flag;

        public bool Option;

        public MarkerAttribute()
        { }
    }
}

/*
 * Declares an internal sealed attribute with two boolean fields, Exclude and ApplyToMembers,
 * allowed once per target on classes, structs, enums, constructors, methods, properties, fields,
 * events, interfaces and delegates; it is excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace Devart.SytaTor.QueryProfiler.Utils
{
    [global::System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct | System.AttributeTargets.Enum | System.AttributeTargets.Constructor | System.AttributeTargets.Method | System.AttributeTargets.Property | System.AttributeTargets.Field | System.AttributeTargets.Event | System.AttributeTargets.Interface | System.AttributeTargets.Delegate, AllowMultiple = false)]
    [ExcludeFromCodeCoverage]
    internal sealed class ObfuscationAttribute:
        Attribute
    {
        public bool Exclude;
        public bool ApplyToMembers;
    }
}

/*
 * Marker attribute with two public flags, Exclude and ApplyToMembers, placed at most once on a
 * class, struct, enum, interface, delegate, constructor, method, property, field or event, and
 * excluded from code coverage.
 */
using System;
using Devart.SytaTor;
using Devart.Shell;

namespace UH
{
    [System.AttributeUsage(System.AttributeTargets.Class | System.AttributeTargets.Struct |
    System.AttributeTargets.Enum | System.AttributeTargets.Constructor |
    System.AttributeTargets.Method | System.AttributeTargets.Property |
    System.AttributeTargets.Field | System.AttributeTargets.Event |
    System.AttributeTargets.Interface | System.AttributeTargets.Delegate,
    AllowMultiple = false)]
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverageAttribute()]
    internal sealed class CodeProcessingAttribute : Attribute
    {
        public bool Exclude;
        public bool ApplyToMembers;
    }
}

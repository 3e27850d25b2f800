/*
 * Declares an attribute usable on classes, structs, interfaces, enums, delegates and members. It
 * carries two boolean flags set by name where it is applied and is excluded from code coverage.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace tD
{
  [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Class)]
  [ExcludeFromCodeCoverage]
  sealed class InternalMarkerAttribute : Attribute
  {
    public bool Static;
    public bool ComProxy;
  }
}

/*
 * Declares a data-only attribute with two public flags, Exclude and ApplyToMembers, usable on
 * types, fields, events, methods, constructors and properties.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace ixfq
{
  [ExcludeFromCodeCoverage]
  [AttributeUsage(AttributeTargets.Enum | AttributeTargets.Struct | AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Event | AttributeTargets.Method | AttributeTargets.Interface | AttributeTargets.Delegate | AttributeTargets.Constructor | AttributeTargets.Property)]
  internal sealed class ProcessingHintAttribute : Attribute
  {
    public bool Exclude;
    public bool ApplyToMembers;
  }
}

using System;

namespace Devart.Shell
{
  /// <summary>Marks an option that other options depend on: changing it enables or disables them.</summary>
  [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field)]
  public sealed class HasDependentOptionsAttribute : Attribute
  {
  }
}

using System.Collections;

namespace VelneNo.Syntax
{
  /// <summary>
  /// An extra property of an import block (DefaultPropertyEntry implements it); the same members as a property.
  /// </summary>
  internal interface IExtraPropertyEntry : IPropertyEntry
  {
  }
}

using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The option group of a schema comparison (what is compared and how the script is made).</summary>
  public interface ISchemaComparisonOptions : IOptionGroup
  {
  }
}

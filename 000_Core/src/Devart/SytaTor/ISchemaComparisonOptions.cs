using System;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>The options of a schema comparison and of the scripts it writes.</summary>
  public interface ISchemaComparisonOptions : IOptionGroup
  {
  }
}

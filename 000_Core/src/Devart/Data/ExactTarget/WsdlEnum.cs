using System.Collections.Generic;

namespace Devart.Data.ExactTarget
{
  /// <summary>
  /// An enum of the service description; its values, in declared order, become the column's
  /// enum values.
  /// </summary>
  internal sealed class WsdlEnum : WsdlType
  {
    internal List<string> Values { get; set; }
  }
}

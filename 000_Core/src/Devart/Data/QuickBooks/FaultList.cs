using System.Collections.Generic;

namespace Devart.Data.QuickBooks
{
  /// <summary>The errors of one QuickBooks fault answer, in the order the service lists them.</summary>
  internal sealed class FaultList : List<Fault>
  {
  }
}

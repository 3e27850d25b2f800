using System.Collections.Generic;

namespace Devart.SytaTor.QueryProfiler.MySql.Internal
{
  /// <summary>
  /// What the plan parsers met and could not name: the operations a server's plan held that no
  /// <see cref="PlanOperations"/> value stands for (shown as Unknown), kept once each for the report.
  /// </summary>
  internal static class PlanTelemetry
  {
    private static readonly HashSet<string> unknownOperations = new HashSet<string>();

    public static void AddOperationUnknown(string operation)
    {
      lock (unknownOperations)
        unknownOperations.Add(operation ?? string.Empty);
    }

    public static ICollection<string> UnknownOperations
    {
      get { lock (unknownOperations) return new List<string>(unknownOperations); }
    }
  }
}

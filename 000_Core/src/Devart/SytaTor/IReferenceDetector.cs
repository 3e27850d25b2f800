using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// Takes the parser's syntax actions (name parts, reference marks, code contexts) under its target prefixes and reports each qualified name it has put together through Detected.
  /// </summary>
  public interface IReferenceDetector
  {
    uint[] TargetPrefixes { get; }

    event EventHandler<EventArgs<IList<ReferenceNameEntry>>> Detected;

    bool DoAction(uint actionCode, object[] arguments, out object result);

    void Reset();
  }
}

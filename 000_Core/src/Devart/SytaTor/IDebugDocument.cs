using System;

namespace Devart.SytaTor
{
  /// <summary>A document whose code the debugger can run.</summary>
  public interface IDebugDocument
  {
    /// <summary>Whether the document's kind can be debugged.</summary>
    bool Debuggable { get; }

    /// <summary>Whether a debug session can start on the document now.</summary>
    bool CanLaunchDebug { get; }
  }
}

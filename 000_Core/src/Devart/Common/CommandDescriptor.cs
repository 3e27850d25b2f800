using System;

namespace Devart.Common
{
  /// <summary>A step that a connection runs inside its error scope (ExecutionScope.Enter); disposing it leaves the step.</summary>
  internal interface CommandDescriptor : IDisposable
  {
  }
}

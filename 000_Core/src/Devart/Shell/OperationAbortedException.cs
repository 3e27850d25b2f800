using System;

namespace Devart.Shell
{
  /// <summary>
  /// Thrown to stop an operation that the user cancelled or that has already reported its failure;
  /// the handlers that catch it end the operation quietly, without an error message.
  /// </summary>
  [Serializable]
  public class OperationAbortedException : Exception
  {
    public OperationAbortedException()
    {
    }
  }
}

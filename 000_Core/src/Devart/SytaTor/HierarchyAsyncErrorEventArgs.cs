using System;
using System.Threading;
using Devart.Shell;

namespace Devart.SytaTor
{
  /// <summary>
  /// An error of a hierarchy while it loads nodes in the background: the node, whether loading can go on, and what the handler chooses.
  /// </summary>
  public class HierarchyAsyncErrorEventArgs : ThreadExceptionEventArgs
  {
    public HierarchyAsyncErrorEventArgs(INode node, Exception exception, bool canContinue, bool operationWasAbortedByUser, object tag)
      : base(exception)
    {
      Node = node;
      CanContinue = canContinue;
      OperationWasAbortedByUser = operationWasAbortedByUser;
      Tag = tag;
      ErrorAction = canContinue ? HierarchyErrorAction.Continue : HierarchyErrorAction.Abort;
    }

    public INode Node { get; }

    public bool CanContinue { get; }

    public HierarchyErrorAction ErrorAction { get; set; }

    public bool OperationWasAbortedByUser { get; }

    public object Tag { get; }
  }
}

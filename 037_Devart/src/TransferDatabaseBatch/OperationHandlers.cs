/*
 * Holds the event argument types a transfer operation raises. TransferErrorEventArgs carries an
 * error message to subscribers and lets them answer with an ErrorAction, which the raiser reads
 * back after the event. TransferProgressEventArgs reports a position out of a total and details
 * about the current object. Its members outside the description can be set from anywhere in this
 * assembly.
 */
using System;
using System.Diagnostics;

using Devart.SytaTor;

namespace TransferDatabaseBatch
{
#region Event args classes

  internal class TransferErrorEventArgs : EventArgs
  {
    /// <summary>
    /// Written by the subscriber, as OnErrorOccurred in the provider does, to tell the raising
    /// operation whether to ignore the error or abort.
    /// </summary>
    private ErrorAction action;
    public ErrorAction Action
    {
      get {
        return action;
      }

      set {
        action = value;
      }
    }

    private string message;
    public string Message
    {
      get {
        return message;
      }

      private set {
        message = value;
      }
    }

    /// <summary>
    /// The message is fixed here, because its setter is private; only Action changes afterwards.
    /// </summary>
    public TransferErrorEventArgs(string message)
    {
      Message = message;
    }
  }
  
  /// <summary>
  /// The debugger shows the operation description for each instance.
  /// </summary>
  [DebuggerDisplay("{OperationDescription}")]
  internal sealed class TransferProgressEventArgs : EventArgs
  {
    private int current;
    public int Current
    {
      get {
        return current;
      }

      internal set {
        current = value;
      }
    }

    private int total;
    public int Total
    {
      get {
        return total;
      }

      internal set {
        total = value;
      }
    }

    private string operationDescription;
    public string OperationDescription
    {
      get {
        return operationDescription;
      }

      private set {
        operationDescription = value;
      }
    }

    private string objectName;
    public string ObjectName
    {
      get {
        return objectName;
      }

      internal set {
        objectName = value;
      }
    }

    private string status;
    public string Status
    {
      get {
        return status;
      }

      internal set {
        status = value;
      }
    }

    private string details;
    public string Details
    {
      get {
        return details;
      }

      internal set {
        details = value;
      }
    }

    private Exception error;
    public Exception Error
    {
      get {
        return error;
      }

      internal set {
        error = value;
      }
    }

    /// <summary>
    /// The description can only be given here and defaults to null; the other progress fields are
    /// filled in after construction by code in this assembly.
    /// </summary>
    public TransferProgressEventArgs(string operationDescription = null)
    {
      OperationDescription = operationDescription;
    }
  }
#endregion
}

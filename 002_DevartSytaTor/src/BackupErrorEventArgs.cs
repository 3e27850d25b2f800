using System;

using Devart.SytaTor;

namespace Devart.SytaTor
{
  /// <summary>
  /// Provides data for  BackupError events.
  /// </summary>
  public class BackupErrorEventArgs : EventArgs
  {
    /// <summary>
    /// The error details passed to BackupError handlers; only DialogResult, LineNumber and
    /// LinePosition can be changed after construction.
    /// </summary>
    private string operation;
    private IDbObject[] dbObjects;
    private Exception exception;
    /// <summary>
    /// Handlers set this to tell the backup how to continue; it defaults to ErrorAction.Abort when
    /// the shorter constructors are used.
    /// </summary>
    private ErrorAction dialogResult;
    /// <summary>
    /// Both stay 0 unless the full constructor or the setters supply a position, so 0 means no
    /// position is known.
    /// </summary>
    private int lineNumber;
    private int linePosition;

    /// <summary>
    /// Initializes a new instance of the BackupErrorEventArgs class.
    /// </summary>
    public BackupErrorEventArgs(string operation, IDbObject[] dbObjects, Exception exception)
      : this(operation, dbObjects, exception, ErrorAction.Abort)
    {
    }

    /// <summary>
    /// Initializes a new instance of the BackupErrorEventArgs class.
    /// </summary>
    public BackupErrorEventArgs(string operation, IDbObject[] dbObjects, Exception exception, ErrorAction dialogResult)
      : this(operation, dbObjects, exception, dialogResult, 0, 0)
    {
    }

    /// <summary>
    /// Initializes a new instance of the BackupErrorEventArgs class.
    /// </summary>
    public BackupErrorEventArgs(string operation, IDbObject[] dbObjects, Exception exception, ErrorAction dialogResult, int lineNumber, int linePosition)
    {
      this.operation = operation;
      // The caller's array is stored as is, so later changes to it show through DbObjects.
      this.dbObjects = dbObjects;
      this.exception = exception;
      this.dialogResult = dialogResult;
      this.lineNumber = lineNumber;
      this.linePosition = linePosition;
    }

    /// <summary>
    /// Gets the name of the operation.
    /// </summary>
    public string Operation
    {
      get { return operation; }
    }

    /// <summary>
    /// Gets a list of IDbObjects.
    /// </summary>
    public IDbObject[] DbObjects
    {
      get { return dbObjects; }
    }
    /// <summary>
    /// Gets the exception.
    /// </summary>
    /// <value>The exception associated with the backup operation.</value>
    public Exception Exception
    {
      get { return exception; }
    }

    /// <summary>
    /// Gets or sets a value indicating how the button on the message box is clicked.
    /// </summary>
    public ErrorAction DialogResult
    {
      get { return this.dialogResult; }
      set { this.dialogResult = value; }
    }

    /// <summary>
    /// Gets or sets a error line number
    /// </summary>
    public int LineNumber
    {
      get { return this.lineNumber; }
      set { this.lineNumber = value; }
    }

    /// <summary>
    /// Gets or sets a error line position
    /// </summary>
    public int LinePosition
    {
      get { return this.linePosition; }
      set { this.linePosition = value; }
    }
  }
}

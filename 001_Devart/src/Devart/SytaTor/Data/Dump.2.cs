/*
 * Declares the option and event-argument types that the Dump class in this namespace uses: the
 * DumpMode chosen for a backup, the per-type ObjectFilter passed in by callers, and the argument
 * objects for its Progress and Error events. Error arguments are mutable, so an Error handler can
 * choose the action the dump takes next and a restore can report where in the script an error
 * occurred.
 */
using System;


namespace Devart.SytaTor.Data {

/// <summary>
/// Dump treats DDL as schema only, Data as table rows only with no DDL text written, and All as
/// both; All is the default mode.
/// </summary>
public enum DumpMode {
    DDL,
    All,
    Data
}


/// <summary>
/// Selects objects of one type by name; Dump treats a filter whose type is "Table Data" as the list
/// of tables whose rows are exported.
/// </summary>
public class ObjectFilter {
    public string ObjectType;
    public string[] ObjectNames;
    
    public ObjectFilter() { }
}


public class DumpProgressEventArgs : EventArgs {
    private string ownerName;
    private string objectName;
    private string groupName;
    private string subGroupName;
    private int globalProgress;
    private int localProgress;
    private long indexFrom;
    private long indexTo;

    internal DumpProgressEventArgs(string ownerName, string objectName, string groupName, string subGroupName, int globalProgress, int localProgress, long indexFrom, long indexTo) {
        this.ownerName = ownerName;
        this.objectName = objectName;
        this.groupName = groupName;
        this.subGroupName = subGroupName;
        this.globalProgress = globalProgress;
        this.localProgress = localProgress;
        this.indexFrom = indexFrom;
        this.indexTo = indexTo;
    }

    public string OwnerName { get { return ownerName; } }
    public string ObjectName { get { return objectName; } }
    public string GroupName { get { return groupName; } }
    public string SubGroupName { get { return subGroupName; } }
    /// <summary>
    /// GlobalProgress is the overall percentage. While rows are written, LocalProgress is the
    /// percentage of the current table done, and IndexFrom and IndexTo are the rows written so far
    /// and the table's row count.
    /// </summary>
    public int GlobalProgress { get { return globalProgress; } }
    public int LocalProgress { get { return localProgress; } }
    public long IndexFrom { get { return indexFrom; } }
    public long IndexTo { get { return indexTo; } }
}


public class DumpErrorEventArgs : EventArgs {
    private string operation;
    private IDbObject[] dbObjects;
    private Exception exception;
    private ErrorAction dialogResult;
    private int lineNumber;
    private int linePosition;

    /// <summary>
    /// Without an explicit action the result defaults to Ignore, which is what Dump.OnError returns
    /// when an Error handler leaves it unchanged.
    /// </summary>
    public DumpErrorEventArgs(string operation, IDbObject[] dbObjects, Exception exception) : this(operation, dbObjects, exception, ErrorAction.Ignore) { }
    public DumpErrorEventArgs(string operation, IDbObject[] dbObjects, Exception exception, ErrorAction dialogResult) : this(operation, dbObjects, exception, dialogResult, 0, 0) { }

    public DumpErrorEventArgs(string operation, IDbObject[] dbObjects, Exception exception, ErrorAction dialogResult, int lineNumber, int linePosition) {
        this.operation = operation;
        this.dbObjects = dbObjects;
        this.exception = exception;
        this.dialogResult = dialogResult;
        this.lineNumber = lineNumber;
        this.linePosition = linePosition;
    }


    public string Operation { get { return operation; } }
    public IDbObject[] DbObjects { get { return dbObjects; } }
    public Exception Exception { get { return exception; } }
    
    /// <summary>
    /// Error handlers set this to Ignore, Retry, IgnoreAll or Abort; Dump reads it back after
    /// raising the event.
    /// </summary>
    public ErrorAction DialogResult {
        get { return dialogResult; }
        set { dialogResult = value; }
    }
    
    /// <summary>
    /// Filled from the span's top and left when a restore error is reported, and zero otherwise.
    /// </summary>
    public int LineNumber {
        get { return lineNumber; }
        set { lineNumber = value; }
    }
    
    public int LinePosition {
        get { return linePosition; }
        set { linePosition = value; }
    }
}
}

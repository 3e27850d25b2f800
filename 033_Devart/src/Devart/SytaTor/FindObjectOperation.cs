/*
 * Runs an object search as an asynchronous UI operation. DoWork opens the connection support,
 * lends a locked connection to the shared command and runs the supplied search delegate, then
 * returns the connection in a finally block. While it runs, the delegate reports each checked
 * object through StatusBarText, which counts hits and rewrites the status text. DoCancel cancels
 * the command only while that command holds an open connection.
 */
using Devart.SytaTor.Data;
using Devart.Shell;
using Devart.Shell.Utils;
using System.Data;

namespace Devart.SytaTor
{
  public class FindObjectOperation : AsyncUIOperation
  {
    private readonly FindObjectsDelegate FindObject;
    /// <summary>
    /// Chooses which status message StatusBarText formats. A value other than the three handled
    /// modes leaves StatusText unchanged.
    /// </summary>
    private ObjectSearchMode m_objectSearchMode;
    private IDataConnectionSupport m_connectionSupport;
    private IDbCommandExtension m_command;
    /// <summary>
    /// Only StatusBarText increments this, and nothing in this class resets it, so reusing the
    /// operation continues the count.
    /// </summary>
    private int m_matchCount;

    public FindObjectOperation(FindObjectsDelegate findObject, ObjectSearchMode searchMode)
    {
      this.name = "FindObject";
      this.m_objectSearchMode = searchMode;
      this.FindObject = findObject;
    }

    public IDbCommandExtension Command
    {
      get
      {
        return this.m_command;
      }
      set
      {
        this.m_command = value;
      }
    }

    public int MatchCount
    {
      get
      {
        return this.m_matchCount;
      }
    }

    public IDataConnectionSupport ConnectionSupport
    {
      get
      {
        return this.m_connectionSupport;
      }
      set
      {
        if (this.m_connectionSupport == value)
          return;
        this.m_connectionSupport = value;
        // A new command is created only when a different connection support is assigned. Assigning
        // the same instance keeps the existing command.
        this.m_command = this.m_connectionSupport.CreateCommand(string.Empty);
      }
    }

    public ObjectSearchMode SearchMode
    {
      get
      {
        return this.m_objectSearchMode;
      }
      set
      {
        this.m_objectSearchMode = value;
      }
    }

    /// <summary>
    /// A call with isFound false still refreshes the text. For example, three found calls and one
    /// not-found call show a count of 3. In TableData mode the text also names the schema.name
    /// currently being scanned.
    /// </summary>
    public void StatusBarText(string schema, string name, bool isFound)
    {
      if (isFound)
        ++this.m_matchCount;
      if (this.m_objectSearchMode == ObjectSearchMode.ObjectName)
        this.StatusText = string.Format(SR.FindObjectForm_SearchStatusName, this.m_matchCount);
      else if (this.m_objectSearchMode == ObjectSearchMode.ObjectDefinition)
        this.StatusText = string.Format(SR.FindObjectForm_SearchStatusSource, this.m_matchCount);
      else if (this.m_objectSearchMode == ObjectSearchMode.TableData)
        this.StatusText = string.Format(SR.FindObjectForm_SearchStatusData, this.m_matchCount) + ": " + schema + "." + name;
    }

    protected override void DoWork()
    {
      // ConnectionSupport must be assigned before the operation starts, since both it and its
      // command are used here.
      this.m_connectionSupport.OpenFromAsyncOperation(this);
      this.m_command.Connection = this.m_connectionSupport.LockIDbConnection((string) null);
      try
      {
        this.FindObject();
      }
      finally
      {
        // Runs even when the search throws. Clearing the connection afterwards makes DoCancel skip
        // the Cancel call once the search is over.
        this.m_connectionSupport.UnlockIDbConnection(this.m_command.Connection, false);
        this.m_command.Connection = null;
      }
    }

    protected override void DoCancel()
    {
      // Cancel is issued only while DoWork has lent the command an open connection.
      if (this.Command != null && this.m_command.Connection != null && this.m_command.Connection.State == ConnectionState.Open)
        this.Command.Cancel();
      base.DoCancel();
    }
  }
}

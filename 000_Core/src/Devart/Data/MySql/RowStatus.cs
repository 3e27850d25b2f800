namespace Devart.Data.MySql
{
  /// <summary>
  /// State of a MySQL session's result stream. The session's protocol code names the states by
  /// letter, the readers and the connection by name; both names stand for one value.
  /// </summary>
  internal enum RowStatus
  {
    /// <summary>No result is pending; the session takes a new command.</summary>
    a = 0,
    Ready = a,
    Idle = a,
    /// <summary>A result set's header and columns were read; its rows wait.</summary>
    b = 1,
    /// <summary>A reader reads the rows of the current result set.</summary>
    c = 2,
    FetchingRows = c,
    /// <summary>The connection failed; nothing more is read from it.</summary>
    d = 3,
    Broken = d,
    /// <summary>The server said more results follow.</summary>
    e = 4,
    MoreResults = e,
    PendingResults = e,
    /// <summary>The session is closed.</summary>
    f = 5,
    Closed = f,
    /// <summary>The server asked for a local file's data (LOAD DATA LOCAL).</summary>
    g = 6,
    /// <summary>The session was handed to another connection.</summary>
    Detached = 7,
    /// <summary>The rows of the current result set were all read.</summary>
    EndOfData = 8
  }
}

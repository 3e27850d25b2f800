/*
 * Holds the raw bytes of an SQLite database snapshot and offers static ways to get one: from a new
 * connection built from a connection string, from an open ParseContext, or from a
 * SnapshotTransaction the caller already holds, for either the default database or a named one.
 * Instances are ordered by passing pinned pointers to both byte arrays to the native
 * sqlite3_snapshot_cmp. Equals and GetHashCode instead compare by byte content.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;

namespace Devart.Data.SQLite
{
  internal class DatabaseSnapshot : IComparable<DatabaseSnapshot>
  {
    private byte[] rawSnapshot;

    /// <summary>
    /// Stores the array exactly as given, with no null or length check; FromBytes is the checked
    /// path.
    /// </summary>
    internal DatabaseSnapshot(byte[] rawSnapshot)
    {
      this.rawSnapshot = rawSnapshot;
    }

    public byte[] Bytes
    {
      get
      {
        return this.rawSnapshot;
      }
    }

    /// <summary>
    /// Validated factory for bytes kept from an earlier snapshot: null and any length other than 48
    /// throw, and the same array instance is kept rather than copied.
    /// </summary>
    public static DatabaseSnapshot FromBytes(byte[] rawSnapshot)
    {
      if (rawSnapshot == null)
        throw new ArgumentNullException("rawSnapshot can't be null");
      if (rawSnapshot.Length != 48)
        throw new ArgumentException("rawSnapshot length should be 48 bytes. Do not create snapshots with incorrect data!");
      return new DatabaseSnapshot(rawSnapshot);
    }

    public void SaveTo(SnapshotTransaction transaction)
    {
      transaction.a(this);
    }

    public void SaveAs(string databaseName, SnapshotTransaction transaction)
    {
      transaction.a(databaseName, this);
    }

    public static DatabaseSnapshot FromConnectionString(string connectionString)
    {
      // The connection is closed even if reading the snapshot throws.
      ParseContext connection = new ParseContext(connectionString);
      connection.Open();
      try
      {
        return DatabaseSnapshot.ReadSnapshot(connection);
      }
      finally
      {
        connection.Close();
      }
    }

    public static DatabaseSnapshot ReadSnapshot(ParseContext connection)
    {
      // The using block disposes the transaction as soon as the snapshot has been read, so only
      // the returned instance remains.
      using (SnapshotTransaction transaction = connection.a(IsolationLevel.ReadCommitted))
        return transaction.a();
    }

    /// <summary>
    /// Unlike ReadSnapshot, this leaves the caller's transaction open.
    /// </summary>
    public static DatabaseSnapshot FromTransaction(SnapshotTransaction transaction)
    {
      return transaction.a();
    }

    public static DatabaseSnapshot FromDatabase(string databaseName, string connectionString)
    {
      ParseContext connection = new ParseContext(connectionString);
      connection.Open();
      try
      {
        return DatabaseSnapshot.ReadDatabaseSnapshot(databaseName, connection);
      }
      finally
      {
        connection.Close();
      }
    }

    public static DatabaseSnapshot ReadDatabaseSnapshot(string databaseName, ParseContext connection)
    {
      using (SnapshotTransaction transaction = connection.a(IsolationLevel.ReadCommitted))
        return transaction.a(databaseName);
    }

    public static DatabaseSnapshot ReadFromTransaction(string databaseName, SnapshotTransaction transaction)
    {
      return transaction.a(databaseName);
    }

    public static void Recover(ParseContext connection)
    {
      connection.k();
    }

    public static void RecoverDatabase(string databaseName, ParseContext connection)
    {
      connection.d(databaseName);
    }

    public int CompareTo(DatabaseSnapshot other)
    {
      // Both arrays are pinned so the native call gets addresses the garbage collector cannot
      // move, and the finally block frees both handles even if the call throws.
      GCHandle gcHandle2 = GCHandle.Alloc((object) other.rawSnapshot, GCHandleType.Pinned);
      IntPtr ppSnapshot2 = gcHandle2.AddrOfPinnedObject();
      GCHandle gcHandle1 = GCHandle.Alloc((object) this.rawSnapshot, GCHandleType.Pinned);
      IntPtr ppSnapshot1 = gcHandle1.AddrOfPinnedObject();
      try
      {
        // This instance is passed first, so a negative result means it is older than other and a
        // positive result means it is newer.
        return NativeMethods.sqlite3_snapshot_cmp(ppSnapshot1, ppSnapshot2);
      }
      finally
      {
        gcHandle1.Free();
        gcHandle2.Free();
      }
    }

    public override int GetHashCode()
    {
      int hash = 17;
      // Every byte is mixed in, so equal contents give equal hashes as Equals needs; for bytes {1,
      // 2}: 17*31+1 = 528, then 528*31+2 = 16370.
      foreach (byte value in this.rawSnapshot)
        hash = unchecked(hash * 31 + value);
      return hash;
    }

    public override bool Equals(object obj)
    {
      DatabaseSnapshot other = obj as DatabaseSnapshot;
      if (other == null)
        return false;
      for (int index = 0; index < this.rawSnapshot.Length; ++index)
      {
        if ((int) this.rawSnapshot[index] != (int) other.rawSnapshot[index])
          return false;
      }
      return true;
    }
  }
}

/*
 * Keeps a name-keyed dictionary of schema objects that is filled lazily on first access. Objects
 * come from a serialized blob in the ICredentials store, or are built by InitializeObjects and
 * then written back. Keys are upper-cased unless IsCaseSensitive is overridden. Loading runs under
 * the ReaderWriterLockSlim via RecursionGuard, and ResetCache clears the dictionary so the next
 * access reloads it. Per-object definitions use the same blob format under the key
 * "objects.<name>": Base64 of a format version int, a schema version int, the payload and a
 * 20-byte SHA-1 of everything before it. A blob that fails any check is rebuilt.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace Devart.Data
{
  internal abstract class SchemaObjectCache : ConnectionSession
  {
    /// <summary>
    /// Written first in every blob. Changing it makes every stored blob fail the check, so all of
    /// them are rebuilt.
    /// </summary>
    private const int Version = 2;

    private bool _isInitialized;
    private readonly ICredentials _dataStore;
    private readonly ReaderWriterLockSlim _readerWriterLock;
    private readonly Dictionary<string, ITable> _objects;

    protected abstract void InitializeObjects();
    protected abstract void InitializeObject(SchemaObject mobj);

    internal SchemaObjectCache(ICredentials dataStore)
    {
      _dataStore = dataStore;
      _readerWriterLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
      _objects = new Dictionary<string, ITable>();
    }

    public ICollection<ITable> GetAllObjects()
    {
      return Objects.Values;
    }

    public ITable GetObject(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      Dictionary<string, ITable> objects = Objects;
      ITable result;
      // The name is normalised the same way as in AddObject. A missing object throws instead of
      // returning null.
      if (!objects.TryGetValue(IsCaseSensitive ? objectName : objectName.ToUpperInvariant(), out result))
        throw new InvalidOperationException(string.Format("Object '{0}' does not exist.", objectName));
      return result;
    }

    public bool ContainsObject(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      return Objects.ContainsKey(IsCaseSensitive ? objectName : objectName.ToUpperInvariant());
    }

    /// <summary>
    /// Nothing reloads here; the next access to Objects does. Clearing happens under the lock.
    /// </summary>
    public void ResetCache()
    {
      using (RecursionGuard.Lock(GetLock()))
      {
        if (_isInitialized)
        {
          _objects.Clear();
          _isInitialized = false;
        }
      }
    }

    internal ReaderWriterLockSlim GetLock() { return _readerWriterLock; }

    protected virtual int GetSchemaVersion() { return 1; }

    /// <summary>
    /// The write is not locked, so callers must already hold the lock, as Load does. Dictionary.Add
    /// throws on a duplicate key; when case-insensitive, "Users" and "USERS" collide.
    /// </summary>
    internal SchemaObject AddObject(string name)
    {
      SchemaObject obj = CreateObjectInstance();
      obj.Name = name;
      _objects.Add(IsCaseSensitive ? name : name.ToUpperInvariant(), obj);
      return obj;
    }

    /// <summary>
    /// The permission flags leave only inserts allowed.
    /// </summary>
    internal SchemaObject AddSimpleObject(string name)
    {
      SchemaObject obj = AddObject(name);
      obj.AllowInsert = true;
      obj.AllowUpdate = false;
      obj.AllowDelete = false;
      obj.AllowQuery = false;
      return obj;
    }

    protected internal virtual bool IsCaseSensitive { get { return false; } }
    protected virtual SchemaObject CreateObjectInstance() { return new SchemaObject(this); }

    private Dictionary<string, ITable> Objects
    {
      get
      {
        // When the current thread already holds the write lock exactly once, for example code
        // reached from inside Load, the dictionary is returned as it stands. Taking the
        // NoRecursion lock again would throw.
        if (!_isInitialized && GetLock().RecursiveWriteCount != 1)
        {
          using (RecursionGuard.Lock(GetLock()))
          {
            // Checked again under the lock so only one thread runs Load.
            if (!_isInitialized)
            {
              Load();
              // The flag is set only after Load returns. If Load throws, the next access tries
              // again.
              _isInitialized = true;
            }
          }
        }
        return _objects;
      }
    }

    private void Load()
    {
      if (_dataStore != null)
      {
        const string metaDataKey = "objects";
        string content = _dataStore.Read(metaDataKey);
        // A stored blob is used only if it decodes and passes the checksum and version checks.
        // Otherwise the objects are rebuilt and the store is overwritten.
        if (!string.IsNullOrEmpty(content) && LoadAll(content, LoadInternal))
          return;
      }

      InitializeObjects();

      if (_dataStore != null)
      {
        const string metaDataKey = "objects";
        string content = DumpAll(DumpInternal);
        _dataStore.Write(metaDataKey, content);
      }
    }

    internal void LoadObjectDefinition(SchemaObject obj)
    {
      if (_dataStore != null)
      {
        string metaDataKey = "objects." + obj.Name;
        string content = _dataStore.Read(metaDataKey);
        if (!string.IsNullOrEmpty(content) && LoadAll(content, obj.Read))
          return;
      }

      InitializeObject(obj);

      if (_dataStore != null)
      {
        string metaDataKey = "objects." + obj.Name;
        string content = DumpAll(obj.Write);
        _dataStore.Write(metaDataKey, content);
      }
    }

    /// <summary>
    /// Reads a count followed by that many name and body pairs, the same layout DumpInternal
    /// writes.
    /// </summary>
    private void LoadInternal(BinaryReader br)
    {
      int objCount = br.ReadInt32();
      for (int i = 0; i < objCount; i++)
      {
        string name = br.ReadString();
        SchemaObject obj = AddObject(name);
        obj.Read(br);
      }
    }

    private void DumpInternal(BinaryWriter bw)
    {
      bw.Write(_objects.Count);
      foreach (ITable obj in _objects.Values)
      {
        bw.Write(obj.Name);
        obj.Write(bw);
      }
    }

    private string DumpAll(Action<BinaryWriter> dump)
    {
      using (MemoryStream ms = new MemoryStream())
      {
        using (BinaryWriter bw = new BinaryWriter(ms))
        {
          bw.Write(Version);
          bw.Write(GetSchemaVersion());
          dump(bw);

          // The five zero ints reserve 20 bytes, the size of a SHA-1 hash, which are then
          // overwritten with the hash of everything before them. A 10-byte payload gives 4+4+10+20
          // = 38 bytes, hashed over the first 18.
          bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0); bw.Write(0);
          bw.Flush();

          byte[] content = ms.ToArray();

          // Calculate checksum
          byte[] checksum = new SHA1Managed().ComputeHash(content, 0, content.Length - 20);

          // Replace last 20 bytes with checksum
          Buffer.BlockCopy(checksum, 0, content, content.Length - 20, 20);

          return Convert.ToBase64String(content);
        }
      }
    }

    private bool LoadAll(string content, Action<BinaryReader> load)
    {
      byte[] bytes;
      try
      {
        bytes = Convert.FromBase64String(content);
      }
      catch (FormatException)
      {
        return false;
      }

      // 28 bytes is the two 4-byte version ints plus the 20-byte hash; shorter blobs are
      // rejected.
      if (bytes.Length < 28)
        return false;

      if (bytes.Length >= 28)
      {
        // Compute checksum
        byte[] checksum = new SHA1Managed().ComputeHash(bytes, 0, bytes.Length - 20);

        // Check checksum
        for (int i = bytes.Length - 20, i2 = 0; i < bytes.Length; i++, i2++)
        {
          if (bytes[i] != checksum[i2])
            return false;
        }
      }

      using (MemoryStream ms = new MemoryStream(bytes))
      {
        using (BinaryReader br = new BinaryReader(ms))
        {
          // The versions are checked only after the checksum. A mismatch returns false so the
          // caller rebuilds.
          if (br.ReadInt32() != Version)
            return false;

          if (br.ReadInt32() != GetSchemaVersion())
            return false;

          // The payload reader stops before the checksum bytes, which are never read back.
          load(br);

          return true;
        }
      }
    }
  }
}

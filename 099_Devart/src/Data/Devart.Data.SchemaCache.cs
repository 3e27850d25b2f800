using System;
using System.Collections.Generic;
using System.IO;
using System.Security.Cryptography;
using System.Threading;

namespace Devart.Data
{
  #region ObjectCache class

  /// <summary>
  /// Keeps the definitions of the data source objects and stores them in the metadata storage.
  /// </summary>
  internal abstract class ObjectCache : MetadataSource
  {
    /// <summary>
    /// Any change to this value makes every stored blob fail the version check and be rebuilt.
    /// </summary>
    private const int SCHEMA_HASH_VERSION = 2;

    #region Fields

    private bool _initialized;
    private readonly IMetadataStorage _storage;
    private readonly ReaderWriterLockSlim _lock;
    private readonly Dictionary<string, DataObject> _nameToObject;

    #endregion

    protected abstract void LoadObjects();

    protected abstract void LoadObjectDefinition(SchemaObject schemaObject);
    
    /// <summary>
    /// Initializes a new instance of the <b>ObjectCache</b> class with the specified metadata storage.
    /// </summary>
    /// <param name="storage"><b>IMetadataStorage</b> object.</param>
    internal ObjectCache(IMetadataStorage storage)
    {
      this._storage = storage;
      this._lock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
      this._nameToObject = new Dictionary<string, DataObject>();
    }

    /// <summary>
    /// Collection of <b>DataObject</b> assigned to the cache items.
    /// </summary>
    public ICollection<DataObject> AllObjects()
    {
      return this.EnsureInitialized().Values;
    }

    /// <summary>
    /// Gets <b>DataObject</b> with the specified name.
    /// </summary>
    /// <param name="objectName">Name of the object to find.</param>
    /// <returns><b>DataObject</b> with the specified name.</returns>
    public DataObject GetObject(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      Dictionary<string, DataObject> dict = this.EnsureInitialized();
      DataObject so;
      // Keys are stored upper-case unless IsCaseSensitive is overridden, so all lookups must use
      // the same conversion.
      if (!dict.TryGetValue(this.IsCaseSensitive() ? objectName : objectName.ToUpper(), out so))
        throw new InvalidOperationException(string.Format("Object '{0}' does not exist.", objectName));
      return so;
    }

    /// <summary>
    /// Determines whether the cache object contains a <b>DataObject</b> with the specified name.
    /// </summary>
    /// <param name="objectName">Name of the object to find.</param>
    /// <returns>True if cache object contains <b>DataObject</b> with the specified name; otherwise false.</returns>
    public bool HasObject(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      Dictionary<string, DataObject> dict = this.EnsureInitialized();
      return dict.ContainsKey(this.IsCaseSensitive() ? objectName : objectName.ToUpper());
    }

    /// <summary>
    /// Clears the cache object.
    /// </summary>
    public void ClearObjects()
    {
      if (this._initialized)
      {
        this._nameToObject.Clear();
        this._initialized = false;
      }
    }

    internal ReaderWriterLockSlim GetCacheLock()
    {
      return this._lock;
    }

    protected virtual int GetSerializerVersion()
    {
      return 1;
    }

    internal SchemaObject CreateObject(string objectName)
    {
      SchemaObject result = CreateDefinition();
      result.Name = objectName;
      // Dictionary.Add throws on a duplicate name.
      this._nameToObject.Add(this.IsCaseSensitive() ? objectName : objectName.ToUpper(), (DataObject)result);
      return result;
    }

    internal SchemaObject AddNewObject(string objectName)
    {
      SchemaObject result = CreateObject(objectName);
      result.IsView = true;
      result.Updatable = false;
      result.Executable = false;
      result.HasIdentity = false;
      return result;
    }

    protected internal virtual bool IsCaseSensitive()
    {
      return false;
    }
    
    protected virtual SchemaObject CreateDefinition()
    {
      return new SchemaObject(this);
    }

    /// <summary>
    /// Returns the list of all cached schema objects of this connection.
    /// </summary>
    /// <returns>The list of all cached schema objects of this connection.</returns>
    private Dictionary<string, DataObject> EnsureInitialized()
    {
      if (!this._initialized)
      {
        // Skips taking the lock when this thread already holds it once for writing, because the
        // lock allows no recursion and a load running under that lock may call back in here.
        if (this._lock.RecursiveWriteCount != 1)
        using (LockScope.EnterWrite(this._lock))
        {
          // Checked again under the lock so only one thread loads the objects.
          if (!this._initialized)
          {
            LoadCachedObjects();
            this._initialized = true;
          }
        }
      }
      return this._nameToObject;
    }

    private void LoadCachedObjects()
    {
      if (this._storage == null)
      {
        LoadObjects();
        return;
      }

      string cacheKey = "objects";
      string cachedBlob = this._storage.GetValue(cacheKey);

      // A missing, corrupt or outdated blob causes a full reload, and the store is then
      // overwritten.
      if (string.IsNullOrEmpty(cachedBlob) || !BufferToData(cachedBlob, ReadCacheFromStream))
      {
        LoadObjects();
        cachedBlob = DataToBuffer(WriteCacheToStream);
        this._storage.SetValue(cacheKey, cachedBlob);
      }
    }

    internal void SaveObject(SchemaObject schemaObject)
    {
      if (this._storage == null)
      {
        LoadObjectDefinition(schemaObject);
        return;
      }

      string cacheKey = "objects." + schemaObject.Name;
      string cachedBlob = this._storage.GetValue(cacheKey);

      if (string.IsNullOrEmpty(cachedBlob) || !BufferToData(cachedBlob, schemaObject.ReadFromStream))
      {
        LoadObjectDefinition(schemaObject);
        cachedBlob = DataToBuffer(schemaObject.WriteToStream);
        this._storage.SetValue(cacheKey, cachedBlob);
      }
    }

    private void ReadCacheFromStream(BinaryReader reader)
    {
      int objectsCount = reader.ReadInt32();
      for (int idx = 0; idx < objectsCount; idx++)
      {
        string name = reader.ReadString();
        SchemaObject so = this.CreateObject(name);
        so.ReadFromStream(reader);
      }
    }

    private void WriteCacheToStream(BinaryWriter writer)
    {
      writer.Write(this._nameToObject.Count);
      foreach (var obj in this._nameToObject.Values)
      {
        writer.Write(obj.Name);
        obj.WriteToStream(writer);
      }
    }

    /// <summary>
    /// Stores the cached schema objects status of this connection to a string.
    /// </summary>
    /// <returns>BASE64 string with all cached schema objects status of selected connection.</returns>
    private string DataToBuffer(Action<BinaryWriter> dataCollector)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
          writer.Write(SCHEMA_HASH_VERSION);
          writer.Write(this.GetSerializerVersion());
          dataCollector(writer);
          // Five zero ints reserve 20 bytes, the size of a SHA-1 hash, which is written over them
          // after hashing.
          writer.Write(0); // room for the hash
          writer.Write(0);
          writer.Write(0);
          writer.Write(0);
          writer.Write(0);
          writer.Flush();

          byte[] buffer = stream.ToArray();

          // The hash covers every byte except the last 20.
          byte[] hash = (new SHA1Managed()).ComputeHash(buffer, 0, buffer.Length - 20);
          Buffer.BlockCopy(hash, 0, buffer, (int)buffer.Length - 20, 20);
          
          return Convert.ToBase64String(buffer);
        }
      }
    }

    /// <summary>
    /// Restores the cached schema objects status of this connection from a string.
    /// </summary>
    /// <param name="blob">BASE64 string with all cached schema objects status of selected connection.</param>
    private bool BufferToData(string blob, Action<BinaryReader> dataReader)
    {
      byte[] buffer;
      try
      {
        buffer = Convert.FromBase64String(blob);
      }
      catch (FormatException)
      {
        return false;
      }
      // Buffers shorter than 28 bytes cannot hold both versions and the hash, so they are rejected.
      bool isConsistent = buffer.Length >= 28;

      if (isConsistent)
      {
        byte[] hash = (new SHA1Managed()).ComputeHash(buffer, 0, buffer.Length - 20);
        for (int i = buffer.Length - 20, j = 0; i < buffer.Length; ++i, ++j)
        {
          if (buffer[i] != hash[j])
          {
            isConsistent = false;
            break;
          }
        }
      }
      if (!isConsistent)
        return false;

      using (MemoryStream stream = new MemoryStream(buffer))
      {
        using (BinaryReader reader = new BinaryReader(stream))
        {
          // The schema version and the serializer version must both match, or the blob is rejected
          // and rebuilt.
          if (reader.ReadInt32() != SCHEMA_HASH_VERSION)
            return false;

          if (reader.ReadInt32() != this.GetSerializerVersion())
            return false;

          dataReader(reader);
          
          return true;
        }
      }
    }
  }

  #endregion
}

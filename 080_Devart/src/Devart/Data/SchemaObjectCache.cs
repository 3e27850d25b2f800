/*
 * Holds a lazily loaded dictionary of schema object definitions keyed by name, guarded by a
 * non-recursive reader-writer lock. The first lookup through GetNames, GetColumn or Contains takes
 * the write lock and fills the dictionary. With no name mapper, the subclass's PopulateObjects
 * fills it. With a name mapper, the dictionary is read from a Base64 blob stored under the key
 * "objects", and when that blob is unusable the cache populates from the subclass and stores a
 * fresh blob. Blobs carry a format number, a schema version and a trailing SHA-1 over everything
 * before it. Clear empties the dictionary so the next lookup reloads it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Runtime.CompilerServices;
using System.Linq;
using System.Security.Cryptography;
using System.Threading;
using Devart.Data.Expressions;
using System.IO;

namespace Devart.Data
{
  abstract class SchemaObjectCache : IColumnCollection
  {
    private const int FormatVersion = 2;
    /// <summary>
    /// Set only after a complete load under the write lock; GetObjects tests it before and after
    /// taking the lock so a thread that waited for the lock does not load a second time.
    /// </summary>
    private bool loaded;
    private readonly INameMapper nameMapper;
    private readonly ReaderWriterLockSlim lockObject;
    /// <summary>
    /// Keys are upper-cased with ToUpperInvariant unless IsCaseSensitive returns true, so
    /// AddObject, GetColumn and Contains must all normalize names the same way.
    /// </summary>
    private readonly Dictionary<string, ISchemaProvider> objects;

    public ICollection<ISchemaProvider> GetNames()
    {
      return GetObjects().Values;
    }

    public ISchemaProvider GetColumn(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      Dictionary<string, ISchemaProvider> allObjects = GetObjects();
      ISchemaProvider result;
      // Example: with the default case-insensitive setting, "orders" and "Orders" both look up the
      // key "ORDERS".
      if (!allObjects.TryGetValue(IsCaseSensitive() ? objectName : objectName.ToUpperInvariant(), out result))
        throw new InvalidOperationException(string.Format("Object '{0}' does not exist.", objectName));

      return result;
    }

    public bool Contains(string objectName)
    {
      if (string.IsNullOrEmpty(objectName))
        throw new ArgumentNullException("objectName");

      return GetObjects().ContainsKey(IsCaseSensitive() ? objectName : objectName.ToUpperInvariant());
    }

    public void Clear()
    {
      using (ReaderWriterLockExtensions.WriteLock(lockObject))
      {
        // Clearing a cache that was never loaded does nothing; after a clear, the next lookup runs
        // LoadObjects again.
        if (loaded)
        {
          objects.Clear();
          loaded = false;
        }
      }
    }

    [SpecialName]
    internal ReaderWriterLockSlim GetLock()
    {
      return lockObject;
    }

    [SpecialName]
    protected virtual int GetSchemaVersion()
    {
      // Written into and checked against every stored blob, so a subclass that returns a different
      // number makes previously stored data fail TryDeserialize and be repopulated.
      return 1;
    }

    internal EntityDefinition AddObject(string name)
    {
      EntityDefinition definition = CreateDefinition();
      definition.Name(name);
      // Dictionary.Add throws ArgumentException on a duplicate key, so on a case-insensitive cache
      // two names differing only by case collide.
      objects.Add(IsCaseSensitive() ? name : name.ToUpperInvariant(), definition);
      return definition;
    }
    internal EntityDefinition AddDefaultObject(string name)
    {
      EntityDefinition definition = AddObject(name);
      // Marks the object as readable only: selectable, but not updatable, insertable or deletable.
      definition.IsSelectable(true);
      definition.IsUpdatable(false);
      definition.IsInsertable(false);
      definition.IsDeletable(false);
      return definition;
    }

    [SpecialName]
    protected internal virtual bool IsCaseSensitive()
    {
      return false;
    }

    protected abstract void PopulateObjects();

    protected abstract void PopulateObject(EntityDefinition definition);

    protected virtual EntityDefinition CreateDefinition()
    {
      return new EntityDefinition(this);
    }

    internal SchemaObjectCache(INameMapper mapper)
    {
      nameMapper = mapper;
      // With NoRecursion, a thread that already holds the write lock and asks for it again gets a
      // LockRecursionException; GetObjects checks for that case before locking.
      lockObject = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
      objects = new Dictionary<string, ISchemaProvider>();
    }

    private Dictionary<string, ISchemaProvider> GetObjects()
    {
      if (!loaded)
      {
        // A count of 1 means this thread is already inside the load below, for example when
        // PopulateObjects calls GetColumn or Contains; re-entering the lock would throw, so the
        // partly filled dictionary is returned as it stands.
        if (lockObject.RecursiveWriteCount == 1)
          return objects;

        using (ReaderWriterLockExtensions.WriteLock(lockObject))
        {
          if (!loaded)
          {
            // If LoadObjects throws, loaded stays false and the using block releases the lock, so
            // the next lookup tries the load again.
            LoadObjects();

            loaded = true;
          }
        }
      }

      return objects;
    }

    private void LoadObjects()
    {
      if (nameMapper == null)
      {
        PopulateObjects();
        return;
      }

      string key = "objects";
      string data = nameMapper.MapName(key);
      // Data that is missing, not valid Base64, too short, has a wrong checksum or a different
      // format or schema version yields false, and a fresh populate then replaces the stored
      // entry.
      if (string.IsNullOrEmpty(data) || !TryDeserialize(data, ReadObjects))
      {
        PopulateObjects();
        data = Serialize(writer => WriteObjects(writer));
        nameMapper.AddMapping(key, data);
      }
    }

    internal void SaveObject(EntityDefinition definition)
    {
      if (nameMapper == null)
      {
        PopulateObject(definition);
        return;
      }

      // Each definition has its own stored entry, for example "objects.Orders" for a definition
      // named Orders.
      string key = string.Concat("objects.", definition.Name());
      string data = nameMapper.MapName(key);
      // definition.Read fills the given definition straight from the blob; if that is impossible,
      // PopulateObject fills it and the result is written back under the same key.
      if (string.IsNullOrEmpty(data) || !TryDeserialize(data, definition.Read))
      {
        PopulateObject(definition);
        data = Serialize(definition.Write);
        nameMapper.AddMapping(key, data);
      }
    }

    private void ReadObjects(BinaryReader reader)
    {
      try
      {
        // Layout after the two header ints: an Int32 count, then for each object its name string
        // followed by whatever that definition's Read consumes.
        int count = reader.ReadInt32();
        for (int index = 0; index < count; index++)
        {
          string name = reader.ReadString();
          EntityDefinition definition = AddObject(name);
          definition.Read(reader);
        }
      }
      catch
      {
        // A failed read empties the dictionary so no half-read definitions remain, and the
        // exception still reaches the caller of TryDeserialize.
        objects.Clear();
        throw;
      }
    }

    private void WriteObjects(BinaryWriter writer)
    {
      // Mirrors ReadObjects: the count, then the name and definition body of each entry.
      writer.Write(objects.Count);
      foreach (ISchemaProvider item in objects.Values)
      {
        writer.Write(item.Name);
        item.Write(writer);
      }
    }

    private string Serialize(Action<BinaryWriter> writeAction)
    {
      using (MemoryStream stream = new MemoryStream())
      {
        using (BinaryWriter writer = new BinaryWriter(stream))
        {
          // Header: format number 2, then the schema version, each a 4-byte Int32; TryDeserialize
          // checks both in this order.
          writer.Write(2);
          writer.Write(GetSchemaVersion());

          writeAction(writer);

          // Write SHA-1 checksum
          writer.Write(0); // Blank checksum placeholder
          writer.Write(0); // Blank checksum placeholder
          writer.Write(0); // Blank checksum placeholder
          writer.Write(0); // Blank checksum placeholder
          writer.Write(0); // Blank checksum placeholder
          writer.Flush();

          // Compute SHA-1 hash
          byte[] bytes = stream.ToArray();
          // The five zero Int32s reserve 20 bytes, the size of a SHA-1 hash. The hash covers every
          // byte before them and is then copied over them. Example: a 12-byte payload gives 8 + 12
          // + 20 = 40 bytes, hashed over the first 20.
          byte[] hash = new SHA1Managed().ComputeHash(bytes, 0, bytes.Length - 20);

          // Overwrite blank checksum placeholder
          Buffer.BlockCopy(hash, 0, bytes, bytes.Length - 20, 20);

          return Convert.ToBase64String(bytes);
        }
      }
    }

    private bool TryDeserialize(string data, Action<BinaryReader> readAction)
    {
      byte[] bytes;
      try
      {
        bytes = Convert.FromBase64String(data);
      }
      catch (FormatException)
      {
        return false;
      }

      // Validate checksum; a blob shorter than the two version ints and the hash is refused
      if (bytes.Length < 28)
        return false;
      // Recomputes SHA-1 over all bytes but the last 20 and compares it byte by byte with the
      // stored tail; any difference rejects the blob before anything is parsed.
      byte[] hash = new SHA1Managed().ComputeHash(bytes, 0, bytes.Length - 20);
      for (int position = bytes.Length - 20, hashIndex = 0; position < bytes.Length; position++, hashIndex++)
        if (bytes[position] != hash[hashIndex])
          return false;

      using (MemoryStream stream = new MemoryStream(bytes))
      {
        using (BinaryReader reader = new BinaryReader(stream))
        {
          int version = reader.ReadInt32();
          // A failed header check returns false without calling readAction.
          if (version != 2)
            return false;

          version = reader.ReadInt32();
          if (version != GetSchemaVersion())
            return false;

          // Exceptions from readAction are not caught here, so they propagate to LoadObjects or
          // SaveObject.
          readAction(reader);
          return true;
        }
      }
    }
  }
}

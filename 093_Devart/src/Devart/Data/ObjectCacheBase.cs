/*
 * Provides a lazily filled, name-keyed cache of object definitions. Subclasses populate it through
 * LoadObjects and LoadObject, and a MetadataStorage can optionally persist it. GetAllObjects,
 * GetObject and ContainsObject all go through EnsureObjects, which loads once inside
 * a6.b(cacheLock) and then sets loaded. ClearCache empties the dictionary so that the next read
 * loads again. Loading prefers a copy stored in storage and calls the subclass loaders only when
 * none is stored or the copy fails TryDeserialize, writing a fresh copy afterwards. The stored
 * form is Base64 of two Int32 versions, the payload, and a 20-byte SHA-1 hash of everything before
 * it.
 */
namespace Devart.Data
{
    using global::System;
    using global::System.Collections.Generic;
    using global::System.IO;
    using global::System.Runtime.CompilerServices;
    using global::System.Security.Cryptography;
    using global::System.Threading;

    internal abstract class ObjectCacheBase : ObjectRegistry
    {
        private const int SerializeVersion = 2;

        /// <summary>
        /// This is set only after a complete load, and EnsureObjects reads it first without
        /// entering the lock.
        /// </summary>
        private bool loaded;

        private readonly MetadataStorage storage;

        private readonly ReaderWriterLockSlim cacheLock;

        /// <summary>
        /// Keys are names upper-cased unless IsCaseSensitive returns true. With the default,
        /// "Leads" and "LEADS" share one key.
        /// </summary>
        private readonly Dictionary<string, QueryContext> objects;

        protected abstract void LoadObjects();

        protected abstract void LoadObject(ObjectDefinition definition);

        internal ObjectCacheBase(MetadataStorage storage)
        {
            this.storage = storage;
            this.cacheLock = new ReaderWriterLockSlim(LockRecursionPolicy.NoRecursion);
            this.objects = new Dictionary<string, QueryContext>();
        }

        public ICollection<QueryContext> GetAllObjects()
        {
            return this.EnsureObjects().Values;
        }

        public QueryContext GetObject(string objectName)
        {
            // Empty names are rejected as well, and with ArgumentNullException too.
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException("objectName");
            Dictionary<string, QueryContext> x = this.EnsureObjects();
            QueryContext y;
            // The lookup uses the same upper-casing as AddObject, so GetObject("leads") finds an
            // object added as "Leads".
            if (!x.TryGetValue(this.IsCaseSensitive() ? objectName : objectName.ToUpper(), out y))
                throw new InvalidOperationException(string.Format("Object '{0}' does not exist.", objectName));
            return y;
        }

        public bool ContainsObject(string objectName)
        {
            if (string.IsNullOrEmpty(objectName))
                throw new ArgumentNullException("objectName");
            return this.EnsureObjects().ContainsKey(this.IsCaseSensitive() ? objectName : objectName.ToUpper());
        }

        public void ClearCache()
        {
            using (a6.b(this.cacheLock))
            {
                if (this.loaded)
                {
                    // Only the in-memory dictionary is cleared. The stored copies remain, so the
                    // next load reads them back instead of calling LoadObjects.
                    this.objects.Clear();
                    this.loaded = false;
                }
            }
        }

        [SpecialName]
        internal ReaderWriterLockSlim CacheLock()
        {
            return this.cacheLock;
        }

        [SpecialName]
        protected virtual int DataVersion()
        {
            // This value is written into every stored copy. Returning a different value in a
            // subclass makes TryDeserialize reject copies written with the old one, which forces a
            // fresh load.
            return 1;
        }

        internal ObjectDefinition AddObject(string name)
        {
            ObjectDefinition cbVar = this.CreateObjectInstance();
            cbVar.Name(name);
            // With the default case-insensitive keys, two names that differ only in case make
            // Dictionary.Add throw ArgumentException.
            this.objects.Add(this.IsCaseSensitive() ? name : name.ToUpper(), (QueryContext)cbVar);
            return cbVar;
        }

        internal ObjectDefinition AddPlainObject(string name)
        {
            ObjectDefinition cbVar = this.AddObject(name);
            cbVar.Enabled(true);
            cbVar.Queryable(false);
            cbVar.Creatable(false);
            cbVar.Updatable(false);
            return cbVar;
        }

        [SpecialName]
        protected internal virtual bool IsCaseSensitive()
        {
            return false;
        }

        protected virtual ObjectDefinition CreateObjectInstance()
        {
            return new ObjectDefinition(this);
        }

        private Dictionary<string, QueryContext> EnsureObjects()
        {
            if (!this.loaded)
            {
                // Under LockRecursionPolicy.NoRecursion, a thread that holds the write lock and
                // tries to enter it again gets LockRecursionException. When the current thread
                // holds it exactly once, the dictionary is returned as it stands, without loading.
                if (this.cacheLock.RecursiveWriteCount == 1)
                    return this.objects;
                using (a6.b(this.cacheLock))
                {
                    // Checked again so that a load completed by another thread between the first
                    // check and this point is not repeated.
                    if (!this.loaded)
                    {
                        this.LoadCachedObjects();
                        // If loading throws, loaded stays false, so the next call tries again.
                        this.loaded = true;
                    }
                }
            }

            return this.objects;
        }

        private void LoadCachedObjects()
        {
            // Without storage, the subclass loader runs directly and nothing is persisted.
            if (this.storage is null)
            {
                this.LoadObjects();
                return;
            }

            string key = "objects";
            string data = this.storage.bm6(key);
            // A missing, empty or rejected stored copy triggers a full load. The result is then
            // serialized and passed to storage.bm7 under the same key.
            if (string.IsNullOrEmpty(data) || !this.TryDeserialize(data, this.ReadObjects))
            {
                this.LoadObjects();
                data = this.Serialize(this.WriteObjects);
                this.storage.bm7(key, data);
            }
        }

        internal void SaveObject(ObjectDefinition definition)
        {
            if (this.storage is null)
            {
                this.LoadObject(definition);
                return;
            }

            // Each object has its own key, such as "objects.Leads", separate from the "objects"
            // key used for the whole list.
            string key = "objects." + definition.Name();
            string data = this.storage.bm6(key);
            if (string.IsNullOrEmpty(data) || !this.TryDeserialize(data, definition.Read))
            {
                this.LoadObject(definition);
                data = this.Serialize(definition.Write);
                this.storage.bm7(key, data);
            }
        }

        private void ReadObjects(BinaryReader reader)
        {
            try
            {
                int num = reader.ReadInt32();
                for (int i = 0; i < num; i++)
                {
                    string text = reader.ReadString();
                    ObjectDefinition cbVar = this.AddObject(text);
                    cbVar.Read(reader);
                }
            }
            catch
            {
                // Clearing here keeps a partly read list out of the cache. The exception still
                // goes on through TryDeserialize to the caller.
                this.objects.Clear();
                throw;
            }
        }

        private void WriteObjects(BinaryWriter writer)
        {
            writer.Write(this.objects.Count);
            foreach (QueryContext item in this.objects.Values)
            {
                writer.Write(item.Name);
                item.iu(writer);
            }
        }

        private string Serialize(Action<BinaryWriter> write)
        {
            string result;
            using (MemoryStream memoryStream = new MemoryStream())
            {
                using (BinaryWriter binaryWriter = new BinaryWriter(memoryStream))
                {
                    binaryWriter.Write(SerializeVersion);
                    binaryWriter.Write(this.DataVersion());
                    write(binaryWriter);
                    // Five Int32 zeros reserve 20 bytes at the end, the size of a SHA-1 hash.
                    // Those bytes are overwritten below with the hash of every byte before them.
                    binaryWriter.Write(0);
                    binaryWriter.Write(0);
                    binaryWriter.Write(0);
                    binaryWriter.Write(0);
                    binaryWriter.Write(0);
                    binaryWriter.Flush();
                    byte[] array = memoryStream.ToArray();
                    byte[] src = new SHA1Managed().ComputeHash(array, 0, array.Length - 20);
                    Buffer.BlockCopy(src, 0, array, array.Length - 20, 20);
                    result = Convert.ToBase64String(array);
                }
            }

            return result;
        }

        private bool TryDeserialize(string data, Action<BinaryReader> read)
        {
            // Invalid Base64 makes FromBase64String throw FormatException, which is not caught
            // here.
            byte[] array = Convert.FromBase64String(data);
            // Data of 28 bytes or fewer, the two Int32 headers plus the 20 hash bytes, skips the
            // hash check and goes straight to the version reads.
            if (array.Length > 28)
            {
                byte[] array2 = new SHA1Managed().ComputeHash(array, 0, array.Length - 20);
                // One mismatched byte against the trailing hash rejects the data, and the caller
                // then reloads from the subclass.
                for (int i = array.Length - 20; i < array.Length; i++)
                {
                    int num = i - (array.Length - 20);
                    if (array[i] != array2[num])
                        return false;
                }
            }

            using (MemoryStream memoryStream = new MemoryStream(array))
            {
                using (BinaryReader binaryReader = new BinaryReader(memoryStream))
                {
                    // A version mismatch also returns false before read is called, so stale data
                    // never reaches the reader.
                    if (binaryReader.ReadInt32() != SerializeVersion)
                        return false;
                    if (binaryReader.ReadInt32() != this.DataVersion())
                        return false;
                    // Errors thrown by read are not caught here.
                    read(binaryReader);
                    return true;
                }
            }
        }
    }
}

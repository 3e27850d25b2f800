/*
 * Schema description of one entity: fields keyed by upper-cased name, lists of unique keys and
 * indexes, and seven capability booleans packed into the Flags bit set. Details load lazily. The
 * collection and lookup members call EnsureLoaded, which asks the owning cache to fill the object
 * once under its write lock. Read and Write give a binary form: name, flags, then three
 * count-prefixed sections for fields, unique keys and indexes. Each item in those sections is its
 * name followed by its own payload.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace Devart.Data
{
  #region EntityDefinition

  [DebuggerDisplay("{Name} ({fields.Count} fields)")]
  internal partial class EntityDefinition : ISchemaProvider, ISerializable
  {
    /// <summary>
    /// All capabilities start enabled except IsIndexed, so Flags begins with six of the seven bits
    /// set (IsHidden is left clear).
    /// </summary>
    internal EntityDefinition(SchemaObjectCache dataContext)
    {
      database = dataContext;
      fields = new Dictionary<string, ColumnMetadata>();
      uniqueKeys = new List<IKey>();
      indexes = new List<IKey>();
      IsSelectable = true;
      IsInsertable = true;
      IsUpdatable = true;
      IsDeletable = true;
      IsSortable = true;
      IsIndexed = false;
    }

    #region Properties

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public ConnectionFlags Flags
    {
      get { return flags; }
      set { flags = value; }
    }

    /// <summary>
    /// Each capability boolean reads and writes one bit of Flags, so setting Flags directly changes
    /// all of them at once.
    /// </summary>
    public bool IsSelectable
    {
      get { return HasFlag(ConnectionFlags.Secure); }
      set { SetFlag(ConnectionFlags.Secure, value); }
    }

    public bool IsUpdatable
    {
      get { return HasFlag(ConnectionFlags.Compressed); }
      set { SetFlag(ConnectionFlags.Compressed, value); }
    }

    public bool IsInsertable
    {
      get { return HasFlag(ConnectionFlags.Cached); }
      set { SetFlag(ConnectionFlags.Cached, value); }
    }

    public bool IsDeletable
    {
      get { return HasFlag(ConnectionFlags.Logged); }
      set { SetFlag(ConnectionFlags.Logged, value); }
    }

    public bool IsSortable
    {
      get { return HasFlag(ConnectionFlags.Traced); }
      set { SetFlag(ConnectionFlags.Traced, value); }
    }

    public bool IsHidden
    {
      get { return HasFlag(ConnectionFlags.Pooled); }
      set { SetFlag(ConnectionFlags.Pooled, value); }
    }

    public bool IsIndexed
    {
      get { return HasFlag(ConnectionFlags.Async); }
      set { SetFlag(ConnectionFlags.Async, value); }
    }

    #endregion

    #region Methods

    public IColumnCollection Database
    {
      get { return database; }
    }

    public ICollection<ColumnMetadata> Fields
    {
      get
      {
        EnsureLoaded();
        return fields.Values;
      }
    }

    public ICollection<IKey> UniqueKeys
    {
      get
      {
        EnsureLoaded();
        return uniqueKeys;
      }
    }

    public ICollection<IKey> Indexes
    {
      get
      {
        EnsureLoaded();
        return indexes;
      }
    }

    /// <summary>
    /// Lookup ignores case because keys are stored upper-cased. Both null and empty names throw
    /// ArgumentNullException.
    /// </summary>
    public bool HasTable(string fieldName)
    {
      if (String.IsNullOrEmpty(fieldName))
        throw new ArgumentNullException("fieldName");

      EnsureLoaded();
      return fields.ContainsKey(fieldName.ToUpper());
    }

    public ColumnMetadata GetTable(string fieldName)
    {
      if (String.IsNullOrEmpty(fieldName))
        throw new ArgumentNullException("fieldName");

      EnsureLoaded();
      ColumnMetadata info;
      if (!fields.TryGetValue(fieldName.ToUpper(), out info))
        throw new InvalidOperationException(String.Format("Object '{0}' does not have field '{1}'.", Name, fieldName));
      return info;
    }

    #endregion

    #region Factory

    /// <summary>
    /// Dictionary.Add throws ArgumentException when a field with the same name, ignoring case,
    /// already exists. The IsUpdatable and IsInsertable values passed are the ones current at the
    /// time of the call.
    /// </summary>
    internal ColumnDefinition AddField(string name)
    {
      ColumnDefinition field = CreateField();

      field.e(name);
      field.a(this);
      field.p(IsUpdatable);
      field.q(IsInsertable);
      fields.Add(name.ToUpper(), field);
      return field;
    }

    public ForeignKeyInfo AddUniqueKey(string name)
    {
      ForeignKeyInfo method = new ForeignKeyInfo();

      method.ParentTable = this;
      method.Suffix = name;
      uniqueKeys.Add(method);
      return method;
    }

    public ForeignKeyInfo AddIndex(string name)
    {
      ForeignKeyInfo method = new ForeignKeyInfo();

      method.ParentTable = this;
      method.Suffix = name;
      indexes.Add(method);
      return method;
    }

    protected virtual ColumnDefinition CreateField()
    {
      return new ColumnDefinition();
    }
    #endregion

    #region Serialize / Deserialize

    /// <summary>
    /// Appends to whatever the instance already holds, so reading into an object that already has a
    /// field of the same name throws from AddField. The sections must come in the order Write
    /// produces them.
    /// </summary>
    public virtual void Read(BinaryReader reader)
    {
      Name = reader.ReadString();
      Flags = (ConnectionFlags)reader.ReadInt32();

      int fieldCount = reader.ReadInt32();
      for (int i = 0; i < fieldCount; i++)
      {
        string fieldName = reader.ReadString();
        ColumnDefinition field = AddField(fieldName);
        field.Read(reader);
      }

      fieldCount = reader.ReadInt32();
      for (int i = 0; i < fieldCount; i++)
      {
        string methodName = reader.ReadString();
        ForeignKeyInfo method = AddUniqueKey(methodName);
        method.Read(reader);
      }

      fieldCount = reader.ReadInt32();
      for (int i = 0; i < fieldCount; i++)
      {
        string methodName = reader.ReadString();
        ForeignKeyInfo method = AddIndex(methodName);
        method.Read(reader);
      }
    }

    /// <summary>
    /// Writes only what is already loaded; it does not call EnsureLoaded.
    /// </summary>
    public virtual void Write(BinaryWriter writer)
    {
      writer.Write(Name);
      writer.Write((Int32)Flags);

      writer.Write(fields.Count);
      foreach (KeyValuePair<string, ColumnMetadata> field in fields)
      {
        writer.Write(field.Value.Name);
        field.Value.Write(writer);
      }

      writer.Write(uniqueKeys.Count);
      foreach (IKey method in uniqueKeys)
      {
        writer.Write(method.Name);
        method.Write(writer);
      }

      writer.Write(indexes.Count);
      foreach (IKey method in indexes)
      {
        writer.Write(method.Name);
        method.Write(writer);
      }
    }
    #endregion

    /// <summary>
    /// Double-checked: the flag is tested again after taking the write lock, so only one thread
    /// runs SaveObject. loaded is set only after SaveObject returns, so if it throws, the next
    /// access tries again.
    /// </summary>
    internal virtual void EnsureLoaded()
    {
      if (loaded)
        return;
      // because we may is in write thread allready
      if (database.GetLock().RecursiveWriteCount == 1)
        return;
      using (ReaderWriterLockExtensions.WriteLock(database.GetLock()))
      {
        if (loaded)
          return;

        database.SaveObject(this);
        loaded = true;
      }
    }

    /// <summary>
    /// True only when every bit of flag is set.
    /// </summary>
    private bool HasFlag(ConnectionFlags flag)
    {
      return ((Flags) & flag) == flag;
    }

    private void SetFlag(ConnectionFlags flag, bool value)
    {
      if (value)
        Flags = Flags | flag;
      else
        Flags = Flags & ~flag;
    }

    private bool loaded;
    private SchemaObjectCache database;
    protected readonly Dictionary<string, ColumnMetadata> fields;
    private readonly List<IKey> uniqueKeys;
    private readonly List<IKey> indexes;
    private string name;
    private ConnectionFlags flags;
  }
  #endregion
}

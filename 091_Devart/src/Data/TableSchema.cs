/*
 * Describes one table in a provider schema: its capability flags, its fields keyed by upper-cased
 * name, and its foreign keys and relations. Contents load lazily. The Fields, Keys and Relations
 * properties and the field lookups first call EnsureLoaded, which asks the owning schema builder
 * to fill the table once under the builder's write lock. The builder or Deserialize fills the
 * collections through AddField, AddKey and AddRelation. Serialize writes the same layout that
 * Deserialize reads back.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Devart.Data
{
  [System.Diagnostics.DebuggerDisplay("{Name} ({fields.Count} fields)")]
  internal class TableSchema : EntityBase, IColumn
  {
    /// <summary>
    /// New tables are selectable, updateable, createable, deletable and queryable, and are neither
    /// read-only nor hidden. Options starts at zero, and each setter adds or clears its flag.
    /// </summary>
    internal TableSchema(SchemaBuilderBase schemaBuilder)
    {
      this.schemaBuilder = schemaBuilder;
      this.FieldsByName = new Dictionary<string, ColumnBase>();
      this.keys = new List<KeyBase>();
      this.relations = new List<KeyBase>();
      this.IsSelectable = true;
      this.IsUpdateable = true;
      this.IsCreateable = true;
      this.IsDeletable = true;
      this.IsQueryable = true;
      this.IsHidden = false;
    }

    public string Name
    {
      get { return name; }
      set { name = value; }
    }

    public TableOptions Options
    {
      get { return options; }
      set { options = value; }
    }

    public bool IsSelectable
    {
      // Each Is* property reads or writes one bit of Options, so assigning Options directly
      // changes them all at once.
      get { return this.HasOption(TableOptions.Selectable); }
      set { this.SetOption(TableOptions.Selectable, value); }
    }

    public bool IsCreateable
    {
      get { return this.HasOption(TableOptions.Createable); }
      set { this.SetOption(TableOptions.Createable, value); }
    }

    public bool IsUpdateable
    {
      get { return this.HasOption(TableOptions.Updateable); }
      set { this.SetOption(TableOptions.Updateable, value); }
    }

    public bool IsDeletable
    {
      get { return this.HasOption(TableOptions.Deletable); }
      set { this.SetOption(TableOptions.Deletable, value); }
    }

    public bool IsQueryable
    {
      get { return this.HasOption(TableOptions.Queryable); }
      set { this.SetOption(TableOptions.Queryable, value); }
    }

    public bool IsReadOnly
    {
      get { return this.HasOption(TableOptions.ReadOnly); }
      set { this.SetOption(TableOptions.ReadOnly, value); }
    }

    public bool IsHidden
    {
      get { return this.HasOption(TableOptions.Hidden); }
      set { this.SetOption(TableOptions.Hidden, value); }
    }

    public MetadataSource Database
    {
      get { return schemaBuilder; }
    }

    public ICollection<ColumnBase> Fields
    {
      get
      {
        this.EnsureLoaded();
        return FieldsByName.Values;
      }
    }

    public ICollection<KeyBase> Keys
    {
      get
      {
        this.EnsureLoaded();
        return keys;
      }
    }

    public ICollection<KeyBase> Relations
    {
      get
      {
        this.EnsureLoaded();
        return relations;
      }
    }

    public bool ContainsField(string fieldName)
    {
      // An empty name also throws ArgumentNullException. The lookup upper-cases the name, so
      // "email" and "EMAIL" find the same field.
      if (string.IsNullOrEmpty(fieldName)) throw new ArgumentNullException("fieldName");
      this.EnsureLoaded();
      return FieldsByName.ContainsKey(fieldName.ToUpper());
    }

    public ColumnBase GetField(string fieldName)
    {
      if (string.IsNullOrEmpty(fieldName)) throw new ArgumentNullException("fieldName");
      this.EnsureLoaded();
      ColumnBase field;
      // Unlike ContainsField, a missing field throws, with the table name and the requested name
      // in the message.
      if (!FieldsByName.TryGetValue(fieldName.ToUpper(), out field)) throw new InvalidOperationException(string.Format("Object '{0}' does not have field '{1}'.", (object)this.Name, (object)fieldName));
      return field;
    }

    internal Column2 AddField(string name)
    {
      // Derived tables supply their own field type through CreateFieldInstance.
      Column2 fieldNodeInfo = this.CreateFieldInstance();
      fieldNodeInfo.Name = name;
      fieldNodeInfo.Parent = (EntityBase)this;
      // The new field copies the table's current Createable and Updateable flags; changing the
      // table later does not update existing fields.
      fieldNodeInfo.Createable = this.IsCreateable;
      fieldNodeInfo.Updateable = this.IsUpdateable;
      // Names that differ only in case collide, and a duplicate makes Dictionary.Add throw
      // ArgumentException. There is no EnsureLoaded call here, so the loader can add fields while
      // it fills the table.
      FieldsByName.Add(name.ToUpper(), (ColumnBase)fieldNodeInfo);
      return fieldNodeInfo;
    }

    public ForeignKey AddKey(string name)
    {
      ForeignKey key = new ForeignKey();
      key.SetParent((EntityBase)this);
      key.SetName(name);
      keys.Add((KeyBase)key);
      return key;
    }

    public ForeignKey AddRelation(string name)
    {
      ForeignKey relation = new ForeignKey();
      relation.SetParent((EntityBase)this);
      relation.SetName(name);
      relations.Add((KeyBase)relation);
      return relation;
    }

    protected virtual Column2 CreateFieldInstance()
    {
      return new Column2();
    }

    /// <summary>
    /// Reads the layout Serialize writes: the name, the options as Int32, then fields, keys and
    /// relations, each as a count followed by a name and payload per item. Items are appended to
    /// the existing collections, and the table is not marked loaded.
    /// </summary>
    public virtual void Deserialize(BinaryReader reader)
    {
      this.Name = reader.ReadString();
      this.Options = (TableOptions)reader.ReadInt32();
      int fieldsCount = reader.ReadInt32();
      for (int i = 0; i < fieldsCount; i++)
      {
        string fieldName = reader.ReadString();
        Column2 field = this.AddField(fieldName);
        field.Deserialize(reader);
      }

      fieldsCount = reader.ReadInt32();
      for (int i = 0; i < fieldsCount; i++)
      {
        string keyName = reader.ReadString();
        ForeignKey key = this.AddKey(keyName);
        key.Deserialize(reader);
      }

      fieldsCount = reader.ReadInt32();
      for (int i = 0; i < fieldsCount; i++)
      {
        string relationName = reader.ReadString();
        ForeignKey relation = this.AddRelation(relationName);
        relation.Deserialize(reader);
      }
    }

    /// <summary>
    /// Writes whatever is in memory; it does not call EnsureLoaded.
    /// </summary>
    public virtual void Serialize(BinaryWriter writer)
    {
      writer.Write(this.Name);
      writer.Write((int)this.Options);
      writer.Write(FieldsByName.Count);
      // Fields come out in dictionary enumeration order. Each entry writes the field's own Name
      // rather than the upper-cased key, and AddField rebuilds the key on read.
      foreach (KeyValuePair<string, ColumnBase> entry in FieldsByName)
      {
        writer.Write(entry.Value.Name);
        entry.Value.Serialize(writer);
      }

      writer.Write(keys.Count);
      foreach (KeyBase child in keys)
      {
        writer.Write(child.Name);
        child.Serialize(writer);
      }

      writer.Write(relations.Count);
      foreach (KeyBase child in relations)
      {
        writer.Write(child.Name);
        child.Serialize(writer);
      }
    }

    internal virtual void EnsureLoaded()
    {
      // Double-checked: the unlocked test skips the lock once the table is loaded, and the second
      // test inside the lock keeps two threads from both loading it.
      if (!loaded)
      {
        // When the lock's RecursiveWriteCount is 1, the method returns without loading. A call
        // made while that write lock is already held, for example from inside LoadTable, does not
        // enter it again.
        if (schemaBuilder.GetLock().RecursiveWriteCount == 1) return;
        using (LockHelper.EnterWriteLock(schemaBuilder.GetLock()))
        {
          if (!loaded)
          {
            schemaBuilder.LoadTable(this);
            // Set only after LoadTable returns, so if loading throws, the next access tries again.
            loaded = true;
          }
        }
      }
    }

    private bool HasOption(TableOptions flag)
    {
      // True only when every bit of flag is set.
      return (this.Options & flag) == flag;
    }

    private void SetOption(TableOptions flag, bool value)
    {
      if (value)
      {
        this.Options = this.Options | flag;
      }
      else
      {
        this.Options = this.Options & ~flag;
      }
    }

    private bool loaded;
    private SchemaBuilderBase schemaBuilder;
    /// <summary>
    /// Keyed by upper-cased field name; derived tables can read it directly.
    /// </summary>
    protected readonly Dictionary<string, ColumnBase> FieldsByName;
    private readonly List<KeyBase> keys;
    private readonly List<KeyBase> relations;
    private string name;
    private TableOptions options;
  }

}

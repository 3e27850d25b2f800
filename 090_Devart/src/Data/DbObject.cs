/*
 * Holds the metadata of one database object: its name, a flag word, and its fields, constraints
 * and indexes. Boolean properties such as Insertable and Readonly each read or write one bit of
 * Flags through HasFlag and SetFlag. Fields, Constraints, Indexes, ContainsField and GetField
 * first call EnsureLoaded, which asks the owning DataContext to run LoadObject on this object
 * once. The Add methods fill the collections without loading anything. WriteTo and ReadFrom store
 * the name, flags and the three collections in one fixed order, so an object can be rebuilt from
 * the stream.
 */
using System.IO;

namespace Devart.Data {

  [System.Diagnostics.DebuggerDisplay("{Name} ({fields.Count} fields)")]
  internal class DbObject : ISchemaProvider, ISerializable {
    private bool fLoaded;
    private DataContext fOwner;
    /// <summary>
    /// Keys are field names upper-cased with ToUpper, which lets ContainsField and GetField match
    /// names regardless of case.
    /// </summary>
    protected readonly System.Collections.Generic.Dictionary<string, ColumnInfo> fieldMap;
    private readonly System.Collections.Generic.List<DbConstraint> fConstraints;
    private readonly System.Collections.Generic.List<DbConstraint> fIndexes;
    private string fName;
    /// <summary>
    /// Starts at the enum's zero value, and every boolean property reads or changes bits of it.
    /// </summary>
    private IRestRequest fFlags;

    internal DbObject(DataContext AConnection)
    {
      fOwner = AConnection;
      fieldMap = new System.Collections.Generic.Dictionary<string, ColumnInfo>();
      fConstraints = new System.Collections.Generic.List<DbConstraint>();
      fIndexes = new System.Collections.Generic.List<DbConstraint>();
      // These setters build the flag word bit by bit from zero. Visible is not set here, so it
      // keeps whatever the zero word gives it.
      Insertable = true;
      Deletable = true;
      Updatable = true;
      Searchable = true;
      Sortable = true;
      Readonly = false;
    }

    public string Name
    {
      get
      {
        return fName;
      }
      set
      {
        fName = value;
      }
    }

    public IRestRequest Flags
    {
      get
      {
        return fFlags;
      }
      set
      {
        fFlags = value;
      }
    }

    public bool Insertable
    {
      get
      {
        return HasFlag(IRestRequest.Insertable);
      }
      set
      {
        SetFlag(IRestRequest.Insertable, value);
      }
    }

    public bool Updatable
    {
      get
      {
        return HasFlag(IRestRequest.Updatable);
      }
      set
      {
        SetFlag(IRestRequest.Updatable, value);
      }
    }

    public bool Deletable
    {
      get
      {
        return HasFlag(IRestRequest.Deletable);
      }
      set
      {
        SetFlag(IRestRequest.Deletable, value);
      }
    }

    public bool Searchable
    {
      get
      {
        return HasFlag(IRestRequest.Searchable);
      }
      set
      {
        SetFlag(IRestRequest.Searchable, value);
      }
    }

    public bool Sortable
    {
      get
      {
        return HasFlag(IRestRequest.Sortable);
      }
      set
      {
        SetFlag(IRestRequest.Sortable, value);
      }
    }

    public bool Visible
    {
      get
      {
        return HasFlag(IRestRequest.Visible);
      }
      set
      {
        SetFlag(IRestRequest.Visible, value);
      }
    }

    public bool Readonly
    {
      get
      {
        return HasFlag(IRestRequest.Readonly);
      }
      set
      {
        SetFlag(IRestRequest.Readonly, value);
      }
    }

    public IColumnCollection Context
    {
      get
      {
        return fOwner;
      }
    }

    public System.Collections.Generic.ICollection<ColumnInfo> Fields
    {
      get
      {
        // Loads on first access. The result is the live value view of fieldMap, so columns added
        // later show up in it.
        EnsureLoaded();
        return fieldMap.Values;
      }
    }

    public System.Collections.Generic.ICollection<DbConstraint> Constraints
    {
      get
      {
        EnsureLoaded();
        // Returns the list itself rather than a copy, so changes made through it alter this
        // object.
        return fConstraints;
      }
    }

    public System.Collections.Generic.ICollection<DbConstraint> Indexes
    {
      get
      {
        EnsureLoaded();
        return fIndexes;
      }
    }

    public bool ContainsField(string fieldName)
    {
      // Null and empty names both throw ArgumentNullException.
      if (string.IsNullOrEmpty(fieldName)) throw new System.ArgumentNullException("fieldName");
      EnsureLoaded();
      // Upper-casing matches the key form AddColumn uses, so "id" finds a field added as "Id".
      return fieldMap.ContainsKey(fieldName.ToUpper());
    }

    public ColumnInfo GetField(string fieldName)
    {
      if (string.IsNullOrEmpty(fieldName)) throw new System.ArgumentNullException("fieldName");
      EnsureLoaded();
      ColumnInfo field;
      // Unlike ContainsField, which answers false, a missing field throws here.
      if (!fieldMap.TryGetValue(fieldName.ToUpper(), out field)) throw new System.InvalidOperationException(string.Format("Object '{0}' does not have field '{1}'.", Name, fieldName));
      return field;
    }

    ///<summary>
    ///Adds new field descriptor to the object
    ///</summary>		
    internal DbColumn AddColumn(string AName)
    {
      // CreateColumn lets a subclass supply its own column type.
      DbColumn field = CreateColumn();
      field.Name = AName;
      field.Table = this;
      // The column copies the object's Updatable and Deletable as they are now. Changing the
      // object's flags later does not reach columns already added.
      field.Updatable = Updatable;
      field.Deletable = Deletable;
      // Dictionary.Add throws ArgumentException when two names differ only in case, e.g. "Id"
      // after "ID".
      fieldMap.Add(AName.ToUpper(), field);
      return field;
    }

    ///<summary>
    ///Adds new constraint descriptor to the table
    ///</summary>		
    public DbIndex AddConstraint(string AName)
    {
      DbIndex index = new DbIndex();
      index.Table = this;
      index.Name = AName;
      // There is no duplicate check, so two constraints may share a name.
      fConstraints.Add(index);
      return index;
    }

    ///<summary>
    ///Adds new index descriptor to the table
    ///</summary>		
    public DbIndex AddIndex(string AName)
    {
      DbIndex index = new DbIndex();
      index.Table = this;
      index.Name = AName;
      fIndexes.Add(index);
      return index;
    }

    ///<summary>
    ///Factory method which creates specific field object
    ///</summary>		
    protected virtual DbColumn CreateColumn()
    {
      return new DbColumn();
    }

    public virtual void ReadFrom(BinaryReader AReader)
    {
      Name = AReader.ReadString();
      // Flags are read before the fields. Each column added below therefore takes Updatable and
      // Deletable from the stored flags before its own ReadFrom runs.
      Flags = (IRestRequest)AReader.ReadInt32();
      int fldCount = AReader.ReadInt32();
      for (int i = 0; i < fldCount; i++)
      {
        string fieldName = AReader.ReadString();
        // AddColumn throws if a field of that name already exists, so ReadFrom expects an object
        // that has no fields yet.
        DbColumn field = AddColumn(fieldName);
        field.ReadFrom(AReader);
      }
      fldCount = AReader.ReadInt32();
      for (int i = 0; i < fldCount; i++)
      {
        string constraintName = AReader.ReadString();
        DbIndex constraint = AddConstraint(constraintName);
        constraint.ReadFrom(AReader);
      }
      fldCount = AReader.ReadInt32();
      for (int i = 0; i < fldCount; i++)
      {
        string indexName = AReader.ReadString();
        DbIndex index = AddIndex(indexName);
        index.ReadFrom(AReader);
      }
    }
    /// <summary>
    /// The layout must match ReadFrom step for step: the name, the flags as Int32, then a count
    /// followed by a name and a body for each field, constraint and index.
    /// </summary>
    public virtual void WriteTo(BinaryWriter AWriter)
    {
      // BinaryWriter.Write(string) throws ArgumentNullException when Name is null.
      AWriter.Write(Name);
      AWriter.Write((int)Flags);
      // Writes fieldMap as it stands without calling EnsureLoaded, so an object that was never
      // loaded writes only the fields added to it directly.
      AWriter.Write(fieldMap.Count);
      foreach (System.Collections.Generic.KeyValuePair<string, ColumnInfo> p in fieldMap)
      {
        // Writes the field's own Name, not its upper-cased key. ReadFrom upper-cases it again
        // through AddColumn.
        AWriter.Write(p.Value.Name);
        p.Value.WriteTo(AWriter);
      }
      AWriter.Write(fConstraints.Count);
      foreach (DbConstraint key in fConstraints)
      {
        AWriter.Write(key.Name);
        key.WriteTo(AWriter);
      }
      AWriter.Write(fIndexes.Count);
      foreach (DbConstraint key in fIndexes)
      {
        AWriter.Write(key.Name);
        key.WriteTo(AWriter);
      }
    }

    internal virtual void EnsureLoaded()
    {
      if (!fLoaded)
      {
        // While the metadata's RecursiveWriteCount is exactly 1, loading is skipped and fLoaded
        // stays false, so a later access tries again.
        if (fOwner.GetMetaData().RecursiveWriteCount == 1) return;
        using (WriteScope.Enter(fOwner.GetMetaData()))
        {
          // Checked again inside the scope. If another entry finished loading first, LoadObject
          // does not run a second time.
          if (!fLoaded)
          {
            fOwner.LoadObject(this);
            // Set only after LoadObject returns. If LoadObject throws, the object stays unloaded
            // and the next access retries.
            fLoaded = true;
          }
        }
      }
    }

    private bool HasFlag(IRestRequest AFlag)
    {
      // True only when every bit of AFlag is set. For example, Flags 0b0110 and AFlag 0b0100 give
      // 0b0100, so the result is true.
      return (Flags & AFlag) == AFlag;
    }

    private void SetFlag(IRestRequest AFlag, bool AValue)
    {
      if (AValue)
      {
        Flags = Flags | AFlag;
        return;
      }
      // Clearing masks with the complement, so Flags 0b0110 without 0b0100 becomes 0b0010.
      Flags = Flags & ~AFlag;
    }
  } // class DbObject
}

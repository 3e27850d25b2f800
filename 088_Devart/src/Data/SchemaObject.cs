/*
 * Lazily loaded schema entry for one table-like object. It holds a name, a TableOptions bit set,
 * fields keyed by upper-cased name, and parent and child relations. The shared cache fills it the
 * first time Fields, ParentRelations, ChildRelations, ContainsField or GetField is called, through
 * EnsureLoaded under the cache's write lock. Read and Write use the same layout: name, options as
 * an Int32, then three counted sections of name-prefixed fields, parent relations and child
 * relations. Each Allow and Is accessor reads or sets one bit of the options value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Devart.Data
{
    [DebuggerDisplay("{Name} ({fields.Count} fields)")]
    class SchemaObject : ITable, ISchemaSource
    {
        private bool loaded;

        private SchemaObjectCache cache;

        /// <summary>
        /// Keys are upper-cased with ToUpper, so lookups ignore case, while each stored field keeps
        /// its own name.
        /// </summary>
        protected readonly Dictionary<string, ColumnDefinition> fieldsByName;

        private readonly List<IRelation> parentRelations;

        private readonly List<IRelation> childRelations;

        string name;

        TableOptions options;

        internal SchemaObject(SchemaObjectCache cache)
        {
            this.cache = cache;

            fieldsByName = new Dictionary<string, ColumnDefinition>();
            parentRelations = new List<IRelation>();
            childRelations = new List<IRelation>();

            // A new object starts with Insert, Delete, Update, Query and Sort set and Cache
            // cleared. Export is not set, since options start at zero.
            this.AllowInsert(true);
            this.AllowDelete(true);
            this.AllowUpdate(true);
            this.AllowQuery(true);
            this.AllowSort(true);
            this.IsCacheable(false);
        }

        public string Name()
        {
            return name;
        }

        public void Name(string value)
        {
            name = value;
        }

        public TableOptions Options()
        {
            return options;
        }

        public void Options(TableOptions value)
        {
            options = value;
        }

        public bool AllowInsert()
        {
            return this.HasOption(TableOptions.Insert);
        }

        public void AllowInsert(bool value)
        {
            this.SetOption(TableOptions.Insert, value);
        }

        public bool AllowUpdate()
        {
            return this.HasOption(TableOptions.Update);
        }

        public void AllowUpdate(bool value)
        {
            this.SetOption(TableOptions.Update, value);
        }

        public bool AllowDelete()
        {
            return this.HasOption(TableOptions.Delete);
        }

        public void AllowDelete(bool value)
        {
            this.SetOption(TableOptions.Delete, value);
        }

        public bool AllowQuery()
        {
            return this.HasOption(TableOptions.Query);
        }

        public void AllowQuery(bool value)
        {
            this.SetOption(TableOptions.Query, value);
        }

        public bool AllowSort()
        {
            return this.HasOption(TableOptions.Sort);
        }

        public void AllowSort(bool value)
        {
            this.SetOption(TableOptions.Sort, value);
        }

        public bool IsExportable()
        {
            return this.HasOption(TableOptions.Export);
        }

        public void IsExportable(bool value)
        {
            this.SetOption(TableOptions.Export, value);
        }

        public bool IsCacheable()
        {
            return this.HasOption(TableOptions.Cache);
        }

        public void IsCacheable(bool value)
        {
            this.SetOption(TableOptions.Cache, value);
        }

        public ConnectionSession Database()
        {
            return cache;
        }

        public ICollection<ColumnDefinition> Fields()
        {
            this.EnsureLoaded();
            // Returns the dictionary's live Values view, so fields added later also appear in it.
            return fieldsByName.Values;
        }

        public ICollection<IRelation> ParentRelations()
        {
            this.EnsureLoaded();
            return parentRelations;
        }

        public ICollection<IRelation> ChildRelations()
        {
            this.EnsureLoaded();
            return childRelations;
        }

        public bool ContainsField(string fieldName)
        {
            // An empty name throws ArgumentNullException, just as null does.
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            this.EnsureLoaded();
            return fieldsByName.ContainsKey(fieldName.ToUpper());
        }

        public ColumnDefinition GetField(string fieldName)
        {
            if (string.IsNullOrEmpty(fieldName))
            {
                throw new ArgumentNullException("fieldName");
            }
            this.EnsureLoaded();
            ColumnDefinition field;
            // An unknown name throws InvalidOperationException naming both the object and the
            // requested field.
            if (!fieldsByName.TryGetValue(fieldName.ToUpper(), out field))
            {
                throw new InvalidOperationException(string.Format("Object '{0}' does not have field '{1}'.", Name(), fieldName));
            }
            return field;
        }

        /// <summary>
        /// Does not call EnsureLoaded, so loading code can use it. The field copies the table's
        /// update and delete permissions as they are now; later changes to the table do not reach
        /// it. Names that differ only in case, such as "Id" and "ID", collide, and Dictionary.Add
        /// throws.
        /// </summary>
        internal FieldBase AddField(string fieldName)
        {
            FieldBase field = this.CreateField();
            field.SetName(fieldName);
            field.SetTable(this);
            field.AllowUpdate(this.AllowUpdate());
            field.AllowDelete(this.AllowDelete());
            fieldsByName.Add(fieldName.ToUpper(), field);
            return field;
        }

        /// <summary>
        /// Relations are not checked for duplicate names; each call appends a new one.
        /// </summary>
        public Relation AddParentRelation(string relationName)
        {
            Relation relation = new Relation();
            relation.SetTable(this);
            relation.SetName(relationName);
            parentRelations.Add(relation);
            return relation;
        }

        public Relation AddChildRelation(string relationName)
        {
            Relation relation = new Relation();
            relation.SetTable(this);
            relation.SetName(relationName);
            childRelations.Add(relation);
            return relation;
        }

        protected virtual FieldBase CreateField()
        {
            return new FieldBase();
        }

        /// <summary>
        /// Must read the exact layout Write produces. Entries are appended to the existing
        /// collections without clearing them, so reading into a filled object adds to it, and a
        /// repeated field name throws. The loaded flag is not set here.
        /// </summary>
        public virtual void Read(System.IO.BinaryReader reader)
        {
            this.Name(reader.ReadString());
            // The stored options replace all the constructor defaults.
            this.Options((TableOptions)reader.ReadInt32());

            int count = reader.ReadInt32();
            for (int fieldIndex = 0; fieldIndex < count; fieldIndex++)
            {
                string fieldName = reader.ReadString();
                FieldBase field = this.AddField(fieldName);
                field.Read(reader);
            }

            count = reader.ReadInt32();
            for (int parentIndex = 0; parentIndex < count; parentIndex++)
            {
                string parentName = reader.ReadString();
                Relation parent = this.AddParentRelation(parentName);
                parent.Read(reader);
            }

            count = reader.ReadInt32();
            for (int childIndex = 0; childIndex < count; childIndex++)
            {
                string childName = reader.ReadString();
                Relation child = this.AddChildRelation(childName);
                child.Read(reader);
            }
        }

        public virtual void Write(System.IO.BinaryWriter writer)
        {
            writer.Write(this.Name());
            writer.Write((int)this.Options());

            // Fields are written in dictionary enumeration order under their own names, and Read
            // upper-cases them again when re-adding.
            writer.Write(fieldsByName.Count);
            foreach (KeyValuePair<string, ColumnDefinition> entry in fieldsByName)
            {
                writer.Write(entry.Value.Name);
                entry.Value.Write(writer);
            }

            writer.Write(parentRelations.Count);
            foreach (IRelation parent in parentRelations)
            {
                writer.Write(parent.Name);
                parent.Write(writer);
            }

            writer.Write(childRelations.Count);
            foreach (IRelation child in childRelations)
            {
                writer.Write(child.Name);
                child.Write(writer);
            }
        }

        internal virtual void EnsureLoaded()
        {
            if (!loaded)
            {
                // When the cache lock's RecursiveWriteCount is exactly 1, as during a
                // LoadObjectDefinition call made from here, it returns at once instead of loading
                // again. Nested access during loading therefore sees the collections as far as
                // they are filled so far.
                if (cache.GetLock().RecursiveWriteCount == 1)
                {
                    return;
                }
                using (RecursionGuard.EnterWrite(cache.GetLock()))
                {
                    // Checked again inside the lock, so a load finished by another thread in the
                    // meantime is not repeated.
                    if (!loaded)
                    {
                        cache.LoadObjectDefinition(this);
                        // Set only after loading returns. If LoadObjectDefinition throws, the flag
                        // stays false and the next access tries again.
                        loaded = true;
                    }
                }
            }
        }

        bool HasOption(TableOptions option)
        {
            // Every bit of option must be present: with Options = Insert | Query,
            // HasOption(Insert) is true and HasOption(Insert | Sort) is false.
            return (this.Options() & option) == option;
        }

        void SetOption(TableOptions option, bool value)
        {
            if (value)
            {
                this.Options(this.Options() | option);
            }
            else
            {
                // Clears only the given bits and leaves the others as they are.
                this.Options((TableOptions)(this.Options() & ~option));
            }
        }
    }
}

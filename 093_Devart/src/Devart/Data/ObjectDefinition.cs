/*
 * Holds an object's metadata: its name, a flags value that the boolean properties read and write
 * bit by bit, fields keyed by upper-cased name, and two lists of links. The public accessors call
 * EnsureLoaded first, which asks the object cache to run SaveObject on this instance once, under
 * the cache's write lock, and then marks loading as done. Read and Write serialize the name, the
 * flags, and then each of the three collections as a count followed by the name and data of every
 * item. Read rebuilds the collections through AddField, AddLink and AddReverseLink, so its order
 * must match Write.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using Devart.Data;

namespace Devart.Data
{
	/// <summary>
	/// Represents metadata about an object that has the <b>fields</b> collection.
	/// </summary>
	[DebuggerDisplay("{Name} ({FieldsByName.Count} fields)")]
	internal class ObjectDefinition : QueryContext, IDataObject
	{
		#region Fields
		private string _name;
		private ObjectFlags _flags;
		private ObjectCacheBase _objectCache;
		
		/// <summary>
		/// Set once the cache has run SaveObject for this object; after that, EnsureLoaded returns
		/// at once without locking.
		/// </summary>
		private bool _allFieldsLoaded;

		/// <summary>
		/// Keyed by the upper-cased field name, which makes lookups case-insensitive; each stored
		/// field keeps its original Name.
		/// </summary>
		protected readonly Dictionary<string, FieldDefinition> FieldsByName = new Dictionary<string, FieldDefinition>();
		/// <summary>
		/// Holds the links added by AddLink and returned by GetLinks; referencingRelations holds
		/// those from AddReverseLink.
		/// </summary>
		private readonly List<ILinkItem> referencedRelations = new List<ILinkItem>();
		private readonly List<ILinkItem> referencingRelations = new List<ILinkItem>();
		
		#endregion
		
		#region ctor
		
		/// <summary>
		/// Every capability flag except Hidden is set and Cached is cleared; Hidden is not touched.
		/// The cache is kept for EnsureLoaded and exposed as Registry.
		/// </summary>
		internal ObjectDefinition(ObjectCacheBase objectCache)
		{
			_objectCache = objectCache;
			
			this.Enabled = true;
			this.Creatable = true;
			this.Queryable = true;
			this.Updatable = true;
			this.Deletable = true;
			this.Cached = false;
		}
		
		#endregion
		
		#region IDataObject members
		
		/// <summary>
		/// Gets or sets the name of the object.
		/// </summary>
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		
		/// <summary>
		/// Gets or sets the flags of the object.
		/// </summary>
		public ObjectFlags Flags
		{
			get { return _flags; }
			set { _flags = value; }
		}

		public bool Enabled
		{
			get { return HasFlag(ObjectFlags.Enabled); }
			set { SetFlag(ObjectFlags.Enabled, value); }
		}

		public bool Queryable
		{
			get { return HasFlag(ObjectFlags.Queryable); }
			set { SetFlag(ObjectFlags.Queryable, value); }
		}

		public bool Creatable
		{
			get { return HasFlag(ObjectFlags.Creatable); }
			set { SetFlag(ObjectFlags.Creatable, value); }
		}

		public bool Updatable
		{
			get { return HasFlag(ObjectFlags.Updatable); }
			set { SetFlag(ObjectFlags.Updatable, value); }
		}

		public bool Deletable
		{
			get { return HasFlag(ObjectFlags.Deletable); }
			set { SetFlag(ObjectFlags.Deletable, value); }
		}

		public bool Hidden
		{
			get { return HasFlag(ObjectFlags.Hidden); }
			set { SetFlag(ObjectFlags.Hidden, value); }
		}

		public bool Cached
		{
			get { return HasFlag(ObjectFlags.Cached); }
			set { SetFlag(ObjectFlags.Cached, value); }
		}

		public ObjectRegistry Registry
		{
			get { return _objectCache; }
		}
		
		/// <summary>
		/// Gets fields.<br />
		/// </summary>
		/// <returns></returns>
		public ICollection<FieldDefinition> GetFields()
		{
			// Returns the dictionary's live value collection, not a copy, so later AddField calls
			// show up in it.
			EnsureLoaded();
			return FieldsByName.Values;
		}
		
		public ICollection<ILinkItem> GetLinks()
		{
			// Returns the internal list itself, so a caller that changes it changes this object.
			EnsureLoaded();
			return referencedRelations;
		}
		
		public ICollection<ILinkItem> GetReverseLinks()
		{
			EnsureLoaded();
			return referencingRelations;
		}
		
		public bool HasField(string fieldName)
		{
			// An empty name raises ArgumentNullException as well, not only a null one.
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentNullException("fieldName");
				
			EnsureLoaded();
			
			// ToUpper uses the current culture, the same as AddField, so the keys and the lookups
			// agree.
			return FieldsByName.ContainsKey(fieldName.ToUpper());
		}
		
		/// <summary>
		/// Returns the field with specified name from this object.
		/// </summary>
		/// <param name="fieldName">Name of field.</param>
		public FieldDefinition GetField(string fieldName)
		{
			if (string.IsNullOrEmpty(fieldName))
				throw new ArgumentNullException("fieldName");
				
			EnsureLoaded();
			
			FieldDefinition res;
			// A missing field throws InvalidOperationException naming both the object and the
			// field; callers that only need a test should use HasField.
			if (!FieldsByName.TryGetValue(fieldName.ToUpper(), out res))
				throw new InvalidOperationException(string.Format("Object '{0}' does not have field '{1}'.", Name, fieldName));
			
			return res;
		}
		#endregion
		
		#region Internal
		/// <summary>
		/// The new field copies the object's Queryable and Creatable values at this moment, and
		/// later changes to the object's flags do not reach it. A name that differs only in case
		/// from an existing one, for example "Email" after "EMAIL", makes Dictionary.Add throw
		/// ArgumentException.
		/// </summary>
		internal ColumnField AddField(string fieldName)
		{
			ColumnField field = CreateField();
			field.Name = fieldName;
			field.Object = this;
			field.Queryable = Queryable;
			field.Creatable = Creatable;
			
			FieldsByName.Add(fieldName.ToUpper(), field);
			return field;
		}
		
		public LinkItem AddLink(string name)
		{	
			LinkItem relation = new LinkItem();
			relation.Object = this;
			relation.Name = name;
			referencedRelations.Add(relation);
			return relation;
		}
		
		public LinkItem AddReverseLink(string name)
		{	
			LinkItem relation = new LinkItem();
			relation.Object = this;
			relation.Name = name;
			referencingRelations.Add(relation);
			return relation;
		}
		
		/// <summary>
		/// Creates a new field instance.
		/// </summary>
		/// <returns>The ColumnField object.</returns>
		protected virtual ColumnField CreateField()
		{
			return new ColumnField();
		}
		
		#endregion
		
		#region Overrides

		/// <summary>
		/// Appends to the existing collections rather than clearing them, so reading into an object
		/// that already has a field of the same name throws in AddField.
		/// </summary>
		public virtual void Read(BinaryReader reader)
		{
			this.Name = reader.ReadString();		// name
			// Flags are read before the fields, so AddField copies the stored Queryable and
			// Creatable values into each new field before field.Read runs.
			this.Flags = (ObjectFlags)reader.ReadInt32();		// Flags
			
			int c = reader.ReadInt32();
			for (int i = 0; i < c; i++)
			{
				string key = reader.ReadString();
				
				ColumnField field = AddField(key);
				field.Read(reader);
			}
			
			c = reader.ReadInt32();
			for (int i = 0; i < c; i++)
			{
				string key = reader.ReadString();
				
				LinkItem field = AddLink(key);
				field.Read(reader);
			}
			
			c = reader.ReadInt32();
			for (int i = 0; i < c; i++)
			{
				string key = reader.ReadString();

				LinkItem field = AddReverseLink(key);
				field.Read(reader);
			}
		}
		
		/// <summary>
		/// Writes each field's own Name rather than its upper-cased key, and Read upper-cases it
		/// again in AddField. The object's Name and every item name must be non-null, because
		/// BinaryWriter.Write(string) rejects null.
		/// </summary>
		public virtual void Write(BinaryWriter writer)
		{
			writer.Write(this.Name); // name
			writer.Write((int)this.Flags); // Flags
			
			writer.Write(FieldsByName.Count);
			foreach (KeyValuePair<string, FieldDefinition> pair in FieldsByName)
			{
				writer.Write(pair.Value.Name); // name
				pair.Value.Write(writer);
			}
			
			writer.Write(referencedRelations.Count);
			foreach (ILinkItem obj in referencedRelations)
			{
				writer.Write(obj.Name); // name
				obj.Write(writer);
			}
			
			writer.Write(referencingRelations.Count);
			foreach (ILinkItem obj in referencingRelations)
			{
				writer.Write(obj.Name); // name
				obj.Write(writer);
			}
		}
		#endregion
		
		#region Private members
		
		internal virtual void EnsureLoaded()
		{
			if (_allFieldsLoaded)
				return;
			
			// When the cache lock reports a recursive write count of exactly one, this returns
			// without loading and leaves the flag clear, so a later call tries again.
			if (_objectCache.CacheLock.RecursiveWriteCount == 1)
				return;

			using (LockScope.EnterWrite(_objectCache.CacheLock))
			{
				// Checked again under the lock because another thread may have finished loading
				// while this one waited.
				if (_allFieldsLoaded)
					return;
				_objectCache.SaveObject(this);
				// Set only after SaveObject returns, so if SaveObject throws, the next call
				// retries.
				_allFieldsLoaded = true;
			}
		}

		private bool HasFlag(ObjectFlags flag)
		{
			// True only if every bit of flag is set, which matters when flag combines several
			// bits.
			return (Flags & flag) == flag;
		}

		private void SetFlag(ObjectFlags flag, bool value)
		{
			if (value)
			{
				this.Flags = Flags | flag;
				return;
			}
			// Clearing ANDs with the complement, leaving all the other bits as they were.
			this.Flags = Flags & ~flag;
		}
		#endregion
	}
}

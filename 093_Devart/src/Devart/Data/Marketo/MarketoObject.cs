/*
 * Carries Marketo-specific metadata for an entity on top of EntityDefinition: source, sync and
 * parent information, a system flag, several enum settings, label, description, priority, default
 * value and tags. Most property getters first call TryLoadMetadataBeforeRead, which enumerates
 * Fields before the backing field is returned, while setters only store the value. Read and Write
 * extend the base serialization with these values in one fixed order, so the two must always be
 * changed together. The lookup helpers cast Fields to MarketoFieldMetadata, which is the type
 * CreateField returns.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Devart.Data;
using Devart.Data.Marketo;

namespace Devart.Data.Marketo
{
	internal sealed class MarketoObject : EntityDefinition
	{
		private string _sourceName;
		private string _sourceKey;
		private bool _isSynced;
		private string _parentName;
		private bool _isSystem;
	    private AccessMode _fieldKind;
	    private LoadMode _category;
	    private SpecialUpdateQueryType _multiplicity;
	    private SpecialUpdateQueryType _reverseMultiplicity;
	    private PagingMode _update;
		private string _label;
	    private string _description;
	    private int _priority;
	    private ApprovalState _access;
	    private string _defaultValue;
	    private string[] _tags;

        public string SourceName
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _sourceName;
            }

            set { _sourceName = value; }
        }

        /// <summary>
        /// Unlike most getters here, SourceKey and IsSynced return their fields without calling
        /// TryLoadMetadataBeforeRead.
        /// </summary>
        public string SourceKey
        {
            get { return _sourceKey; }

            set { _sourceKey = value; }
        }

	    public bool IsSynced
		{
			get { return _isSynced; }

			set { _isSynced = value; }
		}

	    public string ParentName
		{
			get
			{
				TryLoadMetadataBeforeRead();
				return _parentName;
			}

			set { _parentName = value; }
		}

	    public bool IsSystem
		{
			get
			{
				TryLoadMetadataBeforeRead();
				return _isSystem;
			}

			set { _isSystem = value; }
		}

        public AccessMode FieldKind
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _fieldKind;
            }

            set { _fieldKind = value; }
        }

	    public LoadMode Category
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _category;
            }

            set { _category = value; }
        }

	    public SpecialUpdateQueryType Multiplicity
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _multiplicity;
            }

            set { _multiplicity = value; }
        }

	    public SpecialUpdateQueryType ReverseMultiplicity
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _reverseMultiplicity;
            }

            set { _reverseMultiplicity = value; }
        }

        public PagingMode Update
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _update;
            }

            set { _update = value; }
        }

        public string Label
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _label;
            }

            set { _label = value; }
        }

        public string Description
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _description;
            }

            set { _description = value; }
        }

        public int Priority
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _priority;
            }

            set { _priority = value; }
        }

        public ApprovalState Access
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _access;
            }

            set { _access = value; }
        }

        public string DefaultValue
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _defaultValue;
            }

            set { _defaultValue = value; }
        }

        public string[] Tags
        {
            get
            {
                TryLoadMetadataBeforeRead();
                return _tags;
            }

            set { _tags = value; }
        }

		/// <summary>
		/// Reads Label through its getter, so it triggers TryLoadMetadataBeforeRead; null and empty
		/// both count as having no label.
		/// </summary>
		public bool HasLabel { get { return !string.IsNullOrEmpty(Label); } }

		/// <summary>
		/// Names are upper-cased and stripped of spaces before comparison, so a field named
		/// "Marketo Guid" or "marketoGUID" matches "MARKETOGUID".
		/// </summary>
		public bool HasGuidField
		{
			get
			{
				return Fields.Select(f => f.Name.ToUpper().Replace(" ", string.Empty)).Contains("MARKETOGUID");
			}
		}

		#region ctor
		
		/// <summary>
		/// Category and Access start at their Default members and SourceName at an empty string;
		/// every other backing field keeps its type default.
		/// </summary>
		internal MarketoObject(SchemaObjectCache objectCache) : base(objectCache)
		{
		    this.Category = LoadMode.Default;
		    this.Access = ApprovalState.Default;
			this.SourceName = string.Empty;
		}
		
		#endregion

		#region EntityDefinition overrides
		
		protected override ColumnDefinition CreateField()
		{
            return new MarketoFieldMetadata();
		}
		#endregion

		/// <summary>
		/// Returns the first field, in Fields order, that is a primary key or unique, or null when
		/// there is none. Cast throws InvalidCastException if any field is not a
		/// MarketoFieldMetadata, and the query is enumerated twice, once by Count() and once by
		/// First().
		/// </summary>
		public MarketoFieldMetadata FindKeyField()
		{
			IEnumerable<MarketoFieldMetadata> keyFields = Fields.Cast<MarketoFieldMetadata>().Where(f => f.IsPrimaryKey || f.IsUnique);
			if (keyFields.Count() == 0)
				return null;

			return keyFields.First();
		}

		/// <summary>
		/// RelatedFkObject is matched with ordinal, case-sensitive equality, and the result is
		/// lazy, so Fields is only read when the caller enumerates it.
		/// </summary>
		public IEnumerable<MarketoFieldMetadata> GetFieldsByRelatedObject(string relatedFkObject)
		{
			return Fields.Cast<MarketoFieldMetadata>().Where(f => f.RelatedFkObject == relatedFkObject);
		}

		/// <summary>
		/// Maps the empty string to null, undoing Write's null-to-empty substitution; as a result,
		/// an empty value that is written out reads back as null, for example the constructor's
		/// empty SourceName.
		/// </summary>
		private string ReadNString(BinaryReader reader)
		{
			string value = reader.ReadString();
			if (string.IsNullOrEmpty(value))
				return null;
			
			return value;
		}
		
		/// <summary>
		/// Must consume exactly what Write produces, in the same order after the base data: two
		/// strings, a bool, a string, a bool, five Int32 enum values, two strings, the Int32
		/// priority, the Int32 access value, a string, then a tag count followed by that many
		/// strings.
		/// </summary>
		public override void Read(BinaryReader reader)
		{
			base.Read(reader);

            this.SourceName = ReadNString(reader);
            this.SourceKey = ReadNString(reader);
            this.IsSynced = reader.ReadBoolean();
			this.ParentName = ReadNString(reader);
            this.IsSystem = reader.ReadBoolean();
            // Enum values are cast from the stored integers without validation, so an undefined
            // number is kept as it is.
            this.FieldKind = (AccessMode)reader.ReadInt32();
            this.Category = (LoadMode)reader.ReadInt32();
            this.Multiplicity = (SpecialUpdateQueryType)reader.ReadInt32();
            this.ReverseMultiplicity = (SpecialUpdateQueryType)reader.ReadInt32();
            this.Update = (PagingMode)reader.ReadInt32();
			this.Label = ReadNString(reader);
            this.Description = ReadNString(reader);
			this.Priority = reader.ReadInt32();
            this.Access = (ApprovalState)reader.ReadInt32();
            this.DefaultValue = ReadNString(reader);

			// A stored count of zero, which Write also emits for null Tags, yields an empty array
			// rather than null.
			int tagCount = reader.ReadInt32();
			this.Tags = new string[tagCount];
			for (int i = 0; i < this.Tags.Length; ++i)
				this.Tags[i] = ReadNString(reader);
		}
		
		/// <summary>
		/// Strings go through ?? string.Empty because BinaryWriter.Write(string) does not accept
		/// null.
		/// </summary>
		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			
            writer.Write(SourceName ?? string.Empty);
            writer.Write(SourceKey ?? string.Empty);
            writer.Write(IsSynced);
			writer.Write(ParentName ?? string.Empty);
            writer.Write(IsSystem);
            writer.Write((int)this.FieldKind);
            writer.Write((int)this.Category);
            writer.Write((int)this.Multiplicity);
            writer.Write((int)this.ReverseMultiplicity);
            writer.Write((int)this.Update);
			writer.Write(Label ?? string.Empty);
            writer.Write(Description ?? string.Empty);
            writer.Write(Priority);
            writer.Write((int)this.Access);
            writer.Write(DefaultValue ?? string.Empty);

            if (this.Tags != null)
            {
                writer.Write(this.Tags.Length);
                foreach (string tag in this.Tags)
                    writer.Write(tag ?? string.Empty);
            }
            else
                writer.Write(0);
		}

		public MarketoFieldMetadata FindField(string fieldName)
		{
			// GetField throws when the field is missing, so this never returns null for an absent
			// name, only for a field that is not a MarketoFieldMetadata.
			return GetTable(fieldName) as MarketoFieldMetadata;
		}

		/// <summary>
		/// This is a direct cast: a Database of any other type throws InvalidCastException, and a
		/// null Database returns null.
		/// </summary>
		public MarketoObjectStore GetContext()
		{
			return (MarketoObjectStore)Database;
		}

		/// <summary>
		/// The count is discarded, so the call matters only for whatever side effect enumerating
		/// Fields has; removing it can change what the getters that call it return.
		/// </summary>
		private void TryLoadMetadataBeforeRead()
		{
			Fields.Count();
		}
	}
}

/*
 * Column metadata for one API field. It adds API-side names, a parent field name, a filter
 * operation, an update flag and a list of custom field lists to ColumnDefinition, and it
 * round-trips them through a binary stream. Write and Read must keep the same field order.
 */
using System.Collections.Generic;
using System.IO;
using Devart.Data;

namespace Devart.Data.MailChimp
{
	internal sealed class ApiFieldInfo : ColumnDefinition
	{
		private FilterOperation supportedFilterOperation;

		private string apiName;

		private string returningApiName;

		private string parentFieldName;

		private bool requiredForUpdate;

		private List<string> customFieldLists;

		internal string ApiName
		{
			get
			{
				return apiName;
			}
			set
			{
				apiName = value;
			}
		}

		internal string ReturningApiName
		{
			get
			{
				return returningApiName;
			}
			set
			{
				returningApiName = value;
			}
		}

		internal string ParentFieldName
		{
			get
			{
				return parentFieldName;
			}
			set
			{
				parentFieldName = value;
			}
		}

		public bool RequiredForUpdate
		{
			get
			{
				return requiredForUpdate;
			}
			set
			{
				requiredForUpdate = value;
			}
		}

		internal FilterOperation SupportedFilterOperation
		{
			get
			{
				return supportedFilterOperation;
			}
			set
			{
				// Any nonzero filter operation marks the column searchable. A later zero does not
				// clear IsSearchable again.
				if (value != 0)
				{
					base.IsSearchable = true;
				}
				supportedFilterOperation = value;
			}
		}

		public List<string> CustomFieldLists
		{
			get
			{
				return customFieldLists;
			}
			private set
			{
				customFieldLists = value;
			}
		}

		/// <summary>
		/// A field counts as nested inside another field once ParentFieldName is non-empty.
		/// </summary>
		internal bool IsComplexType => !string.IsNullOrEmpty(ParentFieldName);

		/// <summary>
		/// New fields start indexed, not searchable, not nullable, and with an empty custom list.
		/// </summary>
		public ApiFieldInfo()
		{
			base.IsIndexed = true;
			base.IsSearchable = false;
			base.IsNullable = false;
			CustomFieldLists = new List<string>();
		}

		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);
			// Null strings are written as empty strings, so after Read these properties hold ""
			// rather than null.
			writer.Write((ApiName != null) ? ApiName : string.Empty);
			writer.Write((ReturningApiName != null) ? ReturningApiName : string.Empty);
			writer.Write((ParentFieldName != null) ? ParentFieldName : string.Empty);
			writer.Write((int)SupportedFilterOperation);
			writer.Write(RequiredForUpdate);
			if (CustomFieldLists == null)
			{
				// A count of -1 marks a null list, and no items follow it.
				writer.Write(-1);
				return;
			}
			writer.Write(CustomFieldLists.Count);
			foreach (string current in CustomFieldLists)
			{
				writer.Write(current);
			}
		}

		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			ApiName = reader.ReadString();
			ReturningApiName = reader.ReadString();
			ParentFieldName = reader.ReadString();
			// Assigning through the property means a nonzero value read here also sets
			// IsSearchable.
			SupportedFilterOperation = (FilterOperation)reader.ReadInt32();
			RequiredForUpdate = reader.ReadBoolean();
			int count = reader.ReadInt32();
			// A count of zero or -1 leaves the existing list in place; on a newly constructed
			// field that list is empty.
			if (count > 0)
			{
				CustomFieldLists = new List<string>();
				for (int j = 0; j < count; j++)
				{
					CustomFieldLists.Add(reader.ReadString());
				}
			}
		}
	}
}

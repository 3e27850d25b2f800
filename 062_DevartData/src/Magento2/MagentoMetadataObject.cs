/*
 * Describes a REST entity: its URLs for reads, writes and single results, its link to a parent
 * entity, and its field-selection settings, stored in binary after the base object data. Fields
 * are created as MagentoMetadataField through the CreateFieldInternal override, which is what lets
 * the AddField cast succeed. GetAllParents follows the ParentEntity chain through the owning
 * metadata to collect the ancestors.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Devart.Data.Magento2
{
	sealed class MagentoMetadataObject : MetadataObject
	{
		public MagentoMetadataObject(ServiceMetadataBase metadata)
			: base(metadata)
		{
			this.SupportFieldsParameter = true;
			this.FieldsParameterParent = "items";
		}

		internal bool SearchCriteria { get; set; }
		internal bool NeedSearchSuffix { get; set; }

		internal bool SupportFieldsParameter { get; set; }
		internal string FieldsParameterParent { get; set; }

		internal string Url { get; set; }
		internal string DMLUrl { get; set; }
		internal string SingleResultUrl { get; set; }

		internal string UrlFrefix { get; set; }

		internal bool HideParentUrl { get; set; }
		internal string ParentEntity { get; set; }
		internal string ParentFKField { get; set; }

		internal string DMLItemName { get; set; }
		internal string SubItemName { get; set; }

		internal new MagentoMetadataField AddField(string name)
		{
			return (MagentoMetadataField)base.AddField(name);
		}

		protected override MetadataField CreateFieldInternal()
		{
			return new MagentoMetadataField();
		}

		/// <summary>
		/// Follows ParentEntity links until one is empty. For each ancestor it records the field in
		/// this object's own Fields whose name is the current link's ParentFKField. First throws
		/// when no field has that name. Example: for C with parent B, and B with parent A, the loop
		/// collects (C's field to B, B) and then (field to A, A). The final loop adds them in
		/// reverse, giving A before B.
		/// </summary>
		public Dictionary<MagentoMetadataField, MagentoMetadataObject> GetAllParents()
		{
			MagentoMetadataObject parentMetadataObject = this;

			Dictionary<MagentoMetadataField, MagentoMetadataObject> parents = new Dictionary<MagentoMetadataField, MagentoMetadataObject>();
			while (!string.IsNullOrEmpty(parentMetadataObject.ParentEntity))
			{
				var parentField = (MagentoMetadataField)this.Fields.First(x => ((MagentoMetadataField)x).Name == parentMetadataObject.ParentFKField);
				parentMetadataObject = (MagentoMetadataObject)this.Metadata.GetObject(parentMetadataObject.ParentEntity);
				parents.Add(parentField, parentMetadataObject);
			}

			var result = new Dictionary<MagentoMetadataField, MagentoMetadataObject>();
			foreach(var parent in parents.Reverse())
				result.Add(parent.Key, parent.Value);

			return result;
		}

		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);

			// Empty strings replace nulls here. FieldsParameterParent is not written, so an object
			// that is read back keeps the constructor value "items".
			writer.Write(this.Url ?? string.Empty);
			writer.Write(this.DMLUrl ?? string.Empty);
			writer.Write(this.SingleResultUrl ?? string.Empty);
			writer.Write(this.UrlFrefix ?? string.Empty);
			writer.Write(this.HideParentUrl);
			writer.Write(this.ParentEntity ?? string.Empty);
			writer.Write(this.ParentFKField ?? string.Empty);
			writer.Write(this.DMLItemName ?? string.Empty);
			writer.Write(this.SubItemName ?? string.Empty);
			writer.Write(this.SearchCriteria);
			writer.Write(this.NeedSearchSuffix);
			writer.Write(this.SupportFieldsParameter);
		}

		public override void Read(BinaryReader reader)
		{
			base.Read(reader);

			this.Url = reader.ReadString();
			this.DMLUrl = reader.ReadString();
			this.SingleResultUrl = reader.ReadString();
			this.UrlFrefix = reader.ReadString();
			this.HideParentUrl = reader.ReadBoolean();
			this.ParentEntity = reader.ReadString();
			this.ParentFKField = reader.ReadString();
			this.DMLItemName = reader.ReadString();
			this.SubItemName = reader.ReadString();
			this.SearchCriteria = reader.ReadBoolean();
			this.NeedSearchSuffix = reader.ReadBoolean();
			this.SupportFieldsParameter = reader.ReadBoolean();
		}
	}
}

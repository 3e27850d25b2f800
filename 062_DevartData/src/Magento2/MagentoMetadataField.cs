/*
 * Describes one field of a REST entity with settings beyond the base field metadata, and stores
 * them in binary after the base data. Write and Read must keep the same order of values, because
 * the reader consumes them by position.
 */
using System.IO;

namespace Devart.Data.Magento2
{
	sealed class MagentoMetadataField : MetadataField
	{
		public MagentoMetadataField()
		{
			this.Nullable = true;
			this.Filterable = false;
			this.OnlyEqualFilterSupports = false;
			this.Sortable = false;
			this.AccessKeyField = false;
			this.ExtendedInfoField = false;
		}

		public string ApiName { get; set; }
		public string[] APIPath { get; set; }
		public string DMLBodyName { get; set; }

		public bool RequiredForUpdate { get; set; }
		public bool OnlyEqualFilterSupports { get; set; }
		public bool AccessKeyField { get; set; }
		public bool ExtendedInfoField { get; set; }
		public bool IntBackendType { get; set; }
		public string ArrayObject { get; set; }

		/// <summary>
		/// True only when APIPath is set and has at least one segment.
		/// </summary>
		internal bool IsComplexType {
			get {
				return this.APIPath != null && this.APIPath.Length > 0;
			}
		}

		public override void Write(BinaryWriter writer)
		{
			base.Write(writer);

			// Null strings are written as empty strings, so after Read they come back empty rather
			// than null.
			writer.Write(ApiName ?? string.Empty);
			writer.Write(this.RequiredForUpdate);
			writer.Write(this.OnlyEqualFilterSupports);
			writer.Write(this.AccessKeyField);
			writer.Write(this.ExtendedInfoField);
			writer.Write(this.IntBackendType);
			writer.Write(this.ArrayObject ?? string.Empty);

			// A null path is written as length -1. Read assigns APIPath only for a positive
			// length, so a null path and an empty array both leave APIPath unchanged, which is
			// null on a new instance.
			if (this.APIPath == null)
			{
				writer.Write(-1);
			}
			else
			{
				writer.Write(this.APIPath.Length);
				foreach (string part in this.APIPath)
					writer.Write(part);
			}
		}

		public override void Read(BinaryReader reader)
		{
			base.Read(reader);
			ApiName = reader.ReadString();
			this.RequiredForUpdate = reader.ReadBoolean();
			this.OnlyEqualFilterSupports = reader.ReadBoolean();
			this.AccessKeyField = reader.ReadBoolean();
			this.ExtendedInfoField = reader.ReadBoolean();
			this.IntBackendType = reader.ReadBoolean();
			this.ArrayObject = reader.ReadString();

			int arrLength = reader.ReadInt32();
			if (arrLength > 0)
			{
				this.APIPath = new string[arrLength];
				for (int i = 0; i < arrLength; i++)
					this.APIPath[i] = reader.ReadString();
			}
		}
	}
}

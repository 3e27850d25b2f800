/*
 * Adds an API name and a parent field name to a metadata field and carries both through binary
 * serialization after the base data.
 */
using System.IO;

namespace Devart.Data.Magento
{
    internal sealed class MagentoMetadataField : MetadataField
    {
        private string apiName;
        private string parentFieldName;

        internal string ApiName
        {
            get { return this.apiName; }
            set { this.apiName = value; }
        }

        internal string ParentFieldName
        {
            get { return this.parentFieldName; }
            set { this.parentFieldName = value; }
        }

        internal bool IsComplexType
        {
            // A field counts as complex whenever it names a parent field; null and empty both mean
            // it does not.
            get { return !string.IsNullOrEmpty(this.ParentFieldName); }
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            // Null is stored as an empty string, so Read gives back empty rather than null; Read
            // must take the two strings in this same order.
            writer.Write(this.ApiName ?? string.Empty);
            writer.Write(this.ParentFieldName ?? string.Empty);
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            this.ApiName = reader.ReadString();
            this.ParentFieldName = reader.ReadString();
        }
    }
}

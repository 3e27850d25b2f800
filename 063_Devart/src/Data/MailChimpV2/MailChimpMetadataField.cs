/*
 * Holds the extra metadata that a MailChimp field carries beyond the base field, and serializes it
 * to and from a binary stream. Write appends the API name, parent field name, filter operation as
 * an int, and a count-prefixed string list after the base data, and Read must consume them in that
 * same order.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Devart.Data.MailChimpV2
{
    internal sealed class MailChimpMetadataField : MetadataField
    {
        /// <summary>
        /// New fields start nullable, not filterable or sortable, with an empty list.
        /// </summary>
        public MailChimpMetadataField()
        {
            Nullable = true;
            Filterable = false;
            Sortable = false;
            CustomFieldLists = new List<string>();
        }

        internal string ApiName { get; set; }
        internal string ParentFieldName { get; set; }

        internal MailChimpFieldSupportedFilterOperation SupportedFilterOperation { get; set; }
        public List<string> CustomFieldLists { get; private set; }

        /// <summary>
        /// Write stores a null parent name as an empty string, so the field still reads back as not
        /// complex.
        /// </summary>
        internal bool IsComplexType => !string.IsNullOrEmpty(ParentFieldName);

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);
            writer.Write(ApiName ?? string.Empty);
            writer.Write(ParentFieldName ?? string.Empty);
            writer.Write((int)SupportedFilterOperation);

            // A count of -1 marks a null list.
            if (CustomFieldLists == null)
                writer.Write(-1);
            else
            {
                // For example, a list ["a","b"] is written as 2, "a", "b".
                writer.Write(CustomFieldLists.Count);
                foreach (var customField in CustomFieldLists)
                    writer.Write(customField);
            }
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);

            ApiName = reader.ReadString();
            ParentFieldName = reader.ReadString();
            SupportedFilterOperation = (MailChimpFieldSupportedFilterOperation)reader.ReadInt32();
            var customFieldListsCount = reader.ReadInt32();
            // A count of zero or -1 leaves the current list in place.
            if (customFieldListsCount > 0)
            {
                CustomFieldLists = new List<string>();
                for (var i = 0; i < customFieldListsCount; i++)
                    CustomFieldLists.Add(reader.ReadString());
            }
        }
    }
}

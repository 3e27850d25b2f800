/*
 * Holds the Magento-specific metadata of one object: WSLD names for select, update and insert,
 * primary-key API names and two lists of filterable columns. Its fields are created as
 * MagentoMetadataField instances, and SortFileds reorders them so that primary fields come first.
 * Write and Read extend the base binary format with these extra values, so both must keep the same
 * order, with the base part first.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace Devart.Data.Magento
{
    internal sealed class MagentoMetadataObject : MetadataObject
    {
        /// <summary>
        /// Starts the object as not filterable with both filterable column lists null; Read
        /// replaces a list only when the stored count is zero or more.
        /// </summary>
        internal MagentoMetadataObject(ServiceMetadataBase metadata) :
            base(metadata)
        {
            this.Filtrable = false;
            this.FiltrableColumns = null;
            this.SimpleFiltrableColumns = null;
        }

        #region Props

        private string selectWsldName;

        internal string SelectWsldName
        {
            get { return selectWsldName; }
            set { selectWsldName = value; }
        }

        private string updateWsldName;

        internal string UpdateWsldName
        {
            get { return updateWsldName; }
            set { updateWsldName = value; }
        }

        private string insertWsldName;

        internal string InsertWsldName
        {
            get { return insertWsldName; }
            set { insertWsldName = value; }
        }

        private string[] pkApiNames;

        /// <summary>
        /// Null and empty are kept distinct when serialized: null is written as a count of -1.
        /// </summary>
        internal string[] PKApiNames
        {
            get { return pkApiNames; }
            set { pkApiNames = value; }
        }

        private string[] filtrableColumns;

        internal string[] FiltrableColumns
        {
            get { return filtrableColumns; }
            set { filtrableColumns = value; }
        }

        private string[] simpleFiltrableColumns;

        internal string[] SimpleFiltrableColumns
        {
            get { return simpleFiltrableColumns; }
            set { simpleFiltrableColumns = value; }
        }

        #endregion

        /// <summary>
        /// Factory hook so that fields created by the base class carry ApiName and ParentFieldName.
        /// </summary>
        protected override MetadataField CreateFieldInternal()
        {
            return new MagentoMetadataField();
        }

        /// <summary>
        /// Rebuilds the field store from a dictionary filled with all primary fields first and then
        /// the rest; the new order is the order in which that dictionary enumerates its entries.
        /// </summary>
        public void SortFileds()
        {
            var dict = new Dictionary<string, IMetadataField>();
            foreach (var field in this.Fields.Where(p => p.Primary))
            {
                // Keys are upper-cased, so two names differing only in case, such as Id and ID,
                // make Add throw ArgumentException; these upper-cased names also become the keys
                // in fields.
                dict.Add(field.Name.ToUpper(), field);
            }
            foreach (var field in this.Fields.Where(p => !p.Primary))
            {
                dict.Add(field.Name.ToUpper(), field);
            }

            // Every field is already held in dict, so clearing the store loses none of them.
            fields.Clear();
            foreach(var pair in dict)
            {
                fields.Add(pair.Key, pair.Value);
            }
        }

        public override void Write(BinaryWriter writer)
        {
            base.Write(writer);

            // Null names are written as empty strings, so after a round trip they read back as
            // empty, not null.
            writer.Write(this.SelectWsldName ?? string.Empty);
            writer.Write(this.UpdateWsldName ?? string.Empty);
            writer.Write(this.InsertWsldName ?? string.Empty);
            // Each array is written as its count followed by its strings, with -1 marking null so
            // it cannot be confused with an empty array (count 0); for example, {"id"} becomes 1
            // then "id".
            if (this.PKApiNames == null)
                writer.Write(-1);
            else
            {
                writer.Write(this.PKApiNames.Length);
                foreach (var val in this.PKApiNames)
                    writer.Write(val);
            }

            if (this.FiltrableColumns == null)
                writer.Write(-1);
            else
            {
                writer.Write(this.FiltrableColumns.Length);
                foreach (var val in this.FiltrableColumns)
                    writer.Write(val);
            }

            if (this.SimpleFiltrableColumns == null)
                writer.Write(-1);
            else
            {
                writer.Write(this.SimpleFiltrableColumns.Length);
                foreach (var val in this.SimpleFiltrableColumns)
                    writer.Write(val);
            }
        }

        public override void Read(BinaryReader reader)
        {
            base.Read(reader);
            
            // Reads in exactly the order Write wrote, right after the base part.
            this.SelectWsldName = reader.ReadString();
            this.UpdateWsldName = reader.ReadString();
            this.InsertWsldName = reader.ReadString();

            var count = reader.ReadInt32();
            // A negative count leaves the property as it was, which is null on an object built by
            // the constructor; a count of 0 yields an empty array.
            if (count >= 0)
            {
                this.PKApiNames = new string[count];
                for (int i = 0; i < count; ++i)
                    this.PKApiNames[i] = reader.ReadString();
            }

            count = reader.ReadInt32();
            if (count >= 0)
            {
                this.FiltrableColumns = new string[count];
                for (int i = 0; i < count; ++i)
                    this.FiltrableColumns[i] = reader.ReadString();
            }

            count = reader.ReadInt32();
            if (count >= 0)
            {
                this.SimpleFiltrableColumns = new string[count];
                for (int i = 0; i < count; ++i)
                    this.SimpleFiltrableColumns[i] = reader.ReadString();
            }
        }
    }
}

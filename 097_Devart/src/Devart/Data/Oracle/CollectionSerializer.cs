namespace Devart.Data.Oracle
{
    /// <summary>
    /// Serialises collection values as an image: a header, the element count, then each element, or
    /// 255 for a null one.
    /// </summary>
    internal class CollectionSerializer : ValueSerializer
    {
        public CollectionSerializer(OracleConnection connection, CachedStatement statement) : base(connection, statement)
        {
        }

        protected override void WriteValue(object value)
        {
            var array = this.ToArray(value);
            var start = (int) writer.GetPosition();
            this.WriteCount(array.Count);
            for (var i = 0; i < array.Count; i++)
            {
                if (array[i] == null || array[i] == (object) System.DBNull.Value)
                {
                    writer.WriteByte((byte) 255);
                }
                else
                {
                    this.WriteTyped(array[i], array.MetaData.dde);
                }
            }
            // The total size is patched into the header two bytes after the start once all
            // elements are written.
            WriteLengthFixup(start + 2, (int) writer.GetPosition() - start);
        }

        protected override object ReadValue()
        {
            OracleArray array;
            if (descriptor.e().g() == OracleDbType.Array)
            {
                array = new OracleArray(descriptor.e());
            }
            else
            {
                array = new OracleNestedTable(descriptor.e());
            }
            if (this.ReadCollectionHeader())
            {
                this.ReadElements(array);
            }
            return array;
        }

        /// <summary>
        /// Flag 8 marks a collection with elements and flag 16 an empty one; neither means the
        /// image is not a collection.
        /// </summary>
        private bool ReadCollectionHeader()
        {
            var flags = reader.ReadByte();
            bool hasElements;
            if ((flags & 8) != 0)
            {
                hasElements = true;
            }
            else if ((flags & 16) != 0)
            {
                hasElements = false;
            }
            else
            {
                throw new OracleException(17001, "Image is not a collection image");
            }
            reader.ReadByte();
            ReadLength();
            var size = ReadLength();
            reader.ReadByte();
            // Skips the rest of the header; size counts the byte already read.
            reader.ReadBytes(size - 1);
            return hasElements;
        }

        private void ReadElements(OracleArray array)
        {
            reader.ReadByte();
            int count = this.ReadLength();
            var attribute = array.MetaData.dde;
            for (var i = 0; i < count; i++)
            {
                var element = base.ReadTyped(attribute);
                array.Add(element);
            }
        }

        private OracleArray ToArray(object value)
        {
            if (value is OracleArray)
            {
                return (OracleArray) value;
            }
#if OCI // an OCI mode collection (its layer is in no file; nothing opens that mode)
            return (OracleArray) (object) ((IConnectionBound) value).a(context).b();
#else
            return (OracleArray) value;
#endif
        }

        private void WriteCount(int count)
        {
            this.WriteCollectionHeader(246, count);
        }

        private void WriteCollectionHeader(int marker, int count)
        {
            writer.WriteByte((byte) 136);
            writer.WriteByte((byte) 1);
            this.WriteLength(marker);
            writer.WriteByte((byte) 1);
            writer.WriteByte((byte) 1);
            writer.WriteByte((byte) 0);
            this.WriteLength(count);
        }
    }
}

/*
 * Converts object-type values to and from byte images. Serialize and SerializeTo store the target
 * in writer and call the virtual WriteValue. Deserialize and DeserializeFrom store the source in
 * reader and choose ReadValue or ReadEmpty by the high bit of the first byte, so a subclass can
 * replace either path. Lengths take one byte for 0–245 and otherwise 254 followed by a 32-bit
 * value, with 255 for null; writers reserve the five-byte form and patch it with WriteLengthFixup
 * once the content size is known. Nested object and collection attributes are handled by a further
 * serializer looked up through the descriptor.
 */
using System;

namespace Devart.Data.Oracle
{
    internal class ValueSerializer
    {
        protected CachedStatement descriptor;
        protected OracleConnection context;
        protected ByteWriter writer;
        protected ByteReader reader;
        /// <summary>
        /// Markers used literally below: 255 means null, 254 a five-byte length, 253 a null object,
        /// and 252 a null object at a depth given by the next byte; WriteLength never writes 252 or
        /// 253 as a length byte.
        /// </summary>
        public const byte NullMarker = 255;
        public const byte LongLengthMarker = 254;
        public const byte NullObjectMarker = 253;
        public const byte NestedNullMarker = 252;
        public const byte MaxShortLength = 245;
        public const byte CollectionFlag = 128;
        public const byte ExtendedFlag = 64;
        public const byte InlineFlag = 32;
        public const byte SizedFlag = 16;
        public const byte ChunkedFlag = 8;
        public const byte PresentFlag = 4;
        public const byte ScalarFlag = 2;
        public const byte LengthFlag = 1;
        public const byte ObjectFlag = 64;
        public const byte ArrayFlag = 32;
        public const byte NamedFlag = 16;
        public const byte ReferenceFlag = 8;
        public const byte ImmediateFlag = 1;

        public ValueSerializer(OracleConnection connection, CachedStatement statement)
        {
            context = connection;
            descriptor = statement;
        }

        public byte[] Serialize(object value)
        {
            var target = new ByteWriter();
            this.SerializeTo(value, target);
            return target.ToByteArray();
        }

        public void SerializeTo(object value, ByteWriter target)
        {
            writer = target;
            this.WriteValue(value);
        }

        public object Deserialize(byte[] image)
        {
            // Null or empty images give null without reading anything.
            if (image == null || image.Length == 0)
            {
                return null;
            }
            var source = new ByteReader(image);
            return this.DeserializeFrom(source);
        }

        public object DeserializeFrom(ByteReader source)
        {
            reader = source;
            // The first byte written by WriteBool, either 128 or 132, always has this bit set.
            if ((source.PeekByte() & 128) != 0)
            {
                return this.ReadValue();
            }
            return this.ReadEmpty();
        }

        protected virtual void WriteValue(object value)
        {
            // The opening seven bytes are the WriteBool marker, a 1, and a length written for 246,
            // which takes the five-byte form because it is over 245. The fixup at start + 2
            // replaces exactly those five bytes with the image's full size, counted from start and
            // so including the header.
            var start = (int) writer.GetPosition();
            this.WriteBool(this.HasTypeHeader());
            this.WriteTypeHeader();
            this.WriteObject(this.ToObjectValue(value), 0);
            WriteLengthFixup(start + 2, (int) writer.GetPosition() - start);
        }

        private void WriteTypeHeader()
        {
            if (this.HasTypeHeader())
            {
                // size counts the flags byte, the bytes from f() and the trailing length for g();
                // 16 bytes with g() of 3 give size 18 and flags 1|4|16 = 21, while a g() above 245
                // needs five bytes for its length.
                byte flags = 1;
                var size = 1;
                size += descriptor.f().Length;
                flags |= 4;
                if (descriptor.g() > 1)
                {
                    flags |= 16;
                    if (descriptor.g() > 245)
                    {
                        size += 5;
                    }
                    else
                    {
                        size++;
                    }
                }
                this.WriteLength(size);
                writer.WriteByte(flags);
                writer.WriteBytes(descriptor.f());
                if (descriptor.g() > 1)
                {
                    this.WriteLength(descriptor.g());
                }
            }
        }

        private bool HasTypeHeader()
        {
            // True if h() has bit 64 set, lacks bit 32, or g() exceeds 1. WriteValue records this
            // as 128 when a header follows or 132 when none does, and ReadValue sees 132 through
            // its bit 4 and keeps its own descriptor.
            return (descriptor.h() & 64) != 0 || (descriptor.h() & 32) == 0 || descriptor.g() > 1;
        }

        private void WriteObject(LoaderStringValue value, int depth)
        {
            // The first attribute is special: when it is an object, its fields are written inline
            // with no marker of their own, so a chain of first-attribute objects flattens into one
            // run. A null deep in that chain is written as 252 and the depth. For A whose first
            // object B has a null first object C, WriteObject(A, 0) recurses into B at depth 1 and
            // writes 252, 1, while a null B writes 253.
            var attribute = value.a().e()[0];
            var fieldValue = value.GetField(attribute);
            var index = 0;
            if (attribute.GetDbType() == OracleDbType.Object && !attribute.m)
            {
                index = 1;
                if (fieldValue == null || fieldValue == (object) System.DBNull.Value)
                {
                    if (depth > 0)
                    {
                        writer.WriteByte((byte) 252);
                        writer.WriteByte((byte) depth);
                    }
                    else
                    {
                        writer.WriteByte((byte) 253);
                    }
                }
                else
                {
                    this.WriteObject(this.ToObjectValue(fieldValue), depth + 1);
                }
            }
            // For the remaining attributes, a null object becomes 253 and any other null 255;
            // non-null objects restart at depth 1, so a null first attribute inside one is written
            // as 252, 1.
            for (; index < value.a().e().Count; index++)
            {
                attribute = value.a().e()[index];
                fieldValue = value.GetField(attribute);
                if (fieldValue == null || fieldValue == (object) System.DBNull.Value)
                {
                    if (attribute.GetDbType() == OracleDbType.Object && !attribute.m)
                    {
                        writer.WriteByte((byte) 253);
                    }
                    else
                    {
                        writer.WriteByte((byte) 255);
                    }
                }
                else if (attribute.GetDbType() == OracleDbType.Object && !attribute.m)
                {
                    this.WriteObject(this.ToObjectValue(fieldValue), 1);
                }
                else
                {
                    this.WriteTyped(fieldValue, attribute);
                }
            }
        }

        protected void WriteTyped(object value, ObjectAttribute attribute)
        {
            // For codes 112–114 and 110, and for 58 only with the two wrapper classes, the value
            // is replaced by what its wrapper returns after a or b is called with the connection;
            // code 111 and unlisted codes keep the value as given.
            var typeCode = attribute.Ordinal;
            switch (typeCode)
            {
                case 112:
                case 113:
                case 114:
                {
                    var lob = (OracleLobValue) value;
                    lob.a(context);
                    value = lob.u();
                    break;
                }
                case 110:
                {
                    var handle = (RefAttributeValue) value;
                    handle.b(context);
                    value = handle.g();
                    break;
                }
                case 58:
                    if (value is XmlAttributeValue)
                    {
                        var xml = (XmlAttributeValue) value;
                        xml.a(context);
                        value = xml.c();
                    }
                    else if (value is AnyDataAttributeValue)
                    {
                        var anyData = (AnyDataAttributeValue) value;
                        anyData.a(context);
                        value = anyData.d();
                    }
                    break;
                case 111:
                    break;
            }
            typeCode = attribute.Ordinal;
            if (typeCode == 58 || typeCode == 108 || typeCode == 247 || typeCode == 248)
            {
                var nested = ((CachedStatement) ((ConnectionContext2) descriptor.d()).a(attribute.GetObjectType())).a(context);
                // WriteLength(246) reserves the five-byte form and start is taken after it, so the
                // fixup at start - 5 patches that slot with the nested image's size alone;
                // ReadTyped reads it back with ReadLength before handing the reader to the nested
                // serializer.
                this.WriteLength(246);
                var start = (int) writer.GetPosition();
                nested.SerializeTo(value, writer);
                WriteLengthFixup(start - 5, (int) writer.GetPosition() - start);
                return;
            }
            var bytes = OracleBinaryConverter.SerializeValue(value, attribute.Ordinal, attribute.Context.f() == 2, descriptor.d());
            this.WriteLength(bytes.Length);
            writer.WriteBytes(bytes);
        }

        protected virtual object ReadEmpty()
        {
            return null;
        }

        protected virtual object ReadValue()
        {
            // The marker byte, the following byte and the length from WriteValue's opening are
            // read past; the length is not checked, and attributes are read one by one until the
            // type's list ends.
            var flags = reader.ReadByte();
            reader.ReadByte();
            ReadLength();
            CachedStatement statement;
            if ((flags & 4) == 0)
            {
                statement = ReadDescriptor();
            }
            else
            {
                statement = descriptor;
            }
            var typeInfo = statement.e();
            var result = new LoaderStringValue(typeInfo);
            foreach (ObjectAttribute attribute in typeInfo.e())
            {
                result.SetAt(attribute, this.ReadTyped(attribute));
            }
            return result;
        }

        protected CachedStatement ReadDescriptor()
        {
            // size covers the header after its length bytes. A flags byte whose bits 4 and 8 read
            // as 4, as WriteTypeHeader's 1|4|16 does, is followed by a 16-byte id passed to
            // descriptor.d().a; otherwise the whole header is skipped and the current descriptor
            // is kept.
            var size = ReadLength();
            var start = reader.GetPosition();
            if ((reader.ReadByte() & 12) == 4)
            {
                var id = reader.ReadBytes(16);
                return descriptor.d().a(id);
            }
            reader.SetPosition(start + size);
            return descriptor;
        }

        protected object ReadTyped(ObjectAttribute attribute)
        {
            if (attribute.GetDbType() == OracleDbType.Object && !attribute.m)
            {
                return this.ReadStructure(attribute.GetObjectType());
            }
            var typeCode = attribute.Ordinal;
            object value;
            if (typeCode == 58 || typeCode == 108 || typeCode == 247 || typeCode == 248)
            {
                // A 255 length byte means a null nested value; any other length is read past, and
                // the nested serializer parses the image that follows.
                if (ReadLength() == -1)
                {
                    return null;
                }
                value = ((CachedStatement) ((ConnectionContext2) descriptor.d()).a(attribute.GetObjectType())).a(context).DeserializeFrom(reader);
            }
            else
            {
                var bytes = ReadBytes();
                if (bytes == null)
                {
                    return null;
                }
                value = OracleBinaryConverter.DeserializeValue(bytes, attribute.Ordinal, attribute.Context.f() == 2, descriptor.d());
            }
            typeCode = attribute.Ordinal;
            switch (typeCode)
            {
                case 96:
                    // Code 96 values lose their trailing whitespace.
                    return ((string) value).TrimEnd();
                case 112:
                case 113:
                case 114:
                    // Codes 112–114, 110 and 58 wrap the converted value in the same classes that
                    // WriteTyped unwraps.
                    return new OracleLobValue(context, null, 0, (ConvertedValue) value, attribute.g);
                case 110:
                    return new RefAttributeValue((LobHandle) value, attribute.GetObjectType(), context);
                case 58:
                    if (value is OracleXmlValue)
                    {
                        return new XmlAttributeValue((OracleXmlValue) value, context);
                    }
                    if (value is AnyDataValueBase)
                    {
                        return new AnyDataAttributeValue((AnyDataValueBase) value, context);
                    }
                    return value;
                case 111:
                default:
                    return value;
            }
        }

        protected LoaderStringValue ReadStructure(OracleTypeInfo typeInfo)
        {
            // 253 means a null object and 252 a null found depth levels down the first-attribute
            // chain; any other byte belongs to the first attribute and is rewound by
            // ReadNestedStructure.
            byte marker = reader.ReadByte();
            if (marker == 253)
            {
                return null;
            }
            byte depth = 0;
            if (marker == 252)
            {
                depth = reader.ReadByte();
            }
            return this.ReadNestedStructure(typeInfo, marker, depth);
        }

        private LoaderStringValue ReadNestedStructure(OracleTypeInfo typeInfo, byte marker, byte depth)
        {
            var result = new LoaderStringValue(typeInfo);
            var attribute = typeInfo.e()[0];
            object value = null;
            if (marker == 252)
            {
                // Each level takes one from depth until it reaches 1, where the first attribute
                // itself is null. For 252, 2 the first attribute's object is built with its own
                // first attribute null, then the remaining attributes of both levels are read in
                // order.
                if (depth == 1)
                {
                    value = null;
                }
                else
                {
                    value = this.ReadNestedStructure(attribute.GetObjectType(), marker, (byte) (depth - 1));
                }
            }
            else if (marker == 255)
            {
                value = null;
            }
            else
            {
                // Steps back one byte so the first attribute's value is read from its own leading
                // byte.
                reader.SetPosition(reader.GetPosition() - 1);
                value = this.ReadTyped(attribute);
            }
            result.SetAt(attribute, value);
            for (var i = 1; i < typeInfo.e().Count; i++)
            {
                attribute = typeInfo.e()[i];
                result.SetAt(attribute, this.ReadTyped(attribute));
            }
            return result;
        }

        private LoaderStringValue ToObjectValue(object value)
        {
            // Values arrive as LoaderStringValue, OracleRecordWrapper, or anything implementing
            // ICustomObjectType; the last two are turned into a record through AsRecord.
            if (value is LoaderStringValue)
            {
                return (LoaderStringValue) value;
            }
            OracleRecordWrapper record;
            if (value is OracleRecordWrapper)
            {
                record = (OracleRecordWrapper) value;
            }
            else
            {
                record = ((ICustomObjectType) value).a(context);
            }
            return (LoaderStringValue) (object) record.AsRecord();
        }

        protected void WriteLengthFixup(int offset, int size)
        {
            // Always writes five bytes, 254 and the 32-bit size, over the slot at offset and then
            // returns to the end, so the slot must have been reserved in the five-byte form.
            var current = writer.GetPosition();
            writer.SetPosition((long) offset);
            writer.WriteByte((byte) 254);
            writer.WriteInt32(size);
            writer.SetPosition(current);
        }

        protected void WriteBool(bool value)
        {
            this.WriteNumberedBool(246, value);
        }

        protected void WriteNumberedBool(int number, bool value)
        {
            if (value)
            {
                writer.WriteByte((byte) 128);
            }
            else
            {
                writer.WriteByte((byte) 132);
            }
            writer.WriteByte((byte) 1);
            this.WriteLength(number);
        }

        protected void WriteLength(int size)
        {
            // 245 fits in one byte, while 246 becomes 254 followed by the 32-bit value, five bytes
            // in all.
            if (size <= 245)
            {
                writer.WriteByte((byte) size);
                return;
            }
            writer.WriteByte((byte) 254);
            writer.WriteInt32(size);
        }

        protected int ReadLength()
        {
            int size = reader.ReadByte();
            // Any first byte from 246 to 254 leads to a 32-bit length, and 255 gives -1 for null.
            if (size > 245)
            {
                if (size == 255)
                {
                    return -1;
                }
                return reader.ReadInt32();
            }
            return size;
        }

        protected byte[] ReadBytes()
        {
            // Follows the same length rules as ReadLength, but returns null for 255 instead of -1.
            int size = reader.ReadByte();
            if (size == 255)
            {
                return null;
            }
            if (size > 245)
            {
                size = reader.ReadInt32();
            }
            return reader.ReadBytes(size);
        }
    }
}

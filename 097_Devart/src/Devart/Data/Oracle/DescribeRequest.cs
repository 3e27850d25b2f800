/*
 * Describes a named database object and parses the nested description the server returns.
 * WriteRequest sends the object name and a type byte with function code 119. ReadResponse reads
 * code-8 replies until a code-4 status and keeps the described item that Column returns. Each item
 * starts with a kind code that selects one of eleven readers. Each reader walks a fixed field
 * layout, keeps a few names and sizes, skips the rest, and reads extra fields from server versions
 * 9000, 10000 and 11000. Lists nest through ReadOptionalList and ReadList, which call back into
 * ReadOptionalColumn, so a description can be nested to any depth.
 */
using System;
using System.Data;
using System.Data.Common;

namespace Devart.Data.Oracle{
    internal class DescribeRequest : RequestMessage {
        private string objectName;
        private byte objectType;
        /// <summary>
        /// Holds the last item read from a code-8 reply; it stays null until one arrives, or when
        /// no reply carries an item.
        /// </summary>
        private ColumnInfo column;
        public DescribeRequest(string objectName, byte objectType, ConnectionContext context) : base(context) {
            base.SetFunctionCode(119);
            this.objectName = objectName;
            this.objectType = objectType;
        }

        /// <summary>
        /// The name is announced as a pointer and a length first, then come the type byte and the
        /// fixed words, and the name bytes go last. An empty name is sent as a null pointer with
        /// length 0.
        /// </summary>
        public override void WriteRequest(){
            base.WriteRequest();
            byte[] nameBytes = this.Context.GetEncoding().GetBytes(this.objectName);
            if (nameBytes == null || nameBytes.Length == 0){
                this.PacketWriter.WriteNullPointer();
                this.PacketWriter.WriteSB4(0);
            }else{
                this.PacketWriter.WritePointer();
                this.PacketWriter.WriteSB4(nameBytes.Length);
            }
            this.PacketWriter.WriteUB1(this.objectType);
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteSB4(0);
            this.PacketWriter.WriteUB4(2);
            this.PacketWriter.WriteBytes(nameBytes);
        }

        public override void ReadResponse(){
            // Only code 4 ends the loop, so every code-8 reply before it is read, and a later item
            // replaces an earlier one in column.
            while (true){
                byte code = this.PacketReader.ReadCode();
                switch (code){
                    case 4:
                        new ExecuteResponse(this.Context).Read();
                        return;
                    case 8:
                        this.PacketReader.ReadUB1();
                        // A positive count means an optional item follows; zero or less leaves
                        // column unchanged.
                        if (this.PacketReader.ReadSB2() > 0){
                            this.column = this.ReadOptionalColumn();
                        }
                        break;
                    default:
                        NetProtocol.ThrowUnknownError(1);
                        break;
                }
            }
        }

        /// <summary>
        /// A 16-bit presence word: 0 means no item, 1 means an item follows, and any other value
        /// raises error 1. ReadList relies on the 0 case to find the end of its items.
        /// </summary>
        private ColumnInfo ReadOptionalColumn(){
            switch (this.PacketReader.ReadUB2()){
                case 0:
                    return null;
                case 1:
                    return this.ReadColumn();
            }
            NetProtocol.ThrowUnknownError(1);
            return null;
        }

        /// <summary>
        /// Reads the header shared by every item: a skipped byte, the kind code, a skipped
        /// length-prefixed field and the flags word. It then hands the rest to the reader for that
        /// kind; an unknown kind raises error 301.
        /// </summary>
        private ColumnInfo ReadColumn(){
            ColumnInfo info = new ColumnInfo();
            this.PacketReader.ReadUB1();
            // DataType holds the item's kind and is the switch value below.
            info.DataType = this.PacketReader.ReadUB1();
            this.PacketReader.ReadLengthBytes();
            // Flags matters to ReadProcedure and ReadFunction, which read a shorter layout when it
            // is non-zero.
            info.Flags = this.PacketReader.ReadUB2();
            // Each reader takes the item by ref but only sets its fields and never replaces the
            // object, so the caller keeps the same instance.
            switch (info.DataType){
                case 0:
                    this.ReadUnknown(ref info);
                    break;
                case 1:
                    this.ReadTable(ref info);
                    break;
                case 2:
                    this.ReadView(ref info);
                    break;
                case 3:
                    this.ReadProcedure(ref info);
                    break;
                case 4:
                    this.ReadFunction(ref info);
                    break;
                case 5:
                    this.ReadPackage(ref info);
                    break;
                case 6:
                    this.ReadType(ref info);
                    break;
                case 7:
                    this.ReadSynonym(ref info);
                    break;
                case 8:
                    this.ReadSequence(ref info);
                    break;
                case 9:
                    this.ReadColumnDetails(ref info);
                    break;
                case 10:
                    this.ReadArgument(ref info);
                    break;
                default:
                    NetProtocol.ThrowUnknownError(301);
                    break;
            }
            return info;
        }

        /// <summary>
        /// Uses the same presence word as ReadOptionalColumn, but for a list object.
        /// </summary>
        private ColumnSet ReadOptionalList(){
            switch (this.PacketReader.ReadUB2()){
                case 0:
                    return null;
                case 1:
                    return this.ReadListObject();
            }
            NetProtocol.ThrowUnknownError(1);
            return null;
        }

        /// <summary>
        /// The list header has the same shape as the item header; its kind byte must be 11, or
        /// error 301 is raised.
        /// </summary>
        private ColumnSet ReadListObject(){
            ColumnSet set = new ColumnSet();
            this.PacketReader.ReadUB1();
            byte kind = this.PacketReader.ReadUB1();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadUB2();
            if (kind == 11){
                // ReadList fills this same set, so the returned object holds the items.
                this.ReadList(ref set);
            }else{
                NetProtocol.ThrowUnknownError(301);
            }
            return set;
        }

        /// <summary>
        /// Kind 0 carries nothing the caller keeps: 18 units are skipped, plus 6 more from server
        /// version 10000, so 24 in total on such a server.
        /// </summary>
        private void ReadUnknown(ref ColumnInfo info){
            this.PacketReader.Skip(18);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
        }

        /// <summary>
        /// Each read and skip here consumes one field of the table layout in order. Adding,
        /// dropping or reordering one shifts every later field and the rest of the reply.
        /// </summary>
        private void ReadTable(ref ColumnInfo info){
            // ReadLengthBytes gives null for an absent field, which is stored as an empty string;
            // present bytes are decoded with the connection encoding.
            byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
            if (schemaBytes != null){
                info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
            }else{
                info.SchemaName = "";
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(3);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB4();
            // RawValue keeps the length-prefixed bytes exactly as received, undecoded.
            info.RawValue = this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadUB2();
            // A non-zero byte announces an optional nested list of items, which is read
            // recursively.
            if (this.PacketReader.ReadUB1() != 0){
                info.NestedType = this.ReadOptionalList();
            }
            this.PacketReader.Skip(11);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(4);
            this.PacketReader.ReadUB2();
            byte[] ownerBytes = this.PacketReader.ReadLengthBytes();
            if (ownerBytes != null){
                info.OwnerName = this.Context.GetEncoding().GetString(ownerBytes, 0, ownerBytes.Length);
            }else{
                info.OwnerName = "";
            }
            byte[] objectBytes = this.PacketReader.ReadLengthBytes();
            if (objectBytes != null){
                info.ObjectName = this.Context.GetEncoding().GetString(objectBytes, 0, objectBytes.Length);
            }else{
                info.ObjectName = "";
            }
            this.PacketReader.ReadUB1();
            byte[] columnBytes = this.PacketReader.ReadLengthBytes();
            if (columnBytes != null){
                info.ColumnName = this.Context.GetEncoding().GetString(columnBytes, 0, columnBytes.Length);
            }else{
                info.ColumnName = "";
            }
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.Skip(5);
            // The tail depends on the server version. Below 9000 only the first 5 units are
            // skipped. A 10200 server skips 5, then 4, then 9, and stops there. From 11000 one
            // more byte is read.
            if (this.Context.ServerVersion() >= 9000){
                this.PacketReader.Skip(4);
                if (this.Context.ServerVersion() >= 10000){
                    this.PacketReader.Skip(9);
                    if (this.Context.ServerVersion() >= 11000){
                        this.PacketReader.ReadUB1();
                    }
                }
            }
        }

        /// <summary>
        /// The view layout keeps only the schema and type names and an optional nested list; every
        /// other field is consumed and dropped.
        /// </summary>
        private void ReadView(ref ColumnInfo info){
            byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
            if (schemaBytes != null){
                info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
            }else{
                info.SchemaName = "";
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(4);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB4();
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            if (this.PacketReader.ReadUB1() != 0){
                info.NestedType = this.ReadOptionalList();
            }
            this.PacketReader.Skip(11);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
            this.PacketReader.ReadUB2();
            this.PacketReader.Skip(13);
            if (this.Context.ServerVersion() >= 9000){
                this.PacketReader.Skip(4);
                if (this.Context.ServerVersion() >= 10000){
                    this.PacketReader.Skip(6);
                    if (this.Context.ServerVersion() >= 11000){
                        this.PacketReader.ReadUB1();
                    }
                }
            }
        }

        /// <summary>
        /// With a non-zero Flags, the schema name is replaced by an 11-unit skip and the block
        /// after the 32-bit word is not read, so SchemaName stays null.
        /// </summary>
        private void ReadProcedure(ref ColumnInfo info){
            if (info.Flags > 0){
                this.PacketReader.Skip(11);
            }else{
                byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
                if (schemaBytes != null){
                    info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
                }else{
                    info.SchemaName = "";
                }
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            if (info.Flags == 0){
                this.PacketReader.Skip(5);
                this.PacketReader.ReadUB2();
                this.PacketReader.ReadUB1();
                this.PacketReader.Skip(2);
            }
            this.PacketReader.ReadUB2();
            if (this.PacketReader.ReadUB1() != 0){
                info.NestedType = this.ReadOptionalList();
            }
            this.PacketReader.Skip(20);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(12);
            }
        }

        /// <summary>
        /// Has the same shape as ReadProcedure, with one more unit in each flag-dependent skip (12
        /// and 6) and one fewer in the tail (19).
        /// </summary>
        private void ReadFunction(ref ColumnInfo info){
            if (info.Flags > 0){
                this.PacketReader.Skip(12);
            }else{
                byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
                if (schemaBytes != null){
                    info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
                }else{
                    info.SchemaName = "";
                }
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            if (info.Flags == 0){
                this.PacketReader.Skip(6);
                this.PacketReader.ReadUB2();
                this.PacketReader.ReadUB1();
                this.PacketReader.Skip(2);
            }
            this.PacketReader.ReadUB2();
            if (this.PacketReader.ReadUB1() != 0){
                info.NestedType = this.ReadOptionalList();
            }
            this.PacketReader.Skip(19);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(12);
            }
        }

        /// <summary>
        /// The package layout keeps the schema name, the type name and an optional nested list; the
        /// rest is consumed.
        /// </summary>
        private void ReadPackage(ref ColumnInfo info){
            byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
            if (schemaBytes != null){
                info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
            }else{
                info.SchemaName = "";
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(7);
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            if (this.PacketReader.ReadUB1() != 0){
                info.NestedType = this.ReadOptionalList();
            }
            this.PacketReader.Skip(18);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(12);
            }
        }

        /// <summary>
        /// The type layout keeps the schema name, the type name and RawValue, and it has no nested
        /// list.
        /// </summary>
        private void ReadType(ref ColumnInfo info){
            byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
            if (schemaBytes != null){
                info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
            }else{
                info.SchemaName = "";
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(12);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB2();
            info.RawValue = this.PacketReader.ReadLengthBytes();
            this.PacketReader.Skip(8);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
        }

        /// <summary>
        /// The synonym layout keeps the schema and type names plus an owner name and an object
        /// name.
        /// </summary>
        private void ReadSynonym(ref ColumnInfo info){
            byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
            if (schemaBytes != null){
                info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
            }else{
                info.SchemaName = "";
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(8);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB4();
            byte[] ownerBytes = this.PacketReader.ReadLengthBytes();
            if (ownerBytes != null){
                info.OwnerName = this.Context.GetEncoding().GetString(ownerBytes, 0, ownerBytes.Length);
            }else{
                info.OwnerName = "";
            }
            byte[] objectBytes = this.PacketReader.ReadLengthBytes();
            if (objectBytes != null){
                info.ObjectName = this.Context.GetEncoding().GetString(objectBytes, 0, objectBytes.Length);
            }else{
                info.ObjectName = "";
            }
            this.PacketReader.Skip(7);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
        }

        /// <summary>
        /// The sequence layout keeps only the schema and type names; the four length-prefixed
        /// fields in the middle are read and dropped.
        /// </summary>
        private void ReadSequence(ref ColumnInfo info){
            byte[] schemaBytes = this.PacketReader.ReadLengthBytes();
            if (schemaBytes != null){
                info.SchemaName = this.Context.GetEncoding().GetString(schemaBytes, 0, schemaBytes.Length);
            }else{
                info.SchemaName = "";
            }
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(11);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB4();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB4();
            this.PacketReader.Skip(3);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
        }

        /// <summary>
        /// The column layout keeps size, scale, type name, charset form, precision, owner and
        /// object names, RawValue, charset id, nullability and column name; SchemaName is not set.
        /// </summary>
        private void ReadColumnDetails(ref ColumnInfo info){
            this.PacketReader.Skip(12);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            info.MaxSize = this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB1();
            info.Scale = this.PacketReader.ReadUB1();
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            // A one-byte value is widened into the 16-bit field.
            info.CharsetForm = this.PacketReader.ReadUB1();
            info.Precision = this.PacketReader.ReadSB2();
            this.PacketReader.ReadUB1();
            byte[] ownerBytes = this.PacketReader.ReadLengthBytes();
            if (ownerBytes != null){
                info.OwnerName = this.Context.GetEncoding().GetString(ownerBytes, 0, ownerBytes.Length);
            }else{
                info.OwnerName = "";
            }
            byte[] objectBytes = this.PacketReader.ReadLengthBytes();
            if (objectBytes != null){
                info.ObjectName = this.Context.GetEncoding().GetString(objectBytes, 0, objectBytes.Length);
            }else{
                info.ObjectName = "";
            }
            info.RawValue = this.PacketReader.ReadLengthBytes();
            info.CharsetId = this.PacketReader.ReadUB2();
            info.Nullable = this.PacketReader.ReadUB1();
            byte[] columnBytes = this.PacketReader.ReadLengthBytes();
            if (columnBytes != null){
                info.ColumnName = this.Context.GetEncoding().GetString(columnBytes, 0, columnBytes.Length);
            }else{
                info.ColumnName = "";
            }
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadUB2();
            // The tail grows with the server version: 4 more units from 9000, 7 more from 10000,
            // and one more byte from 11000.
            if (this.Context.ServerVersion() >= 9000){
                this.PacketReader.Skip(4);
                if (this.Context.ServerVersion() >= 10000){
                    this.PacketReader.Skip(7);
                    if (this.Context.ServerVersion() >= 11000){
                        this.PacketReader.ReadUB1();
                    }
                }
            }
        }

        /// <summary>
        /// The argument layout adds character-semantics and Unicode bytes to the column fields and
        /// may carry a nested list.
        /// </summary>
        private void ReadArgument(ref ColumnInfo info){
            this.PacketReader.Skip(13);
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB2();
            info.MaxSize = this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB1();
            info.Scale = this.PacketReader.ReadUB1();
            byte[] typeBytes = this.PacketReader.ReadLengthBytes();
            if (typeBytes != null){
                info.TypeName = this.Context.GetEncoding().GetString(typeBytes, 0, typeBytes.Length);
            }else{
                info.TypeName = "";
            }
            info.CharsetForm = this.PacketReader.ReadUB1();
            info.Precision = this.PacketReader.ReadSB2();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB1();
            info.IsCharSemantic = this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB1();
            info.IsUnicode = this.PacketReader.ReadUB1();
            info.CharsetId = this.PacketReader.ReadUB2();
            info.Nullable = this.PacketReader.ReadUB1();
            byte[] ownerBytes = this.PacketReader.ReadLengthBytes();
            if (ownerBytes != null){
                info.OwnerName = this.Context.GetEncoding().GetString(ownerBytes, 0, ownerBytes.Length);
            }else{
                info.OwnerName = "";
            }
            byte[] objectBytes = this.PacketReader.ReadLengthBytes();
            if (objectBytes != null){
                info.ObjectName = this.Context.GetEncoding().GetString(objectBytes, 0, objectBytes.Length);
            }else{
                info.ObjectName = "";
            }
            byte[] columnBytes = this.PacketReader.ReadLengthBytes();
            if (columnBytes != null){
                info.ColumnName = this.Context.GetEncoding().GetString(columnBytes, 0, columnBytes.Length);
            }else{
                info.ColumnName = "";
            }
            this.PacketReader.ReadUB1();
            this.PacketReader.ReadLengthBytes();
            this.PacketReader.ReadUB2();
            // The 12-unit skip (18 from version 10000) after the nested list happens only when the
            // list is present; the final 3 units (9 from version 10000) are consumed in both
            // cases.
            if (this.PacketReader.ReadUB1() != 0){
                info.NestedType = this.ReadOptionalList();
                this.PacketReader.Skip(12);
                if (this.Context.ServerVersion() >= 10000){
                    this.PacketReader.Skip(6);
                }
            }
            this.PacketReader.Skip(3);
            if (this.Context.ServerVersion() >= 10000){
                this.PacketReader.Skip(6);
            }
        }

        /// <summary>
        /// After the list header, items are read until a presence word of 0. Each item may hold
        /// lists of its own, so the recursion ends only when every nested list reaches its 0 word.
        /// </summary>
        private void ReadList(ref ColumnSet set){
            this.PacketReader.Skip(8);
            set.Version = this.PacketReader.ReadUB1();
            this.PacketReader.ReadUB2();
            this.PacketReader.ReadUB1();
            while (true){
                ColumnInfo info = this.ReadOptionalColumn();
                if (info == null){
                    break;
                }
                set.Columns.Add(info);
            }
        }

        /// <summary>
        /// Returns null until a reply has been read, or when no item was described.
        /// </summary>
        [System.Runtime.CompilerServices.SpecialName()]
        public ColumnInfo Column(){
            return this.column;
        }
    }
}

/*
 * Builds the in-memory shape of a named database object or collection type. The constructor calls
 * sys.dbms_pickler.get_type_shape to get the type's OID, its version and a binary shape
 * descriptor, which DecodeShape parses into attributes, a type code and flag bits. It then looks
 * the OID up in SYS.ALL_TYPES to learn the owner and name stored on the server, and registers the
 * info again if they differ. For an info with no OID yet, it also fills attribute names from
 * SYS.ALL_TYPE_ATTRS, or the element type from SYS.ALL_COLL_TYPES. Callers read the version, flags
 * and OID through accessors, and CreateValueReader picks a serializer by type code.
 */
using System;
using System.Data;
using System.Collections;
using System.Text;
using Devart.Common;

namespace Devart.Data.Oracle
{
  /// <summary>
  /// Used to convert .Net type to and from Oracle Object types.
  /// </summary>

  internal class TypeShapeLoader : CachedStatement
  {
    private const int FlagInitial = 1;
    private const int FlagReserved = 2;

    private OracleSession connection;
    private OracleTypeInfo typeInfo;
    private int typeVersion;
    private byte[] typeOid;
    /// <summary>
    /// Bit set built up during decoding. It starts at 1. Decoding adds 16 for final, 32 for
    /// instantiable, 64 when the byte after the association flags is not 1, and 128 when the
    /// header's marker byte is 0xff.
    /// </summary>
    private int flags;

    private const byte LengthLimit = 250;
    private const byte LengthEscape = 251;
    private const byte CursorTypeCode = 102;
    private const byte OpaqueTypeCode = 58;

    internal TypeShapeLoader(OracleTypeInfo info, OracleSession conn)
      : base(info, conn)
    {
      connection = conn;
      flags = FlagInitial;
      typeInfo = info;

      // Must run first: it sets typeOid, which ResolveTypeName needs, and it decodes the attribute
      // list that the later steps count on.
      fetch_object_info();

      string owner;
      string name;

      ResolveTypeName(typeOid, conn, out owner, out name);

      // The stored owner and name can differ from the ones requested. In that case the info takes
      // the stored ones and is registered again under them.
      if (owner != info.Schema || name != info.TypeName)
      {
        info.Schema = owner;
        info.TypeName = name;
        OracleTypeInfo.Register(info);
      }

      // Only an info without an OID gets these extra lookups. This matches DecodeShape, which
      // decodes attributes only while Oid is still null.
      if (info.Oid == null)
      {
        info.Oid = typeOid;

        if (info.GetDbType() == OracleDbType.Object)
        {
          // The attribute count comes from DecodeShape. A shape that DecodeShape turned into type
          // code 58 has an empty attribute list, so it skips this query.
          if (info.Attributes.Count > 0)
            fetch_Attributes();

          // Code 58 types are told apart only by their stored schema and name. SYS.XMLTYPE and
          // SYS.ANYDATA get their own DbType; any other type keeps the one set earlier.
          if (info.TypeCode == 58)
          {
            if (info.TypeName == "XMLTYPE" && info.Schema == "SYS")
              info.DbType = OracleDbType.Xml;
            else if (info.TypeName == "ANYDATA" && info.Schema == "SYS")
              info.DbType = OracleDbType.AnyData;
          }
        }
        else
        {
          // For a non-object type, only an element whose DbType is Array, Object or Table needs
          // its owner and name looked up in the dictionary.
          switch (info.ElementType.DbType)
          {
          case OracleDbType.Array:
          case OracleDbType.Object:
          case OracleDbType.Table:
            fetch_Parent();
            break;
          }
        }
      }
    }

    #region Fetch primary information

    /// <summary>
    /// Calls the pickler through one PL/SQL block whose seven binds share one 1024-byte buffer,
    /// each bind a 2-byte indicator followed by its value. The value offsets are: return value at
    /// 2, schema at 8, name at 74, OID at 140 and version at 158. The two RAW outputs have no
    /// indicator and are bound through chunks instead.
    /// </summary>
    private void fetch_object_info()
    {
      using (OracleStatement cm = new OracleStatement(connection))
      {
        cm.Prepare("begin :1 := sys.dbms_pickler.get_type_shape(:2,:3,:4,:5,:6,:7); end;");

        ColumnInfo2[] cg = new ColumnInfo2[7];
        byte[] data = new byte[1024];
        Hashtable dic = new Hashtable();

        LobChunk str16_input = new LobChunk(false);
        LobChunk str_16_output = new LobChunk(false);

        int index = 0;

        // ReturnValue NUMERIC
        cg[0].ParameterName = "1";
        cg[0].TypeCode = 3;
        cg[0].IndicatorOffset = index;
        index += 2;
        cg[0].ValueOffset = index;
        cg[0].BufferSize = 4;
        index += cg[0].BufferSize;

        // Schema VARCHAR2
        cg[1].ParameterName = "2";
        cg[1].TypeCode = 5;
        cg[1].IndicatorOffset = index;
        index += 2;
        cg[1].ValueOffset = index;
        cg[1].BufferSize = 64;
        cg[1].MaxLength = 64;
        // dic maps a value offset to the string bound there as input.
        dic[index] = typeInfo.GetSchema();
        index += cg[1].BufferSize;

        // Type name VARCHAR2
        cg[2].ParameterName = "3";
        cg[2].TypeCode = 5;
        cg[2].IndicatorOffset = index;
        index += 2;
        cg[2].ValueOffset = index;
        cg[2].BufferSize = 64;
        cg[2].MaxLength = 64;
        dic[index] = typeInfo.GetName();
        index += cg[2].BufferSize;

        // OID RAW(16)

        cg[3].ParameterName = "4";
        cg[3].TypeCode = 23;
        cg[3].IndicatorOffset = index;
        // Only this bind starts with both indicator bytes set to 0xFF; the other binds keep the
        // zeros of the new array.
        data[index] = 255;
        data[index + 1] = 255;
        index += 2;
        cg[3].ValueOffset = index;
        cg[3].BufferSize = 16;
        index += cg[3].BufferSize;

        // Version NUMERIC
        cg[4].ParameterName = "5";
        cg[4].TypeCode = 3;
        cg[4].IndicatorOffset = index;
        index += 2;
        cg[4].ValueOffset = index;
        cg[4].BufferSize = 4;
        index += cg[4].BufferSize;

        // type_code RAW(32767)

        cg[5].ParameterName = "6";
        cg[5].TypeCode = 24;
        cg[5].IndicatorOffset = -1;
        cg[5].ValueOffset = index;
        // Bound through BindLob with its own chunk, so the shape bytes are later taken from the
        // chunk rather than from data.
        cg[5].BufferSize = Int32.MaxValue;
        cg[5].Converter = new ColumnInfo2.BindConverter(OracleParameter.BindLob);
        cg[5].Chunk = str16_input;

        // attribute_info RAW(32767)

        cg[6].ParameterName = "7";
        cg[6].TypeCode = 24;
        cg[6].IndicatorOffset = -1;
        cg[6].ValueOffset = index;
        cg[6].BufferSize = Int32.MaxValue;
        cg[6].Converter = new ColumnInfo2.BindConverter(OracleParameter.BindLob);
        cg[6].Chunk = str_16_output;

        cm.BindParameters(cg, data, dic);
        cm.Execute(1, BindTarget.ItemParams);

        // A nonzero return value is reported as error 4043, naming the full type name.
        if (EndianBitConverter.ToInt32(data, cg[0].ValueOffset) != 0)
          throw new OracleException(4043, String.Format(ResourceLookup.GetString("ObjectDoesNotExist"), typeInfo.GetFullName()));

        typeOid = new byte[16];
        Array.Copy(data, cg[3].ValueOffset, typeOid, 0, typeOid.Length);

        typeVersion = EndianBitConverter.ToInt32(data, cg[4].ValueOffset);

        // The shape descriptor is read from the chunk bound to :6.
        byte[] extra = str16_input.GetBytes();

        DecodeShape(extra);
      }
    }

    #endregion

    #region Fetch Attributes

    /// <summary>
    /// Queries with the type's owner and name, then fetches all rows in one batch, one fixed-size
    /// row per attribute already decoded. Rows come ordered by ATTR_NO, so row i is matched to
    /// attribute i.
    /// </summary>
    private void fetch_Attributes()
    {
      using (OracleStatement cm = new OracleStatement(connection))
      {
        cm.Prepare("SELECT ATTR_NAME, ATTR_TYPE_OWNER, ATTR_TYPE_NAME, CHARACTER_SET_NAME" +
          " FROM SYS.ALL_TYPE_ATTRS WHERE OWNER = :1 AND TYPE_NAME = :2 ORDER BY ATTR_NO");

        ColumnInfo2[] cg = new ColumnInfo2[2];
        byte[] data = new byte[1024];
        Hashtable dic = new Hashtable();

        int index = 0;

        // OWNER
        cg[0].ParameterName = "1";
        cg[0].TypeCode = 5;
        cg[0].IndicatorOffset = index;
        index += 2;
        cg[0].ValueOffset = index;
        cg[0].BufferSize = 64;
        cg[0].MaxLength = 64;
        dic[index] = typeInfo.GetSchema();
        index += cg[0].BufferSize;

        // TYPE_NAME
        cg[1].ParameterName = "2";
        cg[1].TypeCode = 5;
        cg[1].IndicatorOffset = index;
        index += 2;
        cg[1].ValueOffset = index;
        cg[1].BufferSize = 64;
        cg[1].MaxLength = 64;
        dic[index] = typeInfo.GetName();
        index += cg[1].BufferSize;

        cm.BindParameters(cg, data, dic);
        cm.Execute(1, BindTarget.ItemParams);

        ColumnInfo2[] cgs = new ColumnInfo2[4];
        index = 0;

        // ATTR_NAME VARCHAR2(30)
        cgs[0].ParameterName = "ATTR_NAME";
        cgs[0].TypeCode = 5;
        cgs[0].IndicatorOffset = index;
        index += 2;
        cgs[0].ValueOffset = index;
        cgs[0].BufferSize = 30;
        cgs[0].MaxLength = 30;
        index += cgs[0].BufferSize;

        // ATTR_TYPE_OWNER VARCHAR2(30)
        cgs[1].ParameterName = "ATTR_TYPE_OWNER";
        cgs[1].TypeCode = 5;
        cgs[1].IndicatorOffset = index;
        index += 2;
        cgs[1].ValueOffset = index;
        cgs[1].BufferSize = 30;
        cgs[1].MaxLength = 30;
        index += cgs[1].BufferSize;

        // ATTR_TYPE_NAME VARCHAR2(30)
        cgs[2].ParameterName = "ATTR_TYPE_NAME";
        cgs[2].TypeCode = 5;
        cgs[2].IndicatorOffset = index;
        index += 2;
        cgs[2].ValueOffset = index;
        cgs[2].BufferSize = 30;
        cgs[2].MaxLength = 30;
        index += cgs[2].BufferSize;

        // CHARACTER_SET_NAME VARCHAR2(44)
        cgs[3].ParameterName = "CHARACTER_SET_NAME";
        cgs[3].TypeCode = 5;
        cgs[3].IndicatorOffset = index;
        index += 2;
        cgs[3].ValueOffset = index;
        cgs[3].BufferSize = 30;
        cgs[3].MaxLength = 30;
        index += cgs[3].BufferSize;

        // Each column takes a 2-byte indicator plus 30 bytes, so a row is 4 × 32 = 128 bytes. In
        // row i, the name is at i*128+2, the owner at +34, the type name at +66 and the charset
        // name at +98.
        int rs = index;

        cgs[0].RowStride = rs;
        cgs[0].RowSize = rs;
        cgs[1].RowStride = rs;
        cgs[1].RowSize = rs;
        cgs[2].RowStride = rs;
        cgs[2].RowSize = rs;
        cgs[3].RowStride = rs;
        cgs[3].RowSize = rs;

        // Room for exactly as many rows as DecodeShape produced attributes; ExecuteBatch asks for
        // the same count.
        data = new byte[rs * typeInfo.GetAttributes().Count];

        dic = new Hashtable();
        cm.SetFetchData(cgs, data, dic);
        cm.ExecuteBatch(typeInfo.GetAttributes().Count);

        DataReaderBase dec = connection.CreateReader(5, 0, typeof(string));
        dec.SetOutputValues(dic);

        for (int i = 0; i < typeInfo.GetAttributes().Count; i++)
        {
          ObjectAttribute attr = typeInfo.GetAttributes()[i];
          attr.Name = dec.GetString(data, i * rs + cgs[0].ValueOffset, 30);

          // The decoded ordinal decides what else is read. For 58, 108 and 110, the attribute's
          // type is looked up by owner and name and kept as ObjectType. Ordinals 58 and 108 also
          // copy that type's DbType and type code, while 110 keeps its own.
          switch (attr.Ordinal)
          {
          case 58:
          case 108:
          case 110:
            string owner = dec.GetString(data, i * rs + cgs[1].ValueOffset, 30);
            string typeName = dec.GetString(data, i * rs + cgs[2].ValueOffset, 30);

            OracleTypeInfo attrType = OracleTypeInfo.Lookup(owner, typeName, connection);
            attr.ObjectType = attrType;
            if (attr.Ordinal != 110)
            {
              attr.DbType = attrType.DbType;
              attr.Ordinal = attrType.TypeCode;
            }
            break;
          // These ordinals need nothing beyond the name.
          case 109:
          case 111:
            break;

          case 112:
            {
              string cs = dec.GetString(data, i * rs + cgs[3].ValueOffset, 30);

              // Support of NCHAR_CS attribute for strings.
              if (cs == "NCHAR_CS") 
              {
                // Character-set form 2 replaces the form taken from the shape, and the DbType
                // follows the new converter.
                attr.Context = connection.CreateConverter(attr.Ordinal, 2, null);
                attr.DbType = attr.Context.ProviderType;
              }
            }
            break;
          }
        }
      }
    }

    /// <summary>
    /// The two binds work both ways. They carry the collection's owner and name in and bring the
    /// element type's owner and name back, so the strings are read from the same offsets that held
    /// the inputs.
    /// </summary>
    private void fetch_Parent()
    {
      using (OracleStatement cm = new OracleStatement(connection))
      {
        cm.Prepare("BEGIN SELECT ELEM_TYPE_OWNER, ELEM_TYPE_NAME INTO :1, :2 FROM SYS.ALL_COLL_TYPES WHERE OWNER = :1 AND TYPE_NAME = :2; END;");

        ColumnInfo2[] cg = new ColumnInfo2[2];
        byte[] data = new byte[1024];
        Hashtable dic = new Hashtable();

        int index = 0;

        // OWNER
        cg[0].ParameterName = "1";
        cg[0].TypeCode = 5;
        cg[0].IndicatorOffset = index;
        index += 2;
        cg[0].ValueOffset = index;
        cg[0].BufferSize = 64;
        cg[0].MaxLength = 64;
        dic[index] = typeInfo.GetSchema();
        index += cg[0].BufferSize;

        // TYPE_NAME
        cg[1].ParameterName = "2";
        cg[1].TypeCode = 5;
        cg[1].IndicatorOffset = index;
        index += 2;
        cg[1].ValueOffset = index;
        cg[1].BufferSize = 64;
        cg[1].MaxLength = 64;
        dic[index] = typeInfo.GetName();
        index += cg[1].BufferSize;

        cm.BindParameters(cg, data, dic);
        cm.Execute(1, BindTarget.ItemParams);

        DataReaderBase dec = connection.CreateReader(5, 0, typeof(string));
        dec.SetOutputValues(dic);

        string owner = dec.GetString(data, cg[0].ValueOffset, 30);
        string name = dec.GetString(data, cg[1].ValueOffset, 30);

        // The element entry keeps the looked-up type and copies its DbType and type code.
        OracleTypeInfo elementType = OracleTypeInfo.Lookup(owner, name, connection);
        typeInfo.ElementType.ObjectType = elementType;
        typeInfo.ElementType.DbType = elementType.DbType;
        typeInfo.ElementType.Ordinal = elementType.TypeCode;
      }
    }

    #endregion

    #region Decoding primary information

    /// <summary>
    /// Static, so it can be called without a loader. It binds the OID as RAW and reads back one row
    /// of owner and type name. Input layout: indicator at 0, length at 2 (only its first byte is
    /// written, from oid.Length), value at 4; a 16-byte OID ends at offset 20.
    /// </summary>
    public static void ResolveTypeName(byte[] oid, OracleSession conn, out string owner, out string name)
    {
      using (OracleStatement cm = new OracleStatement(conn))
      {
        cm.Prepare("SELECT OWNER, TYPE_NAME" +
          " FROM SYS.ALL_TYPES" + 
          " WHERE TYPE_OID = :1");

        ColumnInfo2[] cg = new ColumnInfo2[1];
        byte[] data = new byte[1024];
        Hashtable dic = new Hashtable();

        int index = 0;

        // OID RAW(16)
        cg[0].ParameterName = "1";
        cg[0].TypeCode = 23;
        cg[0].IndicatorOffset = index;
        index += 2;
        cg[0].LengthOffset = index;
        data[index] = (byte)oid.Length;
        index += 2;
        cg[0].ValueOffset = index;
        cg[0].BufferSize = oid.Length;
        Array.Copy(oid, 0, data, index, oid.Length);
        index += cg[0].BufferSize;

        cm.BindParameters(cg, data, dic);
        cm.Execute(1, BindTarget.ItemParams);

        ColumnInfo2[] cgs = new ColumnInfo2[2];
        index = 0;

        // OWNER VARCHAR2(30)
        cgs[0].ParameterName = "OWNER";
        cgs[0].TypeCode = 5;
        // Fetch layout: owner indicator at 0 and value at 2, type name indicator at 32 and value
        // at 34. That makes 64 bytes in all, the size the fetch buffer gets.
        cgs[0].IndicatorOffset = 0;
        index += 2;
        cgs[0].ValueOffset = index;
        cgs[0].BufferSize = 30;
        cgs[0].MaxLength = 30;
        index += cgs[0].BufferSize;

        // TYPE_NAME VARCHAR2(30)
        cgs[1].ParameterName = "TYPE_NAME";
        cgs[1].TypeCode = 5;
        cgs[1].IndicatorOffset = index;
        index += 2;
        cgs[1].ValueOffset = index;
        cgs[1].BufferSize = 30;
        cgs[1].MaxLength = 30;
        index += cgs[1].BufferSize;

        data = new byte[index];

        dic = new Hashtable();
        cm.SetFetchData(cgs, data, dic);
        cm.ExecuteBatch(1);

        DataReaderBase reader = conn.CreateReader(5, 0, typeof(string));

        reader.SetOutputValues(dic);

        // Each name is read as 30 bytes from its value offset.
        owner = reader.GetString(data, cgs[0].ValueOffset, 30);
        name = reader.GetString(data, cgs[1].ValueOffset, 30);
      }
    }

    /// <summary>
    /// The header is read in this order: an Int32 end position, a skipped byte, the TOID version
    /// byte, a skipped Int16, the type count, then a marker byte whose value 0xff sets flag 128.
    /// Those 11 bytes end where length points. A byte, an Int16 and the metadata length follow.
    /// </summary>
    private void DecodeShape(byte[] extra)
    {
      ByteReader buf = new ByteReader(extra);

      int eof_pos = buf.ReadInt32();

      buf.ReadByte();

      byte toid_version = buf.ReadByte();
      buf.ReadInt16();
      int type_cnt = buf.ReadInt16();

      if (buf.ReadByte() == 0xff)
        this.flags |= 128;

      long length = buf.GetPosition();

      buf.ReadByte();
      buf.ReadInt16();
      int meta_length = buf.ReadInt32();

      // Attributes are decoded only while the info has no OID, as on a first load from the
      // constructor. Otherwise only the header is read.
      if (typeInfo.Oid == null)
      {
        // Fetch Attribute type info
        decode(buf, typeInfo.GetAttributes());

        // Default is an object with type code 108. The code below changes this when the shape has
        // a single attribute of a special kind.
        typeInfo.DbType = OracleDbType.Object;
        typeInfo.TypeCode = 108;

        if (typeInfo.GetAttributes().Count == 1)
        {
          ObjectAttribute first = typeInfo.GetAttributes()[0];

          // A single attribute with ordinal 58, together with the 0xff marker, makes the whole
          // type code 58 with no attributes.
          if (first.Ordinal == 58 && (this.flags & 128) != 0)
          {
            typeInfo.TypeCode = first.Ordinal;
            typeInfo.Attributes.Clear();
          }

          // A single array or table attribute makes the type itself that collection. The next
          // descriptor after the attribute list's end code is its element, and the attribute's
          // type code and length move to the type.
          if (first.GetDbType() == OracleDbType.Array || 
            first.GetDbType() == OracleDbType.Table)
          {
            typeInfo.ElementType = decode(buf); 
            typeInfo.DbType = first.GetDbType();
            typeInfo.TypeCode = first.Ordinal;
            typeInfo.Length = first.Length;
            typeInfo.Attributes.Clear();
          }
        }

        if (toid_version >= 3)
        {
          // Jumps past the metadata and the type table to the association flags. With a metadata
          // length of 20 and one type, the position is 11 + 20 + 2 + 2 = 35.
          buf.SetPosition(length + meta_length + 2 + 2*type_cnt);
          byte assoc_flags = buf.ReadByte();

          // Bit 2 of the association flags marks final and bit 1 instantiable; TOID versions below
          // 3 are treated as instantiable.
          typeInfo.IsFinal = (assoc_flags & 2) != 0;
          if (typeInfo.IsFinal) // Final
            this.flags |= 16;

          if ((assoc_flags & 1) != 0) // Instantiable
            this.flags |= 32;

          if (buf.ReadByte() != 1)
            this.flags |= 64;
        }
        else
          this.flags |= 32;

        // Leaves the reader at the end position given in the header.
        buf.SetPosition(eof_pos);
      }
    }

    /// <summary>
    /// Replaces the collection's content with descriptors read one at a time until decode hits an
    /// end code and returns null.
    /// </summary>
    private void decode(ByteReader buf, ObjectAttributeCollection attrs)
    {
      attrs.Clear();

      ObjectAttribute attr;
      // Fetch Attribute type info
      do
      {
        attr = decode(buf);

        if (attr != null)
          attrs.AddAttribute(attr);
      } while (attr != null);
    }

    /// <summary>
    /// Reads one type descriptor and builds an ObjectAttribute for it, or returns null at end code
    /// 40 or 42. A code of 43 is skipped, and each 44 is skipped together with the flag byte after
    /// it. Any code missing from the switch raises error 3115.
    /// </summary>
    private ObjectAttribute decode(ByteReader buf)
    {
      ObjectAttribute attr = null;

      byte code;

      // Skip positive ends.
      while (true)
      {
        code = buf.ReadByte();

        if (code == 43)
          continue;

        if (code == 44)
        {
          if ((buf.ReadByte() & 2) != 0)
            this.flags |= 16; // Final
          continue;
        }
        break;
      }

      // Character-set form. Only the two string cases read it, keeping its low 7 bits, so 0x81
      // gives 1; every other case passes 0 to CreateConverter.
      int csfrm = 0;

      switch (code)
      {
      case 40: // Positive end
      case 42: // Negative end
        return null;

      case 2: // Void
        attr = new ObjectAttribute();
        attr.Ordinal = 12;
        break;

      case 7: // VString
        attr = new ObjectAttribute();
        attr.Ordinal = 9;
        attr.Length = buf.ReadInt16();
        csfrm = buf.ReadByte() & 0x7f;
        buf.ReadInt16(); // Charset id

        break;
      case 1: // String
        attr = new ObjectAttribute();
        attr.Ordinal = 96;
        attr.Length = buf.ReadInt16();
        csfrm = buf.ReadByte() & 0x7f;
        buf.ReadInt16(); // Charset id

        break;

      case 39: // Object
        attr = new ObjectAttribute();
        attr.Ordinal = 108;
        ObjectAttributeCollection nested = new ObjectAttributeCollection();
        // Reads the nested list through its end code, so the next descriptor starts after it.
        decode(buf, nested);

        break;

      case 3:
      case 4:
      case 6:
        attr = new ObjectAttribute();
        attr.Ordinal = 2;
        attr.Width = buf.ReadByte();
        // Scale is read as a signed byte, so 0xFE gives -2.
        attr.Scale = (sbyte)buf.ReadByte();

        break;

      case 5:
        attr = new ObjectAttribute();
        attr.Ordinal = 4;
        attr.Width = buf.ReadByte();

        break;

      case 8: // Real
        attr = new ObjectAttribute();
        attr.Ordinal = 3;
        break;

      case 9: // Date
        attr = new ObjectAttribute();
        attr.Ordinal = 110;
        break;

      case 19: // OID
        attr = new ObjectAttribute();
        attr.Ordinal = 95;
        attr.Length = buf.ReadInt16();
        break;

      case 21: // Raw
        attr = new ObjectAttribute();
        attr.Ordinal = 187;
        attr.Width = buf.ReadByte();
        break;

      case 33: // Long Raw
        attr = new ObjectAttribute();
        attr.Ordinal = 232;
        attr.Width = buf.ReadByte();
        break;

      case 23: // RowId
        attr = new ObjectAttribute();
        attr.Ordinal = 188;
        attr.Width = buf.ReadByte();
        break;

      case 29: // BLOB
        attr = new ObjectAttribute();
        attr.Ordinal = 112;
        break;

      case 30: // CLOB
        attr = new ObjectAttribute();
        attr.Ordinal = 113;
        break;

      case 31: // BFILE
        attr = new ObjectAttribute();
        attr.Ordinal = 114;
        break;

      case 24: // Char
        attr = new ObjectAttribute();
        byte charType = buf.ReadByte();

        buf.ReadByte();
        buf.ReadByte();

        // A sub-type byte of 7 gives ordinal 189 and any other value gives 190; the two bytes
        // after it are skipped.
        attr.Ordinal = charType == 7 ? (byte)189 : (byte)190;
        break;

      case 28: // Table of
        attr = new ObjectAttribute();

        buf.ReadInt32();
        attr.Length = buf.ReadInt32();

        // After a skipped Int32 and the length, a kind byte of 3 gives ordinal 247; any other
        // value gives 248.
        if (buf.ReadByte() == 3)
          attr.Ordinal = 247;
        else
          attr.Ordinal = 248;
        break;

      case 27: // Ref
        attr = new ObjectAttribute();
        attr.IsNullable = true;

        buf.ReadInt32(); // TOID Version #

        // The byte after the skipped version gives ordinal 58 when it equals 0x3a, and 108
        // otherwise. Refs are always marked nullable.
        if (buf.ReadByte() == 0x3a)
          attr.Ordinal = 58;
        else
          attr.Ordinal = 108;

        break;

      case 37: // BFloat
        attr = new ObjectAttribute();
        attr.Ordinal = 100;
        break;

      case 45: // BDouble
        attr = new ObjectAttribute();
        attr.Ordinal = 101;

        break;

      default:
        throw new OracleException(3115, ResourceLookup.GetString("UnsupportedDataType"));
      }

      if (attr != null)
      {
        attr.Context = connection.CreateConverter(attr.Ordinal, csfrm, null);

        // Width picks the DbType. Width 0 becomes Number with width 38, and any width above 15
        // stays Number. Below 10 with scale 0, as in (9,0), gives Integer. Anything else, such as
        // (12,0) or (5,2), gives Double. All other ordinals take the converter's ProviderType.
        if (attr.Ordinal == 2)
        {
          // NUMBER type
          if (attr.Width == 0)
          {
            attr.DbType = OracleDbType.Number;
            attr.Width = 38;
          }
          else if (attr.Width > 15)
            attr.DbType = OracleDbType.Number;
          else if (attr.Width < 10 && attr.Scale == 0)
            attr.DbType = OracleDbType.Integer;
          else
            attr.DbType = OracleDbType.Double;
        }
        else
          attr.DbType = attr.Context.ProviderType;

      }

      return attr;
    }
    #endregion

    #region Fetch data

    /// <summary>
    /// Chooses a serializer by type code. Code 58 splits by DbType into XML, AnyData or collection
    /// serializers, 108 gets the plain ValueSerializer, and every other code gets
    /// CollectionSerializer.
    /// </summary>
    public ValueSerializer CreateValueReader(OracleConnection r)
    {
      switch (typeInfo.TypeCode)
      {
      case 58:
        if (typeInfo.DbType == OracleDbType.Xml)
          return new OracleXmlSerializer(r, this);
        else if (typeInfo.DbType == OracleDbType.AnyData)
          return new OracleTypedValueSerializer(r, this);
        else
          return new OracleCollectionSerializer(r, this);
      case 108:
        return new ValueSerializer(r, this);
      default:
        return new CollectionSerializer(r, this);
      }
    }

    #endregion

    #region Properties

    public OracleSession GetConnection()
    {
      return connection;
    }

    public OracleTypeInfo GetTypeInfo()
    {
      return typeInfo;
    }
    
    public byte[] GetTypeOid()
    {
      return typeOid;
    }
    
    public int GetTypeVersion()
    {
      return typeVersion;
    }
    
    public int GetFlags()
    {
      return flags;
    }

    /// <summary>
    /// g, h and a hand the version, the flag bits and CreateValueReader's result to the base
    /// class's callers.
    /// </summary>
    public override int g() { return typeVersion; }

    public override int h() { return flags; }

    public override ValueSerializer a(OracleConnection connection) { return CreateValueReader(connection); }

    #endregion
  }
}

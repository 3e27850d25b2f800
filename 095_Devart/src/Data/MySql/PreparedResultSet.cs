/*
 * Reads the rows of a prepared statement through native calls into one pinned managed buffer. The
 * constructor renames date and time column types to their Prepared variants. BindResults calls
 * CreateBindings, which lays out a two-word header plus a data area per column in rowBuffer and
 * writes binding records that point into it. Each FetchRow fills the buffer, and UpdateOffsets
 * then copies per-column offsets and header words into chg and chh. BindResults must run before
 * fetching, because UpdateOffsets reads the valueOffsets that CreateBindings sets.
 */
using System;
using System.Runtime.InteropServices;
using Devart.Common;

namespace Devart.Data.MySql
{
	internal class PreparedResultSet : ResultSetBase
	{
		private readonly nint statementHandle;
		private readonly int bindSize;
		/// <summary>
		/// Pinned through bufferHandle while in use, because CreateBindings writes addresses inside
		/// it into the binding records.
		/// </summary>
		private byte[] rowBuffer;
		private GCHandle bufferHandle;
		/// <summary>
		/// The start of each column's data in rowBuffer, 8 bytes past that column's header.
		/// </summary>
		private int[] valueOffsets;

		public PreparedResultSet(nint handle, ConnectionBase connection, nint statementHandle, int bindSize)
        : base(handle, connection)
    {
			this.statementHandle = statementHandle;
			this.bindSize = bindSize;
			// When chf is null, no types are changed.
			if (chf != null)
			{
				for (int i = 0; i < this.chf.Length; i++)
				{
					switch (this.chf[i].FieldType)
          {
            case MySqlFieldType.Date:
										this.chf[i].FieldType = MySqlFieldType.PreparedDate;
										break;

            case MySqlFieldType.Time:
										this.chf[i].FieldType = MySqlFieldType.PreparedTime;
										break;

            case MySqlFieldType.DateTime:
										this.chf[i].FieldType = MySqlFieldType.PreparedDateTime;
										break;

            case MySqlFieldType.TimeStamp:
										this.chf[i].FieldType = MySqlFieldType.PreparedTimeStamp;
										break;
					}
				}
			}
		}

		/// <summary>
		/// Returns true when no row was loaded: either chj is already set, or the native call
		/// returned 100, which also sets chj and calls chi.a(RowStatus.e) so later calls return
		/// true at once. A native result of 1 throws MySqlException with the statement's error.
		/// Otherwise chk points at rowBuffer, the offsets are refreshed, and the method returns
		/// false.
		/// </summary>
		public override bool FetchRow()
		{
			this.chk = null;
			if (this.chj)
				return true;
			int result = NativeBindings.NativeApi.d(this.statementHandle, this.bindSize < 56);
			if (result == 1)
				throw new MySqlException(NativeBindings.NativeApi.mysql_stmt_errno(this.statementHandle), NativeBindings.NativeApi.mysql_stmt_error(this.statementHandle));
			if (result == 100)
			{
				this.chj = true;
				this.chi.a(RowStatus.e);
				return true;
			}
			this.chk = this.rowBuffer;
			this.UpdateOffsets();
			return false;
		}

		public override void Dispose()
    {
			this.ReleaseBuffer();
			if (NativeBindings.NativeApi.mysql_stmt_free_result(this.statementHandle) != 0)
				ErrorReporter.a(this.resultPointer);
			this.statementPointer = System.IntPtr.Zero;
			this.resultPointer = System.IntPtr.Zero;
		}

		/// <summary>
		/// Clearing chj lets FetchRow call native code again after the seek.
		/// </summary>
		public override void SeekRow(int row)
    {
			NativeBindings.NativeApi.mysql_stmt_data_seek(this.statementHandle, row);
			this.chj = false;
		}

		public override int RowCount
    {
			get
      {
				return (int) NativeBindings.NativeApi.mysql_stmt_num_rows(this.statementPointer);
			}
		}

		public override int FieldCount
    {
			get
      {
				return NativeBindings.NativeApi.mysql_stmt_field_count(this.statementHandle);
			}
		}

		/// <summary>
		/// Unpins the buffer so it can be collected; also called before a buffer of a new size is
		/// allocated.
		/// </summary>
		private void ReleaseBuffer()
    {
			if (this.rowBuffer != null && this.bufferHandle.IsAllocated)
      {
				this.bufferHandle.Free();
				this.rowBuffer = null;
			}
		}

		/// <summary>
		/// Binding is skipped when chg is empty. A nonzero native result is passed to
		/// ErrorReporter.a.
		/// </summary>
		public override void BindResults()
    {
			if (this.chg.Length != 0 && NativeBindings.NativeApi.a(this.statementHandle, this.CreateBindings(), this.bindSize < 56) != 0)
				ErrorReporter.a(this.resultPointer);
		}

		/// <summary>
		/// Works in two passes. The first pass sizes each column: Long 4, Date 36 and a VarString
		/// with DisplayLength 100 take 12, 44 and 108 bytes with headers, 164 in total, with data
		/// offsets 8, 20 and 64. The second pass writes one bindSize record per column. Each
		/// record's first three words hold the addresses of the column's two header words and its
		/// data, followed by the type code and the size.
		/// </summary>
		private byte[] CreateBindings()
    {
			ColumnMetadata[] columns = this.chf;
			int count = columns == null ? 0 : columns.Length;
			int[] offsets;
			this.valueOffsets = (offsets = new int[count]);
			int[] sizes = new int[count];
			byte[] bindings = new byte[count * this.bindSize];
			int totalSize = 0;
			for (int i = 0; i < count; i++)
			{
				int size;
				switch (columns[i].FieldType)
				{
					case MySqlFieldType.Tiny:
					case MySqlFieldType.UTiny:
						size = 1;
						break;
					case MySqlFieldType.Short:
					case MySqlFieldType.UShort:
					case MySqlFieldType.Year:
						size = 2;
						break;
					case MySqlFieldType.Long:
					case MySqlFieldType.ULong:
					case MySqlFieldType.Int24:
						size = 4;
						break;
					case MySqlFieldType.LongLong:
					case MySqlFieldType.ULongLong:
						size = 8;
						break;
					case MySqlFieldType.Float:
						size = 4;
						break;
					case MySqlFieldType.Double:
						size = 8;
						break;
					case MySqlFieldType.TimeStamp:
					case MySqlFieldType.Date:
					case MySqlFieldType.Time:
					case MySqlFieldType.DateTime:
					case MySqlFieldType.PreparedTimeStamp:
					case MySqlFieldType.PreparedDate:
					case MySqlFieldType.PreparedTime:
					case MySqlFieldType.PreparedDateTime:
						size = 36;
						break;
					case MySqlFieldType.Decimal:
						size = 255;
						break;
					default:
						// Other types use DisplayLength when it is between 1 and 65535, and 65536
						// otherwise.
						if (columns[i].DisplayLength > 0 && columns[i].DisplayLength < 65536)
							size = columns[i].DisplayLength;
						else
							size = 65536;
						break;
				}
				sizes[i] = size;
				totalSize += size + 8;
			}
			// The existing pinned buffer is reused only when the total size is unchanged.
			if (this.rowBuffer == null || this.rowBuffer.Length != totalSize)
			{
				this.ReleaseBuffer();
				this.rowBuffer = new byte[totalSize];
				this.bufferHandle = GCHandle.Alloc(this.rowBuffer, GCHandleType.Pinned);
			}
			System.IntPtr bufferAddress = this.bufferHandle.AddrOfPinnedObject();
			int address = bufferAddress.ToInt32();
			int bindOffset = 0;
			int bufferOffset = 0;
			for (int i = 0; i < count; i++)
			{
				int size = sizes[i];
				int shift = 0;
				PreparedResultSet.WriteInt32(bindings, bindOffset, address);
				PreparedResultSet.WriteInt32(bindings, bindOffset + 4, address + 4);
				PreparedResultSet.WriteInt32(bindings, bindOffset + 8, address + 8);
				// From 60 bytes, records carry an extra zeroed word, and the later fields move 4
				// bytes.
				if (this.bindSize >= 60)
				{
					shift = 4;
					PreparedResultSet.WriteInt32(bindings, bindOffset + 8 + shift, 0);
				}
				MySqlFieldType fieldType = columns[i].FieldType;
				switch (fieldType)
				{
					case MySqlFieldType.Year:
						fieldType = MySqlFieldType.UShort;
						break;
					case MySqlFieldType.Int24:
						fieldType = MySqlFieldType.Long;
						break;
					case MySqlFieldType.Decimal:
						// -33 equals ~32, so this clears the bit worth 32 in Flags before Decimal
						// is bound as VarString.
						columns[i].Flags &= -33;
						fieldType = MySqlFieldType.VarString;
						break;
					case MySqlFieldType.Binary:
						fieldType = MySqlFieldType.String;
						break;
					case MySqlFieldType.VarBinary:
						fieldType = MySqlFieldType.VarString;
						break;
					case MySqlFieldType.Text:
						fieldType = MySqlFieldType.Blob;
						break;
					// Prepared types set by the constructor are bound as their base types, while
					// chf keeps the Prepared value.
					case MySqlFieldType.PreparedDate:
						fieldType = MySqlFieldType.Date;
						break;
					case MySqlFieldType.PreparedDateTime:
						fieldType = MySqlFieldType.DateTime;
						break;
					case MySqlFieldType.PreparedTime:
						fieldType = MySqlFieldType.Time;
						break;
					case MySqlFieldType.PreparedTimeStamp:
						fieldType = MySqlFieldType.TimeStamp;
						break;
				}
				if (columns[i].IsUnsigned)
					BufferedResultBase.ToSignedType(ref fieldType);
				PreparedResultSet.WriteInt32(bindings, bindOffset + 12 + shift, (int) fieldType);
				PreparedResultSet.WriteInt32(bindings, bindOffset + 16 + shift, size);
				if (this.bindSize >= 56)
				{
					shift = ((this.bindSize < 60) ? 0 : 5);
					// 1 marks unsigned; the byte at 42+shift is 1 when the column may be null.
					bindings[bindOffset + 40 + shift] = (byte) (columns[i].IsUnsigned ? 1 : 0);
					bindings[bindOffset + 42 + shift] = (byte) (columns[i].IsNotNull ? 0 : 1);
				}
				// The column size goes into its first header word before binding.
				PreparedResultSet.WriteInt32(this.rowBuffer, bufferOffset, size);
				offsets[i] = bufferOffset + 8;
				bindOffset += this.bindSize;
				size += 8;
				bufferOffset = bufferOffset + size;
				address += size;
			}
			return bindings;
		}

		/// <summary>
		/// Little-endian, so 0x01020304 is stored as 04 03 02 01.
		/// </summary>
		private static void WriteInt32(byte[] buffer, int offset, int value)
    {
			buffer[offset] = (byte) value;
			buffer[offset + 1] = (byte) (value >> 8);
			buffer[offset + 2] = (byte) (value >> 16);
			buffer[offset + 3] = (byte) (value >> 24);
		}

		/// <summary>
		/// For each column, chh gets the first header word, and chg gets the data offset, or -1
		/// when the second header word is nonzero.
		/// </summary>
		private void UpdateOffsets()
    {
			for(int i = 0; i < this.chf.Length; ++i)
			{
				int offset = this.valueOffsets[i];
				int flags = ByteReader.g(this.rowBuffer, offset - 8);
				int error = ByteReader.g(this.rowBuffer, offset - 4);
				if (error == 0)
					this.chg[i] = offset;
				else
					this.chg[i] = -1;

				this.chh[i] = flags;
			}
		}
	}
}

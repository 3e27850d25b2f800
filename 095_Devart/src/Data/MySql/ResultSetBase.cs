using System;
using System.Text;
using System.Data;
using System.Runtime.InteropServices;
using System.Transactions;

using Devart.Common;
using Devart.Data.MySql.Devart.Data.MySql98838;

namespace Devart.Data.MySql
{
	internal abstract class ResultSetBase
	{
		#region Internal structures

		internal enum FetchState
		{
			Pending = 0,
			Ready = 1
		}

		#endregion

		#region Protected fields

		protected ColumnMetadata[] fieldDescriptors;
		protected byte[] rowData;
		protected int[] dataOffsets;
		protected int[] dataLengths;

		protected readonly MySqlConnectionBase connection;
		protected ResultSetBase.FetchState state;
		private ResultOwner owner;

		protected long position;
		protected long size;
		private string statusText;

		#endregion
		#region Protected methods

		protected abstract void OnComplete();

		#endregion

		#region Internal methods/properies

		public abstract ResultSetBaseType OpenReader(bool value);
		public abstract void Seek(long offset);

		public virtual void Bind(ColumnMetadata[] fields, byte[] data, int[] offsets, int[] lengths)
		{
			fieldDescriptors = fields;
			rowData = data;
			dataOffsets = offsets;
			dataLengths = lengths;
		}

		public void Release(bool immediate)
		{
			if (immediate)
				this.OnComplete();
			else
			{
				// Under the connection lock, a closed connection completes the result at once. An
				// open one defers release by registering the statement.
				lock (connection.syncRoot)
				{
					if (connection.State == ConnectionState.Closed)
						this.OnComplete();
					else
						connection.RegisterStatement(this);
				}
			}
		}

		#region Internal properies

		public abstract int RowIndex();
		public abstract object Current();

		public long Position
		{
			get { return position; }
		}

		public long Size
		{
			get { return size; }
		}

		public ResultOwner Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public string StatusText
		{
			get { return statusText; }
			set { statusText = value; }
		}

		#endregion

		#endregion

		protected ResultSetBase(MySqlConnectionBase connection)
		{
			owner = null;
			this.connection = connection;
		}
	}

#if MYSQL_NATIVE_CLIENT // native client library classes (NativeBindings, held by no file); nothing creates them
	internal abstract class StatementResultBase : ResultSetBase
	{
		#region Internal methods/properies

		public readonly IntPtr handle;

		#endregion

		#region Protected fields

		protected readonly bool isLegacyProtocol;
		protected readonly IntPtr bufferPointer;
		protected IntPtr allocatedBuffer;
		protected int allocatedSize;

		#endregion

		#region Protected methods

		protected StatementResultBase(ConnectionBase connection, IntPtr statementHandle) : base(connection)
		{
			isLegacyProtocol = connection.IsLegacyProtocol;
			bufferPointer = connection.GetHandle();
			handle = statementHandle;

			state = ResultSetBase.FetchState.Ready;
		}

		#region Enum converting

		/// <summary>
		/// Builds one native bind record per column, FieldStride bytes each, and copies the current
		/// row into one unmanaged block. Each column takes an 8-byte header (length, then null
		/// flag) followed by its data, so a row with lengths 4 and 10 needs (4+8)+(10+8) = 34
		/// bytes.
		/// </summary>
		protected byte[] BuildFieldBuffer()
		{
			if (fieldDescriptors == null)
				return null;

			var num = ((ConnectionBase)connection).FieldStride;
			var num2 = ((ConnectionBase)connection).serverVersion;
			var num3 = 0;
			for (var i = 0; i < fieldDescriptors.Length; i++)
				num3 += dataLengths[i] + 8;
			// The unmanaged block is reused while the total size stays the same and is reallocated
			// only when it changes, so the old pointer is never read after a resize.
			if (allocatedSize != num3)
			{
				FreeBuffer(ref allocatedBuffer, ref allocatedSize);
				allocatedBuffer = Marshal.AllocHGlobal(num3);
				allocatedSize = num3;
			}

			var offset = 0;
			// Pointer arithmetic goes through int, so this layout assumes a 32-bit process; the
			// bind records are built from 32-bit addresses.
			var num4 = (int)allocatedBuffer;
			// The record array gets 8 spare bytes at the end. Offsets go up to offset+42+5 inside
			// each record.
			var array = new byte[fieldDescriptors.Length * num + 8];
			for (var j = 0; j < fieldDescriptors.Length; j++)
			{
				var num5 = dataLengths[j];

				// The first three pointers in each record point at the column's length word, its
				// null-flag word and its data, in that order. Their positions must match the
				// header written below.
				WriteInt32Le(array, offset + 0, num4);
				WriteInt32Le(array, offset + 4, num4 + 4);
				WriteInt32Le(array, offset + 8, num4 + 8);
				var shift = 0;
				// From version 50003 the record has an extra 4-byte field after the third pointer,
				// so every later field in the record moves by 4.
				if (num2 >= 50003)
				{
					shift = 4;
					WriteInt32Le(array, offset + 8 + shift, 0);
				}

				var bsf = fieldDescriptors[j].FieldType;
				// Types are narrowed to the buffer types the client accepts for binding. Unsigned
				// types map to their signed size here, and the unsigned flag below carries the
				// sign.
				switch (bsf)
				{
					case MySqlFieldType.Year:
						{
							bsf = MySqlFieldType.Short;
						}
						break;

					case MySqlFieldType.Int24:
						{
							bsf = MySqlFieldType.Long;
						}
						break;

					case MySqlFieldType.Decimal:
					case MySqlFieldType.NewDecimal:
						{
							bsf = MySqlFieldType.String;
						}
						break;

					case MySqlFieldType.UTiny:
						{
							bsf = MySqlFieldType.Tiny;
						}
						break;

					case MySqlFieldType.UShort:
						{
							bsf = MySqlFieldType.Short;
						}
						break;

					case MySqlFieldType.UInt24:
						{
							bsf = MySqlFieldType.Int24;
						}
						break;

					case MySqlFieldType.ULong:
						{
							bsf = MySqlFieldType.Long;
						}
						break;

					case MySqlFieldType.ULongLong:
						{
							bsf = MySqlFieldType.LongLong;
						}
						break;

					case MySqlFieldType.Text:
						{
							bsf = MySqlFieldType.Blob;
						}
						break;

					case MySqlFieldType.VarBinary:
						{
							bsf = MySqlFieldType.VarString;
						}
						break;

					case MySqlFieldType.Binary:
						{
							bsf = MySqlFieldType.String;
						}
						break;
				}

				WriteInt32Le(array, offset + 12 + shift, (int)bsf);
				WriteInt32Le(array, offset + 16 + shift, num5);

				// Records from 40102 onward carry is_unsigned and is_null flags. With the extended
				// layout they sit 5 bytes further on.
				if (num2 >= 40102)
				{
					shift = 0;
					if (num2 >= 50003)
						shift = 5;

					array[offset + 40 + shift] = (byte)(fieldDescriptors[j].IsUnsigned() ? 1 : 0);
					array[offset + 42 + shift] = (byte)(fieldDescriptors[j].IsNotNull() ? 0 : 1);
				}

				// An offset of -1 marks a NULL column. Its flag word is set to 1 and no data is
				// copied, but the length is still written.
				Marshal.WriteInt32((IntPtr)num4, 4, dataOffsets[j] == -1 ? 1 : 0);
				Marshal.WriteInt32((IntPtr)num4, num5);
				if (dataOffsets[j] != -1)
					Marshal.Copy(rowData, dataOffsets[j], (IntPtr)(num4 + 8), num5);

				offset += num;
				// This advances by data length plus the 8-byte header, matching the total computed
				// above.
				num4 += num5 + 8;
			}

			return array;
		}

		/// <summary>
		/// Freeing is a no-op on a zero pointer. The size is reset along with the pointer so that
		/// the size comparison forces a new allocation.
		/// </summary>
		protected static void FreeBuffer(ref IntPtr buffer, ref int bufferSize)
		{
			if (buffer != IntPtr.Zero)
			{
				Marshal.FreeHGlobal(buffer);
				buffer = IntPtr.Zero;
				bufferSize = 0;
			}
		}
		/// <summary>
		/// Little-endian, byte by byte, regardless of host order.
		/// </summary>
		protected static void WriteInt32Le(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)(value);
			buffer[offset + 1] = (byte)(value >> 8);
			buffer[offset + 2] = (byte)(value >> 16);
			buffer[offset + 3] = (byte)(value >> 24);
		}

		#endregion

		#endregion
	}

	internal abstract class BufferedResultBase : ResultSetBaseType
	{
		#region Protected fields
		protected IntPtr statementPointer = IntPtr.Zero;
		protected IntPtr resultPointer = IntPtr.Zero;
		#endregion

		protected BufferedResultBase(IntPtr result, ConnectionBase connection, ColumnMetadata[] columns)
			: base(columns, connection)
		{
			statementPointer = result;
			resultPointer = connection.GetHandle();

			valueOffsets = new int[fieldCount];
			valueLengths = new int[fieldCount];
		}

		#region Enum converting

		/// <summary>
		/// The descriptor struct layout is chosen by the client library version, not the server
		/// version. Each branch walks a contiguous native array by the marshalled struct size. Only
		/// layouts from 40101 onward provide display lengths.
		/// </summary>
		protected static ColumnMetadata[] ReadFields(int count, IntPtr pointer, string clientVersion, int[] lengths)
		{
			var array = new ColumnMetadata[count];
			var num = CollationHelper.ParseVersion(clientVersion);

			if (num < 40000)
			{
				for (var i = 0; i < count; i++)
				{
					var mht = (ColumnDefinition)Marshal.PtrToStructure(pointer, typeof(ColumnDefinition));

					array[i] = mht.ToColumnInfo();
					pointer = (IntPtr)((long)pointer + (long)Marshal.SizeOf(mht));
				}
			}
			else if (num < 40100)
			{
				for (var j = 0; j < count; j++)
				{
					var mht2 = (ColumnPacketV1)Marshal.PtrToStructure(pointer, typeof(ColumnPacketV1));

					array[j] = mht2.ToColumnMetadata();
					pointer = (IntPtr)((long)pointer + (long)Marshal.SizeOf(mht2));
				}
			}
			else if (num < 40101)
			{
				for (var k = 0; k < count; k++)
				{
					var mht3 = (ColumnPacketV2)Marshal.PtrToStructure(pointer, typeof(ColumnPacketV2));

					array[k] = mht3.ToColumnMetadata();
					pointer = (IntPtr)((long)pointer + (long)Marshal.SizeOf(mht3));
				}
			}
			else if (num < 50100)
			{
				for (var l = 0; l < count; l++)
				{
					var mht4 = (ColumnPacketV3)Marshal.PtrToStructure(pointer, typeof(ColumnPacketV3));

					array[l] = mht4.ToColumnMetadata();
					if (lengths != null)
						lengths[l] = mht4.RawDisplayLength > 2147483647U ? -1 : (int)mht4.RawDisplayLength;

					pointer = (IntPtr)((long)pointer + (long)Marshal.SizeOf(mht4));
				}
			}
			else
			{
				for (var m = 0; m < count; m++)
				{
					var mht5 = (ColumnPacketV4)Marshal.PtrToStructure(pointer, typeof(ColumnPacketV4));

					array[m] = mht5.ToColumnMetadata();
					if (lengths != null)
						lengths[m] = mht5.RawDisplayLength > 2147483647U ? -1 : (int)mht5.RawDisplayLength;

					pointer = (IntPtr)((long)pointer + (long)Marshal.SizeOf(mht5));
				}
			}

			return array;
		}

		/// <summary>
		/// Returns the signed counterpart of an unsigned type. Types with no unsigned variant pass
		/// through unchanged, and any other type throws.
		/// </summary>
		protected static MySqlFieldType ToSignedType(ref MySqlFieldType type)
		{
			switch (type)
			{
				case MySqlFieldType.Decimal:
				case MySqlFieldType.Float:
				case MySqlFieldType.Double:
				case MySqlFieldType.TimeStamp:
				case MySqlFieldType.Year:
				case MySqlFieldType.NewDecimal:
				case MySqlFieldType.String:
				case MySqlFieldType.Long:
				case MySqlFieldType.VarString:
					return type;

				case MySqlFieldType.ULongLong:
					return MySqlFieldType.LongLong;

				case MySqlFieldType.UTiny:
					return MySqlFieldType.Tiny;

				case MySqlFieldType.UShort:
					return MySqlFieldType.Short;

				case MySqlFieldType.ULong:
					return MySqlFieldType.Long;

				case MySqlFieldType.UInt24:
					return MySqlFieldType.Int24;

				default:
					throw new NotSupportedException("Not supported unsigned type.");
			}
		}

		#endregion
	}

    internal abstract class ConnectionBase : MySqlConnectionBase
	{
		#region constants
		public const int Version41 = 40102;
		private const int StrideLegacy = 48;
		public const int StrideStandard = 56;
		public const int StrideExtended = 60;
		#endregion

		#region Protected fields
		protected IntPtr handle;
		protected IntPtr[] openStatements = new IntPtr[8];
		#endregion

		#region Internal fields
		public readonly int serverVersion;
		private Encoding encoding;
		#endregion

        public ConnectionBase()
        {
            serverVersion = CollationHelper.ParseVersion(GetServerInfo());
            encoding = Encoding.UTF8;
        }

		#region Internal methods
		public override void RegisterStatement(ResultSetBase statement)
		{
			lock (openStatements.SyncRoot)
			{
				// The handle array doubles when full. BlockCopy counts bytes, so the count is
				// scaled by IntPtr.Size.
				if (openStatementCount == openStatements.Length)
				{
					var destinationArray = new IntPtr[openStatements.Length * 2];
					Buffer.BlockCopy(openStatements, 0, destinationArray, 0, openStatementCount * IntPtr.Size);

					openStatements = destinationArray;
				}

				openStatements[openStatementCount] = ((StatementResultBase)statement).handle;
				openStatementCount++;
				// Finalization is re-enabled when the first pending statement is recorded, so that
				// registered handles can still be released if the connection is dropped without
				// closing.
				if (openStatementCount == 1)
					GC.ReRegisterForFinalize(this);
			}
		}

		#region Internal properies

		public IntPtr GetHandle()
		{
			return handle;
		}

		public bool IsLegacyProtocol
		{
			get { return serverVersion < Version41; }
		}

		/// <summary>
		/// The per-column bind record size is 48 before protocol 40102, 60 from the
		/// extended-protocol version on, and 56 otherwise.
		/// </summary>
		public int FieldStride
		{
			get
			{
				if (serverVersion < Version41)
					return StrideLegacy;

				if (serverVersion >= MySqlConnectionBase.ExtendedProtocolVersion)
					return StrideExtended;

				return StrideStandard;
			}
		}

		#region Abstract methods

        public override Encoding GetEncoding()
        {
            return encoding;
	    }

        public override void SetEncoding(Encoding value)
        {
            encoding = value;
        }

		#endregion

		#endregion

		#endregion
	}

	internal class BufferedResult : BufferedResultBase
	{
		#region Public methods

		public BufferedResult(IntPtr result, ConnectionBase connection) : base(result, connection, ReadResultFields(result))
		{
		}

		private static ColumnMetadata[] ReadResultFields(IntPtr result)
		{
			if (result == IntPtr.Zero)
				return null;

			var num = NativeBindings.Instance.mysql_fetch_fields(result);
			var clientInfo = NativeBindings.Instance.GetClientInfo();
			return ReadFields(NativeBindings.Instance.mysql_num_fields(result), num, clientInfo, null);
		}

		#endregion
		#region Protected methods
		public override void Dispose()
		{
			NativeBindings.Instance.mysql_free_result(statementPointer);

			statementPointer = IntPtr.Zero;
			resultPointer = IntPtr.Zero;
		}

		public override void SeekRow(int row)
		{
			NativeBindings.Instance.mysql_data_seek(statementPointer, row);
			endOfData = false;
		}

	    public override bool FetchRow()
		{
			currentRow = null;

			if (endOfData)
				return true;

			var num = statementPointer;
			var num2 = NativeBindings.Instance.mysql_fetch_row(num);
			if (num2 == IntPtr.Zero)
			{
				endOfData = true;
				owner.SetStatus(RowStatus.EndOfData);
				return true;
			}

			var num3 = NativeBindings.Instance.mysql_num_fields(num);
			var num4 = NativeBindings.Instance.mysql_fetch_lengths(num);
			currentRow = CopyRow(num3, num2, num4);

			return false;
		}

		/// <summary>
		/// libmysql returns per-column pointers into one contiguous row block. The lowest non-null
		/// pointer is the block start, and the highest pointer plus its length is the block end.
		/// For example, pointers 1000 and 1010 with length 6 on the last column copy 16 bytes,
		/// giving offsets 0 and 10.
		/// </summary>
		private byte[] CopyRow(int count, IntPtr row, IntPtr lengths)
		{
			var array = new int[count];
			var array2 = new int[count];

			Marshal.Copy(row, array, 0, count);
			Marshal.Copy(lengths, array2, 0, count);

			var maxLengthSize = -1;
			for (var i = 0; i < count; i++)
			{
				// Null columns have a zero pointer and are excluded from the start search. They
				// get offset -1 below.
				if (array[i] != 0)
				{
					if (array[i] < maxLengthSize || maxLengthSize == -1)
						maxLengthSize = array[i];
				}
			}

			var num = 0;
			var num2 = 0;
			for (var j = 0; j < count; j++)
			{
				if (array[j] > num)
				{
					num = array[j];
					num2 = array2[j];
				}
			}

			byte[] array3;
			// If every column is NULL there is no block to copy, and the row data stays null.
			if (maxLengthSize > 0)
			{
				var num3 = num + num2 - maxLengthSize;
				array3 = new byte[num3];
				Marshal.Copy((IntPtr)maxLengthSize, array3, 0, num3);
			}
			else
				array3 = null;

			for (var k = 0; k < count; k++)
			{
				valueOffsets[k] = array[k] == 0 ? -1 : array[k] - maxLengthSize;
				valueLengths[k] = array2[k];
			}

			return array3;
		}

		#region Internal methods/properies

		public override int RowCount()
		{
			return (int)NativeBindings.Instance.mysql_num_rows(statementPointer);
		}

		public override bool AtEnd
		{
			get { return NativeBindings.Instance.mysql_eof(statementPointer) != 0; }
		}

		public override int FieldCount()
		{
			return NativeBindings.Instance.mysql_field_count(resultPointer);
		}
		#endregion

		#endregion
	}

	internal class PreparedResult : BufferedResult
	{
		#region Public methods

		public PreparedResult(IntPtr result, ConnectionBase connection, IntPtr statement, int stride): base(result, connection)
		{
			statementHandle = statement;
			bindStride = stride;

			// Temporal columns are retagged as their prepared forms because the binary protocol
			// returns them as structures, not text. BuildBindBuffer maps them back to wire types.
			if (fields != null)
			{
				for (var i = 0; i < fields.Length; i++)
				{
					switch (fields[i].FieldType)
					{
						case MySqlFieldType.Date:
							fields[i].FieldType = MySqlFieldType.PreparedDate;
							continue;

						case MySqlFieldType.Time:
							fields[i].FieldType = MySqlFieldType.PreparedTime;
							continue;

						case MySqlFieldType.DateTime:
							fields[i].FieldType = MySqlFieldType.PreparedDateTime;
							continue;

						case MySqlFieldType.TimeStamp:
							fields[i].FieldType = MySqlFieldType.PreparedTimeStamp;
							continue;
					}
				}
			}
		}

		#endregion
		#region Protected fields
		private readonly IntPtr statementHandle;
		private readonly int bindStride;
		#endregion

		#region Private fields
		private byte[] resultBuffer;
		private GCHandle bufferHandle;
		private int[] bindOffsets;
		#endregion

		#region Protected methods
		public override bool FetchRow()
		{
			currentRow = null;

			if (endOfData)
				return true;

			// A legacy bind layout is signalled by a stride below the standard size. A return of 1
			// is an error and 100 means no more rows.
			var num = NativeBindings.Instance.FetchStatement(statementHandle, bindStride < ConnectionBase.StrideStandard);
			if (num == 1)
				throw new MySqlError(NativeBindings.Instance.mysql_stmt_errno(statementHandle), NativeBindings.Instance.GetStatementError(statementHandle));

			if (num == 100)
			{
				endOfData = true;
				owner.SetStatus(RowStatus.EndOfData);
				return true;
			}

			currentRow = resultBuffer;
			UpdateOffsets();

			return false;
		}

		public override void Dispose()
		{
			ReleaseBuffer();

			// The pinned buffer is freed before the native result is released.
			if (statementPointer != IntPtr.Zero)
				NativeBindings.Instance.mysql_free_result(statementPointer);

			if (NativeBindings.Instance.mysql_stmt_free_result(statementHandle) != 0)
				ResultHelper.ThrowError(resultPointer);

			statementPointer = IntPtr.Zero;
			resultPointer = IntPtr.Zero;
		}

		public override void SeekRow(int row)
		{
			NativeBindings.Instance.mysql_stmt_data_seek(statementHandle, row);
			endOfData = false;
		}

		#region Internal methods/properies

		public override int RowCount()
		{
			return (int)NativeBindings.Instance.mysql_stmt_num_rows(statementHandle);
		}

		public override int FieldCount()
		{
			return NativeBindings.Instance.mysql_stmt_field_count(statementHandle);
		}

		#endregion
		#endregion

		#region Private methods
		private void ReleaseBuffer()
		{
			// The pinned handle must be freed, or the managed buffer stays pinned for good.
			if (resultBuffer != null && bufferHandle.IsAllocated)
			{
				bufferHandle.Free();
				resultBuffer = null;
			}
		}

		public override void BindResults()
		{
			if (valueOffsets.Length == 0)
				return;

			if (NativeBindings.Instance.BindResult(statementHandle, BuildBindBuffer(), bindStride < ConnectionBase.StrideStandard) != 0)
				ResultHelper.ThrowError(resultPointer);
		}

		/// <summary>
		/// Sizes each column's slot. Temporal columns get 36 bytes and numeric columns their native
		/// width. Other columns get their display length, capped at 65536 and using 65536 when it
		/// is zero or out of range. Each slot is prefixed by an 8-byte length/null header inside
		/// one pinned buffer.
		/// </summary>
		private byte[] BuildBindBuffer()
		{
			ColumnMetadata[] array = fields;
			var num = array == null ? 0 : array.Length;
			var array3 = (bindOffsets = new int[num]);

            var array4 = new int[num];
			var array5 = new byte[num * bindStride];
			var maxLengthSize = 0;
			for (var i = 0; i < num; i++)
			{
				var num2 = 0;
				var bsf = array[i].FieldType;

                switch (bsf)
				{
                    case MySqlFieldType.Decimal:
                    {
                        num2 = 255;
                        break;
                    }

					case MySqlFieldType.Tiny:
					case MySqlFieldType.UTiny:
					{
						num2 = 1;
						break;
					}

					case MySqlFieldType.Short:
					case MySqlFieldType.UShort:
					case MySqlFieldType.Year:
					{
						num2 = 2;
						break;
					}

					case MySqlFieldType.Int24:
					case MySqlFieldType.Long:
					case MySqlFieldType.ULong:
					{
						num2 = 4;
						break;
					}

					case MySqlFieldType.LongLong:
					case MySqlFieldType.ULongLong:
					{
						num2 = 8;
						break;
					}

					case MySqlFieldType.Float:
					{
						num2 = 4;
						break;
					}

					case MySqlFieldType.Double:
					{
						num2 = 8;
						break;
					}

					case MySqlFieldType.Date:
					case MySqlFieldType.Time:
					case MySqlFieldType.DateTime:
					case MySqlFieldType.TimeStamp:
					case MySqlFieldType.PreparedDate:
					case MySqlFieldType.PreparedTime:
					case MySqlFieldType.PreparedDateTime:
					case MySqlFieldType.PreparedTimeStamp:
					{
						num2 = 36;
						break;
					}

					default:
					{
						if (array[i].DisplayLength > 0 && array[i].DisplayLength < 65536)
							num2 = array[i].DisplayLength;
						else
							num2 = 65536;

						break;
					}
				}

				array4[i] = num2;
				maxLengthSize += num2 + 8;
			}

			// The pinned buffer is replaced only when its total size changes. The old handle is
			// freed first.
			if (resultBuffer == null || resultBuffer.Length != maxLengthSize)
			{
				ReleaseBuffer();
				resultBuffer = new byte[maxLengthSize];
				bufferHandle = GCHandle.Alloc(resultBuffer, GCHandleType.Pinned);
			}

			var ptr = bufferHandle.AddrOfPinnedObject();
			var num3 = ptr.ToInt32();
			var maxLengthSize2 = 0;
			var num4 = 0;
			for (var j = 0; j < num; j++)
			{
				var num2 = array4[j];
				var num5 = 0;

				WriteInt32Le(array5, maxLengthSize2 + 0, num3);
				WriteInt32Le(array5, maxLengthSize2 + 4, num3 + 4);
				WriteInt32Le(array5, maxLengthSize2 + 8, num3 + 8);
				if (bindStride >= ConnectionBase.StrideExtended)
				{
					num5 = 4;
					WriteInt32Le(array5, maxLengthSize2 + 8 + num5, 0);
				}

				var bsf = array[j].FieldType;
				switch (bsf)
				{
					case MySqlFieldType.Year:
					{
						bsf = MySqlFieldType.UShort;
						break;
					}

					case MySqlFieldType.Int24:
					{
						bsf = MySqlFieldType.Long;
						break;
					}

					case MySqlFieldType.Decimal:
					{
						bsf = MySqlFieldType.VarString;
						break;
					}

					case MySqlFieldType.Binary:
					{
						bsf = MySqlFieldType.String;
						break;
					}

					case MySqlFieldType.VarBinary:
					{
						bsf = MySqlFieldType.VarString;
						break;
					}

					case MySqlFieldType.Text:
					{
						bsf = MySqlFieldType.Blob;
						break;
					}

					case MySqlFieldType.PreparedDate:
					{
						bsf = MySqlFieldType.Date;
						break;
					}

					case MySqlFieldType.PreparedDateTime:
					{
						bsf = MySqlFieldType.DateTime;
						break;
					}

					case MySqlFieldType.PreparedTime:
					{
						bsf = MySqlFieldType.Time;
						break;
					}

					case MySqlFieldType.PreparedTimeStamp:
					{
						bsf = MySqlFieldType.TimeStamp;
						break;
					}
				}

				// After the wire-type mapping, unsigned types become their signed counterparts,
				// and the separate is_unsigned flag tells the client to treat them as unsigned.
				if (array[j].IsUnsigned())
					bsf = ToSignedType(ref bsf);

				WriteInt32Le(array5, maxLengthSize2 + 12 + num5, (int)bsf);
				WriteInt32Le(array5, maxLengthSize2 + 16 + num5, num2);
				if (bindStride >= ConnectionBase.StrideStandard)
				{
					num5 = 0;
					if (bindStride >= ConnectionBase.StrideExtended)
						num5 = 5;

					array5[maxLengthSize2 + 40 + num5] = (byte)(array[j].IsUnsigned() ? 1 : 0);
					array5[maxLengthSize2 + 42 + num5] = (byte)(array[j].IsNotNull() ? 0 : 1);
				}

				// Each slot's capacity is pre-written into its length word. bindOffsets records
				// where the data starts, 8 bytes past the header.
				WriteInt32Le(resultBuffer, num4, num2);
				array3[j] = num4 + 8;

				maxLengthSize2 += bindStride;
				num2 += 8;
				num4 += num2;
				num3 += num2;
			}

			return array5;
		}

		private static void WriteInt32Le(byte[] buffer, int offset, int value)
		{
			buffer[offset] = (byte)value;
			buffer[offset + 1] = (byte)(value >> 8);
			buffer[offset + 2] = (byte)(value >> 16);
			buffer[offset + 3] = (byte)(value >> 24);
		}

		/// <summary>
		/// After each fetch, the client has rewritten each header. It holds the actual length at
		/// data-8 and a nonzero null flag at data-4, which becomes offset -1.
		/// </summary>
		private void UpdateOffsets()
		{
			for (var i = 0; i < fields.Length; i++)
			{
				var num = bindOffsets[i];
				int length = ByteReader.ReadInt32(resultBuffer, num - 8);
				var num2 = ByteReader.ReadInt32(resultBuffer, num - 4);

                valueOffsets[i] = num2 == 0 ? num : -1;
                valueLengths[i] = length;
			}
		}

		#endregion
	}
#endif
}

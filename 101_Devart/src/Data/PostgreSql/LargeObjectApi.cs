/*
 * Runs PostgreSQL's old 2.0 frontend/backend protocol, including its large-object calls.
 * LargeObjectApi looks up the oids of the server's large-object functions once. It then turns each
 * call into a function-call request whose arguments are packed as big-endian integers or raw
 * bytes. Protocol20 handles the 2.0 message formats for startup, authentication, queries, row
 * descriptions, rows with a null bitmap, notices and function calls, and does its I/O through
 * PacketStream. PacketStream collects outgoing bytes in an in-memory buffer that reaches the
 * transport only on FlushOutputBuffer, and it reads network-order integers and null-terminated
 * strings straight from the transport.
 */
using Devart.Common.Devart.Data.PostgreSql94180;
using System;
using System.IO;
using System.Collections;

namespace Devart.Data.PostgreSql
{
	/// <summary>
	/// Issues large-object operations as server function calls. The oids are loaded in the
	/// constructor, so the connection must be able to run a query at that point.
	/// </summary>
	internal class LargeObjectApi
	{
		/// <summary>
		/// Used both to run the oid lookup query and to send every function call.
		/// </summary>
		private PostgreSqlConnection connection;

		/// <summary>
		/// Each oid field stays 0 if the lookup query returned no row for its function name.
		/// </summary>
		private int createOid;

		private int openOid;

		private int seekOid;

		private int tellOid;

		private int truncateOid;

		private int readOid;

		private int writeOid;

		private int closeOid;

		private int unlinkOid;

		public LargeObjectApi(PostgreSqlConnection A_0)
		{
			connection = A_0;
			LoadFunctionOids();
		}

		public int Create()
		{
			// Each integer array starts with the function oid, followed by the call's arguments;
			// here the single argument is 0.
			return connection.SendIntegers(new int[] { createOid, 0 });
		}

		public int Open(int A_0, int A_1)
		{
			// Arguments A_0 and A_1 are passed through unchanged, and the integer that
			// SendIntegers returns is returned.
			return connection.SendIntegers(new int[] { openOid, A_0, A_1 });
		}

		public int Seek(int A_0, int A_1, int A_2)
		{
			return connection.SendIntegers(new int[] { seekOid, A_0, A_1, A_2 });
		}

		public int Tell(int A_0)
		{
			return connection.SendIntegers(new int[] { tellOid, A_0 });
		}

		public int Truncate(int A_0, int A_1)
		{
			return connection.SendIntegers(new int[] { truncateOid, A_0, A_1 });
		}

		public int Read(int A_0, byte[] A_1, int A_2, int A_3)
		{
			// NetworkToHostOrder and HostToNetworkOrder perform the same byte swap, so on a
			// little-endian host this yields big-endian bytes: 1 becomes 00 00 00 01.
			byte[] publicBytes = BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(A_0));
			byte[] publicBytes2 = BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(A_3));
			// The two 4-byte arguments are A_0 and A_3. The result bytes land in A_1 starting at
			// A_2, so A_1 needs room for them from that offset. No offset or length arrays are
			// passed, so each argument array is sent whole.
			return connection.SendPacket(readOid, new byte[2][]
			{
				publicBytes,
				publicBytes2
			}, null, null, A_1, A_2);
		}

		public int Write(int A_0, byte[] A_1, int A_2, int A_3)
		{
			byte[] publicBytes = BitConverter.GetBytes(System.Net.IPAddress.NetworkToHostOrder(A_0));
			// Receives the 4-byte result, so the reply must fit in four bytes.
			byte[] array = new byte[4];
			// The offset and length arrays let the second argument be just A_3 bytes of A_1
			// starting at A_2, without copying, while the first argument uses all 4 bytes of its
			// array.
			connection.SendPacket(writeOid, new byte[2][]
			{
				publicBytes,
				A_1
			}, new int[2]
			{
				0,
				A_2
			}, new int[2]
			{
				4,
				A_3
			}, array, 0);
			// Converts the big-endian reply back to host order.
			return System.Net.IPAddress.HostToNetworkOrder(BitConverter.ToInt32(array, 0));
		}

		public void Close(int A_0)
		{
			connection.SendIntegers(new int[] { closeOid, A_0 });
		}

		public void Unlink(int A_0)
		{
			connection.SendIntegers(new int[] { unlinkOid, A_0 });
		}

		private void LoadFunctionOids()
		{
			// Restricting the query to the pg_catalog namespace keeps same-named functions in
			// other schemas out of the result.
			string commandText = "SELECT proname, oid FROM pg_catalog.pg_proc WHERE \r\n        proname IN ('lo_open', 'lo_close', 'lo_creat', 'lo_unlink',\r\n        'lo_lseek', 'lo_tell', 'loread', 'lowrite', 'lo_truncate') AND pronamespace = (\r\n        SELECT oid FROM pg_catalog.pg_namespace WHERE nspname = 'pg_catalog')";
			using (PgSqlResultReader command = new PgSqlResultReader(connection.ServerConnection, commandText, true, true))
			{
				PgSqlDataReader reader = new PgSqlDataReader(connection, command);
				reader.Initialize();
				while (reader.Read())
				{
					string name = reader.GetString(0);
					// Names not listed are ignored, and a repeated name keeps the oid of the last
					// row read.
					switch (name)
					{
					case "lo_creat":
						createOid = reader.GetInt32(1);
						break;
					case "lo_open":
						openOid = reader.GetInt32(1);
						break;
					case "lo_lseek":
						seekOid = reader.GetInt32(1);
						break;
					case "lo_tell":
						tellOid = reader.GetInt32(1);
						break;
					case "lo_truncate":
						truncateOid = reader.GetInt32(1);
						break;
					case "lowrite":
						writeOid = reader.GetInt32(1);
						break;
					case "loread":
						readOid = reader.GetInt32(1);
						break;
					case "lo_close":
						closeOid = reader.GetInt32(1);
						break;
					case "lo_unlink":
						unlinkOid = reader.GetInt32(1);
						break;
					}
				}
			}
		}
	}
	/// <summary>
	/// Holds metadata collection names as static strings; the static constructor sets each one to
	/// its own field name, e.g. Tables is "Tables".
	/// </summary>
	internal class MetadataCollectionNames 
	{
		public static readonly string CompositeTypeAttributes;

		public static readonly string MetadataCollections;

		public static readonly string ReservedWords;

		public static readonly string Users;

		public static readonly string UserPrivileges;

		public static readonly string Groups;

		public static readonly string DataSourceInformation;

		public static readonly string Databases;

		public static readonly string Schemas;

		public static readonly string Tables;

		public static readonly string Columns;

		public static readonly string UniqueKeys;

		public static readonly string PrimaryKeys;

		public static readonly string ForeignKeys;

		public static readonly string ForeignKeyColumns;

		public static readonly string Views;

		public static readonly string Indexes;

		public static readonly string IndexColumns;

		public static readonly string Procedures;

		public static readonly string Functions;

		public static readonly string AggregateFunctions;

		public static readonly string Arguments;

		public static readonly string Sequences;

		public static readonly string Triggers;

		public static readonly string DataTypes;

		public static readonly string Types;

		public static readonly string NestedTables;

		public static readonly string Operators;

		public static readonly string OperatorClasses;

		public static readonly string Conversions;

		public static readonly string Casts;

		public static readonly string Domains;

		public static readonly string Languages;

		public static readonly string Rules;

		public static readonly string Restrictions;

		static MetadataCollectionNames()
		{
			CompositeTypeAttributes = "CompositeTypeAttributes";
			MetadataCollections = "MetadataCollections";
			ReservedWords = "ReservedWords";
			Users = "Users";
			UserPrivileges = "UserPrivileges";
			Groups = "Groups";
			DataSourceInformation = "DataSourceInformation";
			Databases = "Databases";
			Schemas = "Schemas";
			Tables = "Tables";
			Columns = "Columns";
			UniqueKeys = "UniqueKeys";
			PrimaryKeys = "PrimaryKeys";
			ForeignKeys = "ForeignKeys";
			ForeignKeyColumns = "ForeignKeyColumns";
			Views = "Views";
			Indexes = "Indexes";
			IndexColumns = "IndexColumns";
			Procedures = "Procedures";
			Functions = "Functions";
			AggregateFunctions = "AggregateFunctions";
			Arguments = "Arguments";
			Sequences = "Sequences";
			Triggers = "Triggers";
			DataTypes = "DataTypes";
			Types = "Types";
			NestedTables = "NestedTables";
			Operators = "Operators";
			OperatorClasses = "OperatorClasses";
			Conversions = "Conversions";
			Casts = "Casts";
			Domains = "Domains";
			Languages = "Languages";
			Rules = "Rules";
			Restrictions = "Restrictions";
		}
	}
	/// <summary>
	/// Speaks protocol 2.0. The command-tracking hooks of the 3.0 flow throw NotSupportedException,
	/// messages carry no length word, and rows start with a null bitmap.
	/// </summary>
	internal class Protocol20 : ProtocolHandler
	{
		/// <summary>
		/// Null flags of the current row, filled by FetchRow in cursor mode and read by
		/// ReadPacketSize; true means the column is null.
		/// </summary>
		private bool[] nullFlags;

		public override ProtocolVersion Version
		{
			get
			{
				return ProtocolVersion.Ver20;
			}
		}

		public Protocol20(PostgreSqlConnection A_0)
			: base(A_0)
		{
		}

		public override void StartCommand(PgSqlResultReader A_0)
		{
			throw new NotSupportedException("Supported in 3.0 protocol only");
		}

		public override void EndCommand(PgSqlResultReader A_0)
		{
			throw new NotSupportedException("Supported in 3.0 protocol only");
		}

		public override void OnCommandError(PgSqlResultReader A_0)
		{
			throw new NotSupportedException("Supported in 3.0 protocol only");
		}

		public override void OnCommandCancel(PgSqlResultReader A_0)
		{
			throw new NotSupportedException("Supported in 3.0 protocol only");
		}

		/// <summary>
		/// Checks the channel by running SELECT 1 through FinishCommand and returns true when that
		/// completes. On any failure it rethrows when A_1 is true and otherwise returns false.
		/// </summary>
		public override bool ReadMessages(bool A_0, bool A_1)
		{
			try
			{
				FinishCommand(new PgSqlResultReader(this, "SELECT 1", true), true, false, A_0);
				return true;
			}
			catch
			{
				if (A_1)
				{
					throw;
				}
				return false;
			}
		}

		public override void ResetCommand(PgSqlResultReader A_0)
		{
			base.ResetCommand(A_0);
			CurrentCommand = null;
		}

		/// <summary>
		/// Sends a function call and reads its result. A_0 is the function oid and A_1 the
		/// arguments, with optional per-argument offsets A_2 and lengths A_3. The result bytes are
		/// copied into A_4 at A_5 and their count is returned.
		/// </summary>
		internal override int ReadRows(int A_0, byte[][] A_1, int[] A_2, int[] A_3, byte[] A_4, int A_5)
		{
			int i = 16;

			// calculate full command length
			for (int i1 = 0; i1 < A_1.Length; i1++)
				if (A_1[i1] == null)
					i += 4;
				else
				{
					int len = A_1[i1].Length;
					if (A_3 != null)
						len = A_3[i1];
					i += 4 + len;
				}

			// send command
			Stream.WriteChar('F');
			// Layout after 'F': a one-space string with its terminator, the function oid, the
			// argument count, then each argument as a length and its bytes, or -1 for a null.
			Stream.WriteString(" ");
			Stream.WriteInt32(A_0);
			Stream.WriteInt32(A_1.Length);
			for (int i1 = 0; i1 < A_1.Length; i1++)
				if (A_1[i1] == null)
					Stream.WriteInt32(-1);
				else
				{
					int off = 0;
					int len = A_1[i1].Length;
					if (A_2 != null)
						off = A_2[i1];
					if (A_3 != null)
						len = A_3[i1];
					Stream.WriteInt32(len);
					Stream.WriteBytesRange(A_1[i1], off, len);
				}

			// Everything above was only buffered; Flush sends it before any reply is awaited.
			Flush();
			ReceiveUntilReady(true);

			int n = 0;

			bool cont = true;
			// 'G' carries a length and that many result bytes, copied into A_4 at A_5, so A_4 must
			// have room for them. '0' ends the call, and any other code is an error. With no 'G'
			// the return is 0; with several, each overwrites the same place and the last length is
			// returned.
			while (cont)
			{
				char c1 = Stream.ReadChar();
				switch (c1)
				{
					case 'G':
						n = Stream.ReadInt32();
						Stream.ReadBytes(A_4, A_5, n);
						break;

					case '0':
						cont = false;
						break;

					default:
						throw new PgSqlException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Unexpected_Server_Response"));
				}
			}
			ReceiveUntilReady(true);

			return n;
		}

		protected override void SendCleartextPassword(string A_0)
		{
			// The length word counts itself (4), the characters and the terminator: "secret" gives
			// 4 + 6 + 1 = 11.
			Stream.WriteInt32(4 + A_0.Length + 1);
			Stream.WriteString(A_0);
			Flush();
		}

		protected override void SendCryptPassword(string A_0)
		{
			// The 2-character salt follows on the stream and must be read before answering.
			byte[] bytes = new byte[2];
			bytes[0] = (byte)Stream.ReadChar();
			bytes[1] = (byte)Stream.ReadChar();

			string pwd = ByteStringHelper.Crypt(System.Text.Encoding.ASCII.GetString(bytes, 0, 2), A_0);
			Stream.WriteInt32(4 + pwd.Length + 1);
			Stream.WriteString(pwd);
			Flush();
		}

		protected override void SendMd5Password(string A_0, string A_1)
		{
			// The 4-byte salt is read from the stream and handed to ComputeMd5Hash with A_0 and
			// A_1. The result is written as is, with no length added here.
			byte[] authSchema = new byte[4];
			authSchema[0] = (byte)Stream.ReadChar();
			authSchema[1] = (byte)Stream.ReadChar();
			authSchema[2] = (byte)Stream.ReadChar();
			authSchema[3] = (byte)Stream.ReadChar();

			byte[] data = ComputeMd5Hash(A_0, A_1, authSchema);

			Stream.WriteBytes(data);
			Flush();
		}

		protected override void SendAuthData(byte[] A_0)
		{
			// The length word counts its own 4 bytes plus the data.
			Stream.WriteInt32(4 + A_0.Length);
			Stream.WriteBytes(A_0);
			Flush();
		}

		protected override void SendSaslInitial(string A_0, string A_1, string A_2)
		{
			throw new PgSqlException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("Auth_Method_NotSupported"));
		}

		protected override void SendStartupPacket(string A_0, string A_1)
		{
			// Total size of the fixed packet: 4 for the length + 4 for the version + 64 + 32 +
			// three 64-byte fields = 296.
			Stream.WriteInt32(296);

			// 131072 is 2 << 16, version 2.0 in the major << 16 | minor layout.
			Stream.WriteInt32(131072);
			// Each field is padded with zero characters to its width. A longer value is not cut,
			// so A_0 must stay within 64 and A_1 within 32 characters for the layout to hold.
			Stream.WritePaddedString(A_0, 64);
			Stream.WritePaddedString(A_1, 32);
			Stream.WritePaddedString("", 64);
			Stream.WritePaddedString("", 64);
			Stream.WritePaddedString("", 64);
			Flush();
		}

		protected override bool HandleMessage(char A_0, bool A_1, bool A_2)
		{
			switch (A_0)
			{
				// For 'I' two bytes are read and dropped and false is returned; for 'P' a name
				// string is read and true is returned.
				case 'I':
					Stream.ReadInt16();
					return false;
				case 'P':
					Stream.ReadNullTerminatedString();
					return true;
				default:
					return base.HandleMessage(A_0, A_1, A_2);
			}
		}

		protected override int ReadMessageLength()
		{
			// 2.0 messages have no length word, so nothing is read here.
			return 0;
		}

		protected override void ReadNotification()
		{
			// A 2.0 notification carries only a process id and a name, so an empty string is
			// passed as the payload.
			int notificationID = Stream.ReadInt32();
			string text = Stream.ReadNullTerminatedString();

			Connection.SetSessionInfo(notificationID, text, string.Empty);
		}

		protected override bool FetchRow(bool A_0)
		{
			// The row's null bitmap is read first, into the buffer sized in ReadRowDescription.
			Stream.FillBuffer(CurrentCommand.Buffer());

			// Bits are tested from the most significant bit of each byte, and a clear bit means
			// null. With 3 columns and bitmap byte 0xA0 (1010 0000), columns 0 and 2 have values
			// and column 1 is null.
			int mask = 0x80;
			int maskPos = 0;

			// In cursor mode only the flags are stored and false is returned. The values stay on
			// the stream for ReadPacketSize, with pendingBuffers starting at the column count.
			if (CurrentCommand.UsesCursor())
			{
				pendingBuffers = CurrentCommand.ColumnCount();
				nullFlags = new bool[CurrentCommand.ColumnCount()];
				for (int i = 0; i < CurrentCommand.ColumnCount(); i++)
				{
					nullFlags[i] = ((CurrentCommand.Buffer()[maskPos] & mask) == 0);

					mask >>= 1;
					if (mask == 0)
					{
						maskPos++;
						mask = 0x80;
					}
				}
				return false;
			}
			else
			{
				for (int i = 0; i < CurrentCommand.ColumnCount(); i++)
				{
					bool isNull = ((CurrentCommand.Buffer()[maskPos] & mask) == 0);

					mask >>= 1;
					if (mask == 0)
					{
						maskPos++;
						mask = 0x80;
					}

					// get the data
					if (isNull)
						CurrentCommand.RowValues().Add(null);
					else
					{
						// The length word includes its own 4 bytes, so 9 means 5 data bytes; a
						// negative result is clamped to 0.
						int nValLen = Stream.ReadInt32() - 4;
						if (nValLen < 0) {nValLen = 0;}
						byte[] val = Stream.ReadByteArray(nValLen);

						// When A_0 is true the bytes are still read, which keeps the stream
						// aligned, but they are not stored. Nulls are added either way.
						if (!A_0)
							CurrentCommand.RowValues().Add(val);
					}
				}

				return true;
			}
		}

		protected override void ReadRowDescription()
		{
			// Each field brings a name, a type oid (Int32), a type size (Int16) and a type
			// modifier (Int32).
			int nFields = Stream.ReadInt16();
			ColumnDescriptor[] bd = new ColumnDescriptor[nFields];
			int num3 = 1;

			for (int i = 0; i < nFields; i++)
			{
				ColumnDescriptor column = new ColumnDescriptor();
				column.Name = Stream.ReadNullTerminatedString();
				// Unnamed columns all arrive as ?column?; numbering them ?column1?, ?column2? in
				// order keeps the names distinct.
				if (column.Name == "?column?")
				{
					column.Name = string.Format("?column{0}?", (object)num3);
					num3++;
				}
				column.TypeOid = Stream.ReadInt32();
				column.TypeSize = Stream.ReadInt16();
				column.TypeModifier = Stream.ReadInt32();

				// A column whose oid matches the connection's geometry or geography oid gets data
				// type 0x11; every other column goes through DataTypeMap.a.
				if (Connection != null && (Connection.GeometryOid == column.TypeOid || Connection.GeographyOid == column.TypeOid))
					column.DataType = 0x11;
				else column.DataType = (int)DataTypeMap.a(column.TypeOid, true);

				bd[i] = column;
			}

			CurrentCommand.SetColumnCount(nFields);
			CurrentCommand.SetColumns(bd);
			// The bitmap has one bit per column, rounded up to whole bytes: 9 columns need (9 + 7)
			// / 8 = 2 bytes.
			CurrentCommand.SetBuffer(new byte[((nFields + 7) / 8)]);
			CurrentCommand.SetRowValues(new ArrayList());
		}

		protected override void SendQuery(PgSqlResultReader A_0)
		{
			// The state changes before any byte is written.
			ChangeState(ProtocolState.Executing, A_0);

			Stream.WriteChar('Q');
			Stream.WriteString(A_0.CommandText());
			Flush();
		}

		protected override PgError ParseMessage(char A_0)
		{
			// The notice is a single string, and the text before the first colon is taken as the
			// severity. "ERROR:  bad x: y" gives severity "ERROR" and message "bad x: y". Without
			// a colon, the severity stays ServerTimeZone.SeverityError.
			string severity = ServerTimeZone.SeverityError;
			string message = Stream.ReadNullTerminatedString();

			string[] parts = message.Split(new char[] { ':' }, 2);
			if (parts.Length == 2)
			{
				severity = parts[0].Trim();
				message = parts[1].Trim();
			}
			else
				message = parts[0].Trim();
			return new PgError(severity, message);
		}

		protected override int ReadPacketSize()
		{
			int len;
			// The column index is ColumnCount minus pendingBuffers: with 4 columns it is column 0
			// when 4 are pending and column 3 when 1 is pending. A null column returns -1 with no
			// bytes read. Otherwise the result is the length word minus its own 4 bytes, clamped
			// at 0.
			if (nullFlags[CurrentCommand.ColumnCount() - pendingBuffers])
				len = -1;
			else
			{
				len = Stream.ReadInt32() - 4;
				if (len < 0)
					len = 0;
			}
			return len;
		}
	}
	internal sealed partial class PacketStream
	{
		/// <summary>
		/// When this is an SslClientStream, SSL negotiation, FlushTransport and end-point lookup go
		/// through it.
		/// </summary>
		private Devart.Common.ConnectionBase connection;

		/// <summary>
		/// All reads and writes use this stream; writes reach it only in WriteToTransport.
		/// </summary>
		private Stream transport;

		private System.Text.Encoding encoding;

		private bool binaryMode;

		/// <summary>
		/// Holds pending outgoing bytes. It is null after Reset, which makes every buffered write
		/// throw.
		/// </summary>
		private MemoryStream outputBuffer;

		private const int DefaultBufferSize = 65536;

		private bool sslEnabled;

		/// <summary>
		/// Uses UTF-8 until SetEncoding changes it.
		/// </summary>
		public PacketStream(string A_0, int A_1, int A_2, ClientInfo A_3, ClientCertificateOptions A_4, Devart.Common.ConnectionParameters A_5, Devart.Common.CertificateSet A_6, Devart.Common.ProtocolLog A_7, int A_8, bool A_9)
			: this(A_0, A_1, System.Text.Encoding.UTF8, A_2, A_3, A_4, A_5, A_6, A_7, A_8, A_9)
		{
		}

		/// <summary>
		/// Closes and drops the connection, output buffer and transport, in that order, and clears
		/// the binary, message-start and SSL state.
		/// </summary>
		public void Reset()
		{
			binaryMode = false;
			messageStart = -1;
			if (connection != null)
			{
				connection.Close();
				connection = null;
			}
			if (outputBuffer != null)
			{
				outputBuffer.Close();
				outputBuffer = null;
			}
			if (transport != null)
			{
				transport.Close();
				transport = null;
			}
			sslEnabled = false;
		}

		public void FlushTransport()
		{
			if (connection is Devart.Common.SslClientStream)
			{
				(connection as Devart.Common.SslClientStream).InitializeCrypto();
			}
		}

		/// <summary>
		/// Unwraps one level of inner exception. Socket error 10035 is absorbed with a 10 ms sleep
		/// so the caller may retry; anything else becomes a PgSqlException with SQLSTATE 08006,
		/// connection failure.
		/// </summary>
		private void HandleIoError(Exception A_0)
		{
			if (A_0.InnerException != null)
			{
				A_0 = A_0.InnerException;
			}
			System.Net.Sockets.SocketException ex = A_0 as System.Net.Sockets.SocketException;
			if (ex != null && ex.ErrorCode == 10035)
			{
				System.Threading.Thread.Sleep(10);
				return;
			}
			throw new PgSqlException(A_0.Message, "08006", A_0);
		}

		/// <summary>
		/// Shared scratch space for the small readers: ReadInt32 uses bytes 0-3, ReadInt16 bytes
		/// 2-3, and ReadChar and ReadByte byte 0. Each result must be taken before the next read.
		/// </summary>
		private byte[] readBuffer;

		public int ReadInt32()
		{
			ReadBytes(readBuffer, 0, 4);
			return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt32(readBuffer, 0));
		}

		public short ReadInt16()
		{
			ReadBytes(readBuffer, 2, 2);
			return System.Net.IPAddress.NetworkToHostOrder(BitConverter.ToInt16(readBuffer, 2));
		}

		public char ReadChar()
		{
			ReadBytes(readBuffer, 0, 1);
			// The byte is widened to a char without decoding, so only single-byte codes come back
			// intact.
			return (char)readBuffer[0];
		}

		public byte ReadByte()
		{
			ReadBytes(readBuffer, 0, 1);
			return readBuffer[0];
		}

		public string ReadNullTerminatedString()
		{
			int num = 0;
			// Starts with 512 bytes and doubles when full, so a 600-byte string grows the array to
			// 1024. The terminator is consumed but not stored, and decoding uses the current
			// encoding.
			byte[] array = new byte[512];
			while (true)
			{
				byte b = ReadByte();
				if (b == 0)
				{
					break;
				}
				int num2;
				byte[] array2;
				if (num >= array.Length)
				{
					num2 = array.Length * 2;
					array2 = new byte[num2];
					array.CopyTo(array2, 0);
					array = array2;
				}
				array[num] = b;
				num++;
			}
			return encoding.GetString(array, 0, num);
		}

		public string ReadFixedString(int A_0)
		{
			byte[] array = ReadByteArray(A_0);
			// Decodes exactly A_0 bytes with the current encoding.
			return encoding.GetString(array, 0, A_0);
		}

		public void FillBuffer(byte[] A_0)
		{
			ReadBytes(A_0, 0, A_0.Length);
		}

		/// <summary>
		/// Loops because a single Read may return fewer bytes than asked. If the transport reports
		/// end of stream first, it stops without error and leaves the rest of the range unchanged.
		/// </summary>
		public void ReadBytes(byte[] A_0, int A_1, int A_2)
		{
			int read = 0;
			while (read < A_2)
			{
				int count = transport.Read(A_0, A_1 + read, A_2 - read);
				if (count <= 0)
				{
					break;
				}
				read += count;
			}
		}

		public byte[] ReadByteArray(int A_0)
		{
			byte[] array = new byte[A_0];
			ReadBytes(array, 0, A_0);
			return array;
		}

		public void WriteString(string A_0)
		{
			if (transport == null)
			{
				throw new PgSqlException("Stream closed");
			}
			// A transport that cannot write makes the write return quietly, with nothing buffered.
			if (!transport.CanWrite)
			{
				return;
			}
			// The terminator is appended before encoding, so it is written as the encoding's zero
			// byte.
			byte[] bytes = encoding.GetBytes(A_0 + "\0");
			BufferBytes(bytes, 0, bytes.Length);
		}

		public void WritePaddedString(string A_0, int A_1)
		{
			if (transport == null)
			{
				throw new PgSqlException("Stream closed");
			}
			if (!transport.CanWrite)
			{
				return;
			}
			// The width counts characters, not bytes.
			byte[] bytes = encoding.GetBytes(A_0.PadRight(A_1, '\0'));
			BufferBytes(bytes, 0, bytes.Length);
		}

		public void WriteInt32(int A_0)
		{
			// Position -1 means append at the current end.
			WriteInt32At(A_0, -1);
		}

		public void WriteInt32At(int A_0, int A_1)
		{
			if (transport == null)
			{
				throw new PgSqlException("Stream closed");
			}
			if (!transport.CanWrite)
			{
				return;
			}
			// Writes the value big-endian: 1 becomes 00 00 00 01.
			BufferBytesAt(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(A_0)), 0, 4, A_1);
		}

		public void WriteInt16(short A_0)
		{
			if (transport == null)
			{
				throw new PgSqlException("Stream closed");
			}
			if (!transport.CanWrite)
			{
				return;
			}
			BufferBytes(BitConverter.GetBytes(System.Net.IPAddress.HostToNetworkOrder(A_0)), 0, 2);
		}

		public void WriteChar(char A_0)
		{
			if (transport == null)
			{
				throw new PgSqlException("Stream closed");
			}
			if (!transport.CanWrite)
			{
				return;
			}
			BufferBytes(new byte[]
			{
				(byte)A_0
			}, 0, 1);
		}

		public void WriteBytes(byte[] A_0)
		{
			BufferBytes(A_0, 0, A_0.Length);
		}

		public void WriteBytesRange(byte[] A_0, int A_1, int A_2)
		{
			if (transport == null)
			{
				throw new PgSqlException("Stream closed");
			}
			if (!transport.CanWrite)
			{
				return;
			}
			BufferBytes(A_0, A_1, A_2);
		}

		private void BufferBytes(byte[] A_0, int A_1, int A_2)
		{
			BufferBytesAt(A_0, A_1, A_2, -1);
		}

		/// <summary>
		/// With A_3 at -1 the bytes are appended. Otherwise they overwrite from A_3, and the
		/// position goes back if the patch ended earlier: writing 4 bytes at 5 with the position at
		/// 20 leaves it at 20. IO and socket errors become PgSqlException with SQLSTATE 08006.
		/// </summary>
		private void BufferBytesAt(byte[] A_0, int A_1, int A_2, int A_3)
		{
			try
			{
				if (outputBuffer == null)
				{
					throw new PgSqlException("Stream already closed!!!", "08006", null);
				}
				if (A_3 > -1)
				{
					int position = (int)outputBuffer.Position;
					outputBuffer.Seek((long)A_3, SeekOrigin.Begin);
					outputBuffer.Write(A_0, A_1, A_2);
					if (outputBuffer.Position < position)
					{
						outputBuffer.Position = position;
					}
				}
				else
				{
					outputBuffer.Write(A_0, A_1, A_2);
				}
			}
			catch (IOException ex)
			{
				if (transport != null)
				{
					if (ex.InnerException != null)
					{
						throw new PgSqlException(ex.Message, "08006", ex.InnerException);
					}
					throw new PgSqlException(ex.Message, "08006", ex);
				}
				throw new PgSqlException("Stream already closed!!!", "08006", ex);
			}
			catch (System.Net.Sockets.SocketException ex2)
			{
				if (ex2.InnerException != null)
				{
					throw new PgSqlException(ex2.Message, "08006", ex2.InnerException);
				}
				throw new PgSqlException(ex2.Message, "08006", ex2);
			}
		}

		public bool FlushOutputBuffer()
		{
			if (outputBuffer.Length > 0L)
			{
				// The buffer is emptied before the write, so bytes from a failed write are not
				// sent again on the next flush.
				byte[] array = outputBuffer.ToArray();
				outputBuffer.Position = 0L;
				outputBuffer.SetLength(0L);
				WriteToTransport(array, 0, array.Length);
				// A buffer that grew to 1 MiB or more is shrunk to 64 KiB and a collection is
				// forced.
				if (outputBuffer.Capacity >= 1048576)
				{
					outputBuffer.Capacity = 65536;
					GC.Collect();
				}
				// True means bytes were handed to the transport; false means the buffer was empty.
				return true;
			}
			return false;
		}

		private void WriteToTransport(byte[] A_0, int A_1, int A_2)
		{
			try
			{
				transport.Write(A_0, A_1, A_2);
			}
			catch (IOException ex)
			{
				if (transport != null)
				{
					if (ex.InnerException != null)
					{
						throw new PgSqlException(ex.Message, "08006", ex.InnerException);
					}
					throw new PgSqlException(ex.Message, "08006", ex);
				}
				throw new PgSqlException("Stream already closed!!!", "08006", ex);
			}
			catch (System.Net.Sockets.SocketException ex2)
			{
				if (ex2.InnerException != null)
				{
					throw new PgSqlException(ex2.Message, "08006", ex2.InnerException);
				}
				throw new PgSqlException(ex2.Message, "08006", ex2);
			}
		}

		public void DiscardPendingInput()
		{
			// ConnectRetries, which GetTimeout and SetTimeout also use, is raised to 1000 for the
			// drain and restored in finally, even after an error.
			int num = connection.ConnectRetries;
			connection.ConnectRetries = 1000;
			try
			{
				byte[] buffer = new byte[65536];
				int num2 = buffer.Length;
				// Reads 64 KiB chunks while each read fills the buffer. The first short read ends
				// the loop after a 10 ms pause, and errors end the drain silently.
				while (num2 == buffer.Length)
				{
					num2 = transport.Read(buffer, 0, buffer.Length);
					if (num2 != buffer.Length)
					{
						System.Threading.Thread.Sleep(10);
					}
				}
			}
			catch
			{
			}
			finally
			{
				connection.ConnectRetries = num;
			}
		}

		private int messageStart;

		/// <summary>
		/// Marks where the message starts and writes a zero Int32 as room for its length, which
		/// EndMessage patches.
		/// </summary>
		public void BeginMessage()
		{
			if (outputBuffer == null)
			{
				return;
			}
			messageStart = (int)outputBuffer.Position;
			WriteInt32(0);
		}

		public void EndMessage()
		{
			if (outputBuffer == null && messageStart == -1)
			{
				return;
			}
			// The length counts from the placeholder and includes it: a start of 10 and a position
			// of 20 give 10, written over the placeholder.
			int num = (int)outputBuffer.Position - messageStart;
			WriteInt32At(num, messageStart);
			messageStart = -1;
		}

		private void NegotiateSsl(ClientInfo A_0)
		{
			// Only an SslClientStream connection negotiates; otherwise SSL stays off and nothing
			// is sent.
			Devart.Common.SslClientStream sslStream = connection as Devart.Common.SslClientStream;
			if (sslStream == null)
			{
				sslEnabled = false;
				return;
			}
			// This is the SSLRequest: length 8 and the request code. The server answers with one
			// byte, and only 'S' lets the SSL layer take over.
			WriteInt32(8);
			WriteInt32(80877103);
			FlushOutputBuffer();
			if (ReadChar() != 'S')
			{
				throw new PgSqlException(Devart.Common.Devart.Data.PostgreSql94180.ExceptionMessages.cdt("SslConnectionIsNotAllowed"));
			}
			sslStream.SetOptionsApplied(true);
			sslEnabled = true;
		}

		public bool GetBinaryMode()
		{
			return binaryMode;
		}

		public void SetBinaryMode(bool A_0)
		{
			binaryMode = A_0;
		}

		public System.Text.Encoding GetEncoding()
		{
			return encoding;
		}

		public void SetEncoding(System.Text.Encoding A_0)
		{
			encoding = A_0;
		}

		/// <summary>
		/// Returns true when nothing is set or the connection reports it is not open. Returns false
		/// while the connection is open, or when only the transport is set.
		/// </summary>
		public bool IsConnected()
		{
			if (transport == null && connection == null)
			{
				return true;
			}
			if (connection != null && !connection.IsOpen)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// The timeout is the connection's ConnectRetries, or 0 without a connection; SetTimeout
		/// does nothing then.
		/// </summary>
		public int GetTimeout()
		{
			if (connection != null)
			{
				return connection.ConnectRetries;
			}
			return 0;
		}

		public void SetTimeout(int A_0)
		{
			if (connection != null)
			{
				connection.ConnectRetries = A_0;
			}
		}

		public bool IsSslEnabled()
		{
			return sslEnabled;
		}

		public System.Net.IPEndPoint GetRemoteEndPoint()
		{
			// Under SSL the end point comes from the wrapped socket; otherwise the connection
			// itself must be a RawSocket.
			if (connection is Devart.Common.SslClientStream)
			{
				return ((Devart.Common.RawSocket)(connection as Devart.Common.SslClientStream).GetConnection()).GetRemoteEndPoint();
			}
			return ((Devart.Common.RawSocket)connection).GetRemoteEndPoint();
		}
	}
}

/*
 * Parses one reply into status, error, row count, cursor and option fields, and turns a non-zero
 * error code into an OracleException. After base.Read and a fixed run of fields, it reads a
 * cursor, two number lists and batch messages when dqm.t() is at least 6, and combines them into
 * OracleBatchError entries. The accessors return what Read last set.
 */
using System;
using System.Text;
namespace Devart.Data.Oracle
{
	internal class ExecuteResponse : ResponseMessage
	{
		private uint status;

		private short errorPosition;

		private ushort flags;

		private RawStringDecoder.ColumnType columnType;

		private byte[] cursor;

		/// <summary>
		/// When false, error code 1403 keeps its code and message but is not thrown; the
		/// one-argument constructor leaves it false.
		/// </summary>
		private bool throwOnNoData;

		private ushort errorCode;

		private byte options;

		private string errorMessage;

		private ushort rowCount;

		public ExecuteResponse(ConnectionContext A_0, bool A_1)
			: base(A_0)
		{
			this.dql = 4;
			this.throwOnNoData = A_1;
		}

		public ExecuteResponse(ConnectionContext A_0)
			: base(A_0)
		{
			this.dql = 4;
			this.throwOnNoData = false;
		}

		public override void Read()
		{
			base.Read();
			this.status = this.PacketReader.e();
			this.errorCode = this.PacketReader.c();
			this.PacketReader.c();
			this.PacketReader.c();
			this.rowCount = this.PacketReader.c();
			this.errorPosition = this.PacketReader.d();
			this.flags = this.PacketReader.a();
			this.PacketReader.b();
			this.PacketReader.d();
			this.PacketReader.d();
			this.PacketReader.a();
			this.options = this.PacketReader.a();
			this.columnType = this.PacketReader.o();
			this.PacketReader.f();
			this.PacketReader.a();
			this.PacketReader.a();
			this.PacketReader.c();
			this.PacketReader.e();
			this.cursor = null;
			OracleBatchError[] array = null;
			if (this.dqm.t() >= 6)
			{
				this.cursor = this.PacketReader.p();
				int num = this.PacketReader.c();
				ushort[] array2 = null;
				if (num > 0)
				{
					array2 = new ushort[num];
					if (num > 0)
					{
						// Unless m() returns 254, only the first entry is read. Otherwise values
						// are read by c() until m() returns 0, and values past the declared count
						// are read and dropped, so a count of 2 with three values fills two slots.
						if (this.PacketReader.m() != 254)
						{
							array2[0] = this.PacketReader.c();
						}
						else
						{
							this.PacketReader.a();
							int num2 = 0;
							while (this.PacketReader.m() != 0)
							{
								if (num2 < num)
								{
									array2[num2] = this.PacketReader.c();
								}
								else
								{
									this.PacketReader.c();
								}
								num2++;
							}
							this.PacketReader.a();
						}
					}
				}
				num = this.PacketReader.c();
				int[] array3 = null;
				if (num > 0)
				{
					array3 = new int[num];
					if (this.PacketReader.m() != 254)
					{
						array3[0] = this.PacketReader.c();
					}
					else
					{
						this.PacketReader.a();
						int num3 = 0;
						while (this.PacketReader.m() != 0)
						{
							if (num3 < num)
							{
								array3[num3] = this.PacketReader.c();
							}
							else
							{
								this.PacketReader.c();
							}
							num3++;
						}
						this.PacketReader.a();
					}
				}
				num = (int)this.PacketReader.e();
				if (num > 0)
				{
					array = new OracleBatchError[num];
					this.PacketReader.a();
					for (int i = 0; i < num; i++)
					{
						byte[] array4 = this.PacketReader.j();
						string @string = this.dqm.p().GetString(array4, 0, array4.Length);
						this.PacketReader.a();
						this.PacketReader.a();
						// array3 supplies the first OracleBatchError argument and array2 the
						// second, matched by index. Missing entries give 0, so three messages with
						// a one-entry array3 give 0 for the second and third.
						int num4 = 0;
						if (array3 != null && i < array3.Length)
						{
							num4 = array3[i];
						}
						int num5 = 0;
						if (array2 != null && i < array2.Length)
						{
							num5 = array2[i];
						}
						OracleBatchError column = new OracleBatchError(num4, num5, @string);
						array[i] = column;
					}
				}
			}
			if (this.errorCode != 0)
			{
				// Finds the first zero byte or the end, steps back to the last byte and blanks
				// trailing 10 and 13 bytes. For "abc\r\n" the index goes 5, 4, 3, 2 and the
				// message is "abc". Index 0 is never trimmed, and an empty array gives an empty
				// string.
				byte[] array5 = this.PacketReader.i();
				int num6 = 0;
				while (num6 < array5.Length && array5[num6] != 0)
				{
					num6++;
				}
				num6--;
				while (num6 > 0 && (array5[num6] == 10 || array5[num6] == 13))
				{
					array5[num6] = 0;
					num6--;
				}
				this.errorMessage = this.dqm.p().GetString(array5, 0, num6 + 1);
				if (this.throwOnNoData || this.errorCode != 1403)
				{
					OracleException exception = new OracleException((int)this.errorCode, this.errorMessage);
					// The error position is always attached; batch errors are attached only when
					// the dqm.t() branch built any.
					exception.a((int)this.errorPosition);
					if (array != null)
					{
						exception.a(new OracleBatchErrorCollection(array));
					}
					throw exception;
				}
			}
			else if ((this.options & 1) == 1 && (this.options & 0x20) != 0)
			{
				// With no error code, but with option bits 0x01 and 0x20 both set, errorCode
				// becomes 24344 and nothing is thrown.
				this.errorCode = 24344;
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public uint Status()
		{
			return this.status;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public short ErrorPosition()
		{
			return this.errorPosition;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ushort Flags()
		{
			return this.flags;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public RawStringDecoder.ColumnType ColumnType()
		{
			return this.columnType;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte[] Cursor()
		{
			return this.cursor;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ushort ErrorCode()
		{
			return this.errorCode;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public byte Options()
		{
			return this.options;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public string ErrorMessage()
		{
			return this.errorMessage;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ushort RowCount()
		{
			return this.rowCount;
		}
	}
}

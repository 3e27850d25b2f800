/*
 * Encodes one parameter descriptor for sending and decodes a received one into the same
 * ColumnInfo2. Write maps the type code in c to a wire code, a size and a flag byte, and adds
 * fields when dqm.r() is at least 8000. Read reverses several of those type mappings, fixes some
 * sizes and stores fields c through i.
 */
namespace Devart.Data.Oracle
{
	internal class ParameterDescribeMessage : ResponseMessage
	{
		private ColumnInfo2 parameter;

		private bool flag;

		private int lobValue;

		public ParameterDescribeMessage(ConnectionContext A_0, ColumnInfo2 A_1, bool A_2, int A_3)
			: base(A_0)
		{
			this.parameter = A_1;
			this.flag = A_2;
			this.lobValue = A_3;
		}

		public override void Write()
		{
			// Unlisted types keep their code and the size in n. For example, c of 1 with d of 0
			// goes out as type 1 with size 1, and c of 3 goes out as type 2 with size 22.
			byte sqlType = (byte)this.parameter.c;
			int num = this.parameter.n;
			byte b = 1;
			int num2 = 0;
			switch (sqlType)
			{
			case 0:
				sqlType = 1;
				b = 128;
				break;
			case 1:
			case 5:
			case 11:
			case 97:
			case 104:
			case 208:
				sqlType = 1;
				num = this.parameter.d;
				if (num == 0)
				{
					num = 1;
				}
				break;
			case 96:
				sqlType = 96;
				num = this.parameter.d;
				if (num == 0)
				{
					num = 1;
				}
				break;
			case 2:
			case 3:
			case 4:
			case 6:
			case 68:
				sqlType = 2;
				num = 22;
				break;
			case 21:
				sqlType = 100;
				break;
			case 22:
				sqlType = 101;
				break;
			case 102:
			case 116:
				sqlType = 102;
				num = 1;
				break;
			case 23:
				// Type 23 keeps its code and sets flag bit 0x02, so the flag byte is 3.
				b |= 0x2;
				break;
			case 187:
				sqlType = 180;
				num = 11;
				break;
			case 188:
				sqlType = 181;
				num = 13;
				break;
			case 232:
				sqlType = 231;
				num = 11;
				break;
			case 189:
				sqlType = 182;
				num = 5;
				break;
			case 190:
				sqlType = 183;
				num = 11;
				break;
			case 112:
			case 113:
				num = 4;
				// The extra value and the overwrite of i from lobValue happen only when dqm.t() is
				// at least 11 and lobValue is positive. i itself is written later only when
				// dqm.t() is at least 7.
				if (this.dqm.t() >= 11 && this.lobValue > 0)
				{
					num2 = 33554432;
					this.parameter.i = this.lobValue;
				}
				break;
			case 108:
				sqlType = 109;
				num = int.MaxValue;
				break;
			case 110:
				sqlType = 111;
				num = 36;
				break;
			}
			int ab = this.parameter.ab;
			if (ab > 0)
			{
				b |= 0x40;
			}
			this.PacketWriter.a(sqlType);
			this.PacketWriter.a(b);
			this.PacketWriter.a((byte)0);
			this.PacketWriter.a((byte)0);
			this.PacketWriter.b(num);
			this.PacketWriter.b(ab);
			this.PacketWriter.b(num2);
			if (this.dqm.r() >= 8000)
			{
				if (this.parameter.t != null)
				{
					// A non-null t must be a CachedStatement, or the cast throws
					// InvalidCastException.
					CachedStatement cached = (CachedStatement)this.parameter.t;
					this.PacketWriter.e(cached.f());
					this.PacketWriter.a((ushort)cached.g());
				}
				else
				{
					this.PacketWriter.e(null);
					this.PacketWriter.a((ushort)0);
				}
				if (this.parameter.h != 2)
				{
					this.PacketWriter.b(0);
					this.PacketWriter.a((byte)1);
				}
				else
				{
					// parameter.c is tested because sqlType has already become 109 for c of 108;
					// type 112 keeps its code through the switch.
					if (sqlType != 112 && this.parameter.c != 108)
					{
						this.PacketWriter.b((int)this.dqm.k());
					}
					else
					{
						this.PacketWriter.b(0);
					}
					this.PacketWriter.a((byte)this.parameter.h);
				}
				if (this.dqm.t() >= 7)
				{
					this.PacketWriter.a((uint)this.parameter.i);
				}
			}
		}

		public override void Read()
		{
			byte b = this.PacketReader.a();
			// The codes that Write sends for 108, 110, 187 to 190 and 232 are mapped back to those
			// values, and 208 is stored as 104.
			switch (b)
			{
			case 109:
				b = 108;
				break;
			case 111:
				b = 110;
				break;
			case 180:
				b = 187;
				break;
			case 181:
				b = 188;
				break;
			case 231:
				b = 232;
				break;
			case 182:
				b = 189;
				break;
			case 183:
				b = 190;
				break;
			case 208:
				b = 104;
				break;
			}
			this.PacketReader.a();
			byte b2 = this.PacketReader.a();
			short num = (short)this.PacketReader.c();
			byte c = 0;
			int num2 = this.PacketReader.f();
			// The size read by f() is replaced with 7 for types 12 and 156, with 4 for 100 and
			// with 8 for 101.
			switch (b)
			{
			case 12:
			case 156:
				num2 = 7;
				break;
			case 100:
				num2 = 4;
				break;
			case 101:
				num2 = 8;
				break;
			}
			this.PacketReader.f();
			this.PacketReader.f();
			if (this.dqm.r() >= 8000)
			{
				this.PacketReader.j();
				this.PacketReader.c();
				this.PacketReader.c();
				this.parameter.h = this.PacketReader.a();
				// When dqm.t() is below 7, i keeps the value it had before Read.
				if (this.dqm.t() >= 7)
				{
					this.parameter.i = (int)this.PacketReader.e();
				}
			}
			else
			{
				this.parameter.h = 0;
				this.parameter.i = 0;
			}
			this.parameter.c = b;
			this.parameter.d = num2;
			this.parameter.e = b2;
			this.parameter.f = num;
			this.parameter.g = c;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ColumnInfo2 Descriptor()
		{
			return this.parameter;
		}
	}
}

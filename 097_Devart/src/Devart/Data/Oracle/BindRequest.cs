/*
 * Sends a cursor id and statement bytes, then reads reply codes until one ends the exchange. Reply
 * code 8 fills the parameter descriptors through ReadParameters, and code 9 ends the loop
 * normally. Code 4 hands off to ExecuteResponse, which throws on a server error code. Parameters()
 * returns the array built by the last ReadParameters call, or null if none ran.
 */
namespace Devart.Data.Oracle
{
	internal class BindRequest : b1
	{
		private byte[] statement;

		private short cursorId;

		private ColumnInfo2[] parameters;

		public BindRequest(short A_0, byte[] A_1, ConnectionContext A_2)
			: base(A_2)
		{
			base.a(98);
			this.statement = A_1;
			this.cursorId = A_0;
		}

		public override void Write()
		{
			base.Write();
			this.PacketWriter.a((byte)7);
			this.PacketWriter.b((int)this.cursorId);
			// A null or empty statement sends b() and a length of 0 here; otherwise a() and the
			// byte count come before the statement bytes written last.
			if (this.statement == null || this.statement.Length == 0)
			{
				this.PacketWriter.b();
				this.PacketWriter.b(0);
			}
			else
			{
				this.PacketWriter.a();
				this.PacketWriter.b(this.statement.Length);
			}
			this.PacketWriter.a(2u);
			this.PacketWriter.a(true);
			this.PacketWriter.a(true);
			this.PacketWriter.b(this.statement);
		}

		public override void Read()
		{
			bool flag = false;
			// Code 8 may repeat. Code 9 is the only one that ends the loop without returning, and
			// code 4 returns after ExecuteResponse.Read, which throws an OracleException for a
			// non-zero error code other than 1403.
			while (!flag)
			{
				switch (this.PacketReader.m())
				{
				case 8:
					this.PacketReader.a();
					this.ReadParameters(false);
					break;
				case 4:
					new ExecuteResponse(this.dqm).Read();
					return;
				case 9:
					this.PacketReader.a();
					flag = true;
					break;
				default:
					NetProtocol.ThrowUnknownError(1);
					break;
				}
			}
		}

		/// <summary>
		/// Reads a count with c(), then one entry per count: a describe block, a flag byte, a name,
		/// two optional strings and fields that depend on dqm.t(). A_0 true consumes one extra a()
		/// only when the count is non-zero; Read passes false. Each call replaces the previous
		/// array.
		/// </summary>
		public void ReadParameters(bool A_0)
		{
			ushort num = this.PacketReader.c();
			if (A_0 && num > 0)
			{
				this.PacketReader.a();
			}
			this.parameters = new ColumnInfo2[(int)num];
			for (int i = 0; i < num; i++)
			{
				// The describer reads into its own descriptor, and fields c through i are then
				// copied from Descriptor() into this slot.
				ParameterDescribeMessage describer = new ParameterDescribeMessage(this.dqm, this.parameters[i], true, 0);
				describer.Read();
				this.parameters[i].c = describer.Descriptor().c;
				this.parameters[i].d = describer.Descriptor().d;
				this.parameters[i].e = describer.Descriptor().e;
				this.parameters[i].f = describer.Descriptor().f;
				this.parameters[i].g = describer.Descriptor().g;
				this.parameters[i].h = describer.Descriptor().h;
				this.parameters[i].i = describer.Descriptor().i;
				byte b = this.PacketReader.a();
				this.PacketReader.a();
				byte[] array = this.PacketReader.j();
				this.parameters[i].dqk = this.dqm.p().GetString(array, 0, array.Length);
				byte[] array2 = this.PacketReader.j();
				string @string = null;
				if (array2 != null)
				{
					@string = this.dqm.p().GetString(array2, 0, array2.Length);
				}
				byte[] array3 = this.PacketReader.j();
				string string2 = null;
				if (array3 != null)
				{
					string2 = this.dqm.p().GetString(array3, 0, array3.Length);
				}
				// v is built only from a non-null first string: with "PKG" and "PROC" it is
				// QuoteIdentifier("PKG") + "." + QuoteIdentifier("PROC").
				if (@string != null)
				{
					this.parameters[i].v = OracleIdentifierUtils.QuoteIdentifier(@string) + "." + OracleIdentifierUtils.QuoteIdentifier(string2);
				}
				// Any non-zero flag byte, read before the name, makes j true.
				this.parameters[i].j = b != 0;
				// Newer peers add a field that is skipped, and from t() of 12 a value mapped to
				// BindKind; unknown values fall back to BindKind.a.
				if (this.dqm.t() >= 9)
				{
					this.PacketReader.c();
					if (this.dqm.t() >= 12)
					{
						switch (this.PacketReader.e())
						{
						case 16:
							this.parameters[i].ae = BindKind.b;
							break;
						case 48:
							this.parameters[i].ae = BindKind.d;
							break;
						case 80:
							this.parameters[i].ae = BindKind.c;
							break;
						default:
							this.parameters[i].ae = BindKind.a;
							break;
						}
					}
				}
			}
		}

		[System.Runtime.CompilerServices.SpecialName]
		public ColumnInfo2[] Parameters()
		{
			return this.parameters;
		}
	}
}

/*
 * Builds the header of a procedure execution request on ExecuteRequestBase, passing every
 * constructor argument through and giving base.a 94. WriteHeader writes the option bits A_0, dpx
 * and the dpz bytes with a length marker, plus fields that depend on dqa, A_1, A_2 and dqm.t().
 * After base.Read, y is set from x when dqi is non-empty.
 */
using System.Collections;
namespace Devart.Data.Oracle
{
	internal class ProcedureRequest : ExecuteRequestBase
	{
		public ProcedureRequest(short A_0, LexemKind A_1, bool A_2, uint A_3, byte[] A_4, ColumnInfo2[] A_5, int[] A_6, byte[] A_7, Hashtable A_8, ColumnInfo2[] A_9, byte[] A_10, Hashtable A_11, bool A_12, int A_13, ConnectionContext A_14)
			: base(A_0, A_1, A_2, A_3, A_4, A_5, A_6, A_7, A_8, A_9, A_10, A_11, A_12, A_13, A_14)
		{
			base.a(94);
		}

		protected override void WriteHeader(uint A_0, ushort A_1, ushort A_2)
		{
			this.PacketWriter.a(A_0);
			this.PacketWriter.b((int)this.dpx);
			if (this.dpz == null || this.dpz.Length == 0)
			{
				this.PacketWriter.b();
				this.PacketWriter.b(0);
			}
			else
			{
				this.PacketWriter.a();
				this.PacketWriter.b(this.dpz.Length);
			}
			this.PacketWriter.a();
			this.PacketWriter.a(13u);
			this.PacketWriter.b();
			this.PacketWriter.b();
			this.PacketWriter.a(0u);
			// With bit 0x8000 of A_0 set, dqd is written (only for LexemKind.b, otherwise 0),
			// followed by 2147483647; otherwise 0 and 32760 are written.
			if ((A_0 & 0x8000) != 0)
			{
				if (this.dqa == LexemKind.b)
				{
					this.PacketWriter.a(this.dqd);
				}
				else
				{
					this.PacketWriter.a(0u);
				}
				this.PacketWriter.a(2147483647u);
			}
			else
			{
				this.PacketWriter.a(0u);
				this.PacketWriter.a(32760u);
			}
			// Each of the A_2 and A_1 counts is preceded by a() when positive and by b() when
			// zero.
			if (A_2 > 0)
			{
				this.PacketWriter.a();
			}
			else
			{
				this.PacketWriter.b();
			}
			this.PacketWriter.b((int)A_2);
			this.PacketWriter.c(5);
			if (this.dqm.t() >= 7)
			{
				if (A_1 > 0)
				{
					this.PacketWriter.a();
				}
				else
				{
					this.PacketWriter.b();
				}
				this.PacketWriter.b((int)A_1);
				if (this.dqm.t() >= 10)
				{
					this.PacketWriter.a(0u);
					this.PacketWriter.b();
					this.PacketWriter.a();
					if (this.dqm.t() >= 11)
					{
						this.PacketWriter.c(5);
					}
				}
			}
			this.PacketWriter.b(this.dpz);
			// Only bit 0x01 of A_0 is sent here, as 0 or 1.
			this.PacketWriter.b((A_0 & 0x1) == 0 ? 0 : 1);
			// For LexemKind.i and LexemKind.j the row count is sent as 1 in place of dqd.
			if (this.dqa != LexemKind.i && this.dqa != LexemKind.j)
			{
				this.PacketWriter.b((int)this.dqd);
			}
			else
			{
				this.PacketWriter.b(1);
			}
			this.PacketWriter.c(5);
			if (this.dqa == LexemKind.b)
			{
				this.PacketWriter.a(1u);
				this.PacketWriter.a(0u);
				this.PacketWriter.a(32768u);
			}
			else
			{
				this.PacketWriter.a(0u);
				this.PacketWriter.a(0u);
				this.PacketWriter.a(0u);
			}
			this.PacketWriter.a(0u);
			this.PacketWriter.a(0u);
			this.PacketWriter.a(0u);
		}

		public override void Read()
		{
			base.Read();
			// For example, x of 3 gives y of 2; a null or empty dqi gives -1.
			if (this.dqi != null && this.dqi.Length != 0)
			{
				this.y = this.x - 1;
				return;
			}
			this.y = -1;
		}

		[System.Runtime.CompilerServices.SpecialName]
		public override bool IsProcedure()
		{
			return true;
		}
	}
}

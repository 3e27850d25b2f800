/*
 * Sends a cursor id after base.a(8) and reads replies: code 4 hands off to ExecuteResponse, which
 * throws on a server error code, and code 9 ends the loop.
 */
namespace Devart.Data.Oracle
{
	internal class CursorRequest : b1
	{
		private short cursorId;

		public CursorRequest(short A_0, ConnectionContext A_1)
			: base(A_1)
		{
			this.cursorId = A_0;
			base.a(8);
		}

		public override void Write()
		{
			base.Write();
			this.PacketWriter.b((int)this.cursorId);
		}

		public override void Read()
		{
			bool flag = false;
			while (!flag)
			{
				byte b = this.PacketReader.m();
				if (b == 4)
				{
					new ExecuteResponse(this.dqm).Read();
					return;
				}
				if (b == 9)
				{
					this.PacketReader.a();
					flag = true;
					// The stored cursor id is cleared once code 9 is read.
					this.cursorId = 0;
				}
				else
				{
					NetProtocol.ThrowUnknownError(1);
				}
			}
		}
	}
}

/*
 * Sends the ordinals of a column metadata list; dql is 17 and base.a receives 105.
 */
using System;
using System.Collections.Generic;
namespace Devart.Data.Oracle
{
	internal class ColumnListRequest : b1
	{
		private List<ColumnMetadata> columns;

		public ColumnListRequest(List<ColumnMetadata> A_0, ConnectionContext A_1)
			: base(A_1)
		{
			this.dql = 17;
			base.a(105);
			this.columns = A_0;
		}

		public override void Write()
		{
			base.Write();
			this.PacketWriter.a();
			this.PacketWriter.b(this.columns.Count);
			// Ordinals follow the count in list order; an empty list writes only 0.
			for (int i = 0; i < this.columns.Count; i++)
			{
				this.PacketWriter.b((int)this.columns[i].Ordinal);
			}
		}
	}
}

/*
 * Holds two row sets, a start range and an end range, and reads the "Created At" value from each
 * as a DateTime. Render renders both ranges before it delegates to the base render. Each getter
 * builds a one-column schema from the object's "Created At" field and reads the first row of its
 * range through a RowDataReader.
 */
using Devart.Data;
using System;

namespace Devart.Data.Marketo
{
	internal class DateRangeReader : Devart.Data.Marketo.ColumnPairWrapper
	{
		public DateRangeReader(MarketoObject source, Devart.Data.ParameterRowSet dt, Devart.Data.ParameterRowSet addr) : base(source)
		{
			this.StartRange(dt);
			this.EndRange(addr);
		}

		private Devart.Data.ParameterRowSet StartRange() { return startRange; }
		private void StartRange(Devart.Data.ParameterRowSet value) { this.startRange = value; }
		private Devart.Data.ParameterRowSet startRange;

		private Devart.Data.ParameterRowSet EndRange() { return endRange; }
		private void EndRange(Devart.Data.ParameterRowSet value) { this.endRange = value; }
		private Devart.Data.ParameterRowSet endRange;

		public override object Render(Devart.Data.IParameterCollection row)
		{
			this.StartRange().Render(row);
			this.EndRange().Render(row);

			return base.Render(row);
		}

		public DateTime GetStartCreatedAt()
		{
			Devart.Data.ColumnInfoCollection w = new Devart.Data.ColumnInfoCollection();
			w.Add(new Devart.Data.ColumnInfo(this.GetObject().FindField("Created At")));
			// Placeholders are resolved against a new, empty ParameterCollection, so the range is
			// expected to hold plain values.
			using (RowDataReader reader = new RowDataReader(this.StartRange(), w, new ParameterCollection()))
			{
				// NextResult both renders the rows and moves to the first one; its result is not
				// checked, so the range must contain at least one row.
				reader.NextResult();
				return reader.GetDateTime(0);
			}
		}
		public DateTime GetEndCreatedAt()
		{
			Devart.Data.ColumnInfoCollection w = new Devart.Data.ColumnInfoCollection();
			w.Add(new Devart.Data.ColumnInfo(this.GetObject().FindField("Created At")));
			using (RowDataReader reader = new RowDataReader(this.EndRange(), w, new ParameterCollection()))
			{
				reader.NextResult();
				return reader.GetDateTime(0);
			}
		}

	    public override string GetHttpMethod() { return "POST"; }
	}
}

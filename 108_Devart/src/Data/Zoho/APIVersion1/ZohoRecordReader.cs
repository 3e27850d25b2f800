/*
 * Reads JSON record pages using the connection options taken from the provider; the constructor
 * loads the first page, and DisposeCore drops the options reference.
 */
using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Zoho.APIVersion1
{
	internal partial class ZohoRecordReader : JsonDataReader
	{
		protected override void DisposeCore(bool disposing)
		{
			this.options = null;
			base.DisposeCore(disposing);
		}

		internal ZohoRecordReader(ZohoProvider provider, ColumnInfoCollection columns) : base(columns, 0)
		{
			this.options = (ZohoConnectionOptions)provider;
			this.LoadNextPage();
		}

		private ZohoConnectionOptions options;
	}
}

using Devart.Data;
using Devart.Data.Expressions;

namespace Devart.Data.Zoho.APIVersion1
{
	/// <summary>
	/// Reader that takes its options from the provider and loads the first page immediately in its
	/// constructor.
	/// </summary>
	internal class ZohoRecordReader : JsonRecordReader
	{
		protected override void ReleaseResources(bool disposing)
		{
			this.options = null;
			base.ReleaseResources(disposing);
		}

		internal ZohoRecordReader(ZohoProvider provider, ConnectionInfo columns) : base(columns, 0)
		{
			this.options = (ZohoConnectionOptions)provider;
			this.FetchNextPage();
		}

		private ZohoConnectionOptions options;
	}
}

/*
 * Reads Zoho records as JSON pages and returns date-time columns in UTC. The constructor starts at
 * offset 0 with pages of 200 and calls LoadNextPage at once, so the first page is loaded while the
 * reader is being built.
 */
using System;
using System.Data;
using Devart.Data;
using Devart.Data.Expressions;
using Newtonsoft.Json.Linq;

namespace Devart.Data.Zoho.APIVersion1
{
	internal partial class ZohoDataReader : JsonDataReader
	{
		protected override void DisposeCore(bool disposing)
		{
			this.dataSource = null;
			base.DisposeCore(disposing);
		}

		/// <summary>
		/// Date columns come back as parsed. Other columns are read as times in the connection's
		/// zone and shifted to UTC, or left as parsed when no zone is set.
		/// </summary>
		public override DateTime GetDateTime(int i)
		{
			if (this.Schema[i].DbType == DbType.Date)
			{
				return Convert.ToDateTime(this.GetToken(i));
			}
			DateTime dateTime = Convert.ToDateTime(this.GetToken(i));
			if (this.dataSource.TimeZone != null)
			{
				dateTime = TimeZoneInfo.ConvertTimeToUtc(dateTime, this.dataSource.TimeZone);
			}
			return dateTime;
		}

		internal ZohoDataReader(string requestUrl, string resourceName, ZohoProvider provider, ColumnInfoCollection columns) : base(columns, 0)
		{
			this.dataSource = (ZohoConnectionOptions)provider;
			this.requestUrl = requestUrl;
			this.resourceName = resourceName;
			this.startIndex = 0;
			this.pageSize = 200;
			this.LoadNextPage();
		}

		protected ZohoConnectionOptions dataSource;

		protected string resourceName;

		protected int pageSize;

		protected int startIndex;

		private string requestUrl;
	}
}

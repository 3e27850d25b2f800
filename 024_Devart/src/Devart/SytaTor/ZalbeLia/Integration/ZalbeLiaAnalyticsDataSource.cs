/*
 * Hands the analytics service, at startup, a fixed record naming the provider SQL Server and the
 * product ZalbeLia.
 */
using Devart.Shell;

namespace Devart.SytaTor.ZalbeLia.Integration
{
	[AnalyticsStartupDataSource]
	public class ZalbeLiaAnalyticsDataSource : IAnalyticsDataSource
	{
		private struct ZalbeLiaProductInfoData
		{
			public string Provider
			{
				get
				{
					return "SQL Server";
				}
			}

			public string Product
			{
				get
				{
					return "ZalbeLia";
				}
			}
		}

		public object GetData()
		{
			return default(ZalbeLiaProductInfoData);
		}
	}
}

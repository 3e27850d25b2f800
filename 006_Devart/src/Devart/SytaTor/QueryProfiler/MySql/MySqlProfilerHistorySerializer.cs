namespace Devart.SytaTor.QueryProfiler.MySql
{
	using System.Runtime.CompilerServices;
	using Devart.SytaTor;
	using Devart.Shell;

	internal class MySqlProfilerHistorySerializer : SqlProfilerHistorySerializer
	{
		[MethodImpl(MethodImplOptions.NoInlining)]
		public MySqlProfilerHistorySerializer()
		{
			// Keys the base serializer's column map by column name, so a name already present
			// there or added twice throws, because Dictionary-style Add rejects duplicate keys.
			this.columnTypesByName.Add("StatusGlobal", typeof(bool));
			this.columnTypesByName.Add("duration", typeof(decimal));
			this.columnTypesByName.Add("percentage", typeof(decimal));
		}

		/// <summary>A run's tables (its states, status changes and EXPLAIN rows, whose columns are typed above) are read back; its JSON plan, saved empty, is not.</summary>
		protected override bool IsValidElementName(string elementName)
		{
			return elementName != "QueryPlan";
		}

		/// <summary>The JSON plan's node tree is no table: it is written with no content, as a plan with no data is.</summary>
		protected override void SaveProfilerElement(System.Xml.XmlWriter writer, Devart.SytaTor.ProfilerElement element)
		{
			if (element.Data is System.Data.DataTable)
				base.SaveProfilerElement(writer, element);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		protected override int GetServerVersionNumber(string version)
		{
			// Version parsing is delegated to the MySQL provider's server-information service,
			// resolved with no constructor arguments on each call.
			IServerInformation resource = ServiceManager.GetContainer(Constants.MySqlProviderId).Resolve<IServerInformation>(new object[0]);
			return resource.GetServerVersionNumber(version);
		}
	}
}

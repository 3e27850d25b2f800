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

/*
 * Metadata provider that collects database names. Sql supplies the query text from SytaTorHelper,
 * and each Load call appends the first column of the reader's current row to Databases.
 */
using System.Collections.Generic;
using System.Data;
using System.Text;
using Devart.Common;
using Devart.SytaTor.Data;
using Devart.SqlServerBackupReader;
using Devart.SqlServerBackupReader.Model;

namespace Devart.SytaTor.Wizards
{
	internal class SqlBackupHistoryProvider : DbMetadataProvider
	{
		private List<string> _databases = new List<string>();

		public SqlBackupHistoryProvider(string database, IDataConnectionSupport connectionSupport)
			: base(database, connectionSupport)
		{
		}

		public IList<string> Databases
		{
			get { return _databases; }
		}
        
		public override string Sql(IServerInformation info)
        {
            return SytaTorHelper.SqlGetDatabases;
        }

        public override void Load(IDataReader reader, IServerInformation info)
        {
			_databases.Add(reader.GetString(0));
        }
    }
}

using System;
using System.Collections.Generic;
using System.Text;
using Devart.SytaTor.Repository;
using Devart.SytaTor.DbObjectModels.SqlServer;
using System.Data;
using Devart.SytaTor;
using Devart.SytaTor.DbObjectModels;
using ServerRepository;

namespace AssemblyFiles
{
    internal class AssemblyFileFetcher : inrNc9y4MVf3h4Hjd8y.ObjectLoaderBase
    {
        private string assemblyName;
        private int currentItem;

        private IDescribeModelCollection assemblies;

        public AssemblyFileFetcher(string assemblyName)
            : base("AssemblyFile")
        {
            this.assemblyName = assemblyName;
        }

        public override void BeforeFetch()
        {
            base.BeforeFetch();
            assemblies = this.Context.GetCollection((IServerReader)this, DbObjectType.Assembly);
        }

        public override string GetQuery(string databaseName)
        {
            if (SupportSysCIs())
                return string.Format(FormatQuery(
@"SELECT
  a.assembly_id as object_id,
  a.name as assm_name,
  af.name as file_name,
  af.content,
  af.file_id as id
from sys.assembly_files AS af
INNER JOIN sys.assemblies a WITH(NOLOCK) ON a.assembly_id = af.assembly_id
WHERE a.name = N{0}
#if(is_2008)#
	AND a.is_user_defined = 1
#endif#
ORDER BY object_id", new KeyValuePair<string, object>[] { Is2008Define() }), this.SQuoted(assemblyName));

            throw new NotSupportedException();
        }

        public override void Read(IDataReader reader)
        {
            SqlAssemblyModel dbObject = (SqlAssemblyModel)ServerReaderBase.FindModelByName(assemblies, 
                reader.GetString(reader.GetOrdinal("assm_name")), ref currentItem);

            AssemblyFile file = new AssemblyFile();
            file.BinarySource = (byte[])reader.GetValue(reader.GetOrdinal("content"));
            file.FileName = reader.GetString(reader.GetOrdinal("file_name"));

            if(reader.GetInt32(reader.GetOrdinal("id")) == 1)
                dbObject.Source = file;
            else
                dbObject.Files.Add(file);
        }
    }
}

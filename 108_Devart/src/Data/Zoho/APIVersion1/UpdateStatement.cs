using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Devart.Data;
using System.Security;
using Newtonsoft.Json.Linq;
using Devart.Data.Expressions;
using CrmId = System.Tuple<string, string, string>;

namespace Devart.Data.Zoho.APIVersion1
{
	/// <summary>
	/// UPDATE command that posts rows as XML to a module.
	/// </summary>
	internal sealed class XmlUpdateCommand : UpdateCommand2<ZohoProvider, XmlRowWriter>
  {
    internal XmlUpdateCommand(ZohoProvider zohoProvider, SqlUpdate updateStmt)
      : base(zohoProvider, updateStmt) { }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate statement)
    {
      return new XmlBatchCommand(this.g(), statement);
    }

    private sealed class XmlBatchCommand : UpdateCommand2<ZohoProvider, XmlRowWriter>.bud
    {
      internal XmlBatchCommand(ZohoProvider provider, SqlUpdate statement) : base(provider, statement) { }

      protected override XmlRowWriter CreateRowWriter(SqlUpdate statement, IParameterCollection parameters)
      {
        return new XmlRowWriter(g().h2(), parameters, d(), statement);
      }

      protected override IDataRecordReader ExecuteRow(IParameterCollection parameters)
      {
        string yml = f().WriteRow(parameters);
        string[] tag = g().h6(((ModuleInfo)d()).ModuleName, yml);

        return a(tag);
      }

      /// <summary>
      /// Sends rows in chunks of at most 100. For example, 250 rows become three requests of 100,
      /// 100 and 50. Tags from every chunk are gathered into one result.
      /// </summary>
      protected override IDataRecordReader ExecuteBatch(ZohoEntity rows)
      {
        int count = 0;
        List<string> tagList = new List<string>();
        string[] tags = null;
        StringBuilder bldr = new StringBuilder();
        bldr.AppendFormat("<{0}>", ((ModuleInfo)d()).ModuleName);
        while (rows.boh())
        {
          bldr.Append(f().WriteIndexedRow(rows, ++count));
          if (count >= 100)
          {
            bldr.AppendLine(string.Format("</{0}>", ((ModuleInfo)d()).ModuleName));
            tags = g().h6(((ModuleInfo)d()).ModuleName, bldr.ToString());
            tagList.AddRange(tags);
            count = 0;
            bldr = new StringBuilder();
            bldr.AppendFormat("<{0}>", ((ModuleInfo)d()).ModuleName);
          }
        }
        // Sends the remaining partial chunk. When count is 0 nothing is left to send, so no empty
        // request goes out.
        if (count > 0)
        {
          bldr.AppendLine(string.Format("</{0}>", ((ModuleInfo)d()).ModuleName));
          tags = g().h6(((ModuleInfo)d()).ModuleName, bldr.ToString());
          tagList.AddRange(tags);
        }
        return a(tagList.ToArray());
      }
    }
  }
}

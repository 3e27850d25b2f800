/*
 * Updates module records by sending XML row documents. The outer command supplies a nested batch
 * command that uses an XmlRowWriter built from the statement. A single parameter set is sent as a
 * one-row document. A stream of parameter sets is grouped into documents of at most 100 rows, each
 * sent in one call, and the tags returned by all calls are collected into one result reader.
 */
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
	internal sealed class XmlUpdateCommand : UpdateCommand2<ZohoProvider, XmlRowWriter>
  {
    internal XmlUpdateCommand(ZohoProvider zohoProvider, SqlUpdate updateStmt)
      : base(zohoProvider, updateStmt) { }

    protected override IDataReaderCore CreateSelectForStatement(SqlUpdate statement)
    {
      return new XmlBatchCommand(this.GetConnection(), statement);
    }

    private sealed class XmlBatchCommand : UpdateCommand2<ZohoProvider, XmlRowWriter>.KeyFilterBase
    {
      internal XmlBatchCommand(ZohoProvider provider, SqlUpdate statement) : base(provider, statement) { }

      protected override XmlRowWriter CreateResult(SqlUpdate statement, IParameterCollection parameters)
      {
        return new XmlRowWriter(GetConnection().TimeZone, parameters, TargetTable, statement);
      }

      protected override IDataRecordReader ReadResult(IParameterCollection parameters)
      {
        string yml = Result.WriteRow(parameters);
        string[] tag = GetConnection().WriteUpdateRecords(((ModuleInfo)TargetTable).ModuleName, yml);

        return BuildReader(tag);
      }

      protected override IDataRecordReader ExecuteReaderCore(IReadOnlyParameterCollection rows)
      {
        int count = 0;
        List<string> tagList = new List<string>();
        string[] tags = null;
        StringBuilder bldr = new StringBuilder();
        bldr.AppendFormat("<{0}>", ((ModuleInfo)TargetTable).ModuleName);
        // Each pass appends the current row, numbering rows from 1 within the current document.
        while (rows.IsReadOnly())
        {
          bldr.Append(Result.WriteIndexedRow(rows, ++count));
          // Example: 250 rows are sent as documents of 100 and 100 here, and the remaining 50 are
          // sent after the loop.
          if (count >= 100)
          {
            bldr.AppendLine(string.Format("</{0}>", ((ModuleInfo)TargetTable).ModuleName));
            tags = GetConnection().WriteUpdateRecords(((ModuleInfo)TargetTable).ModuleName, bldr.ToString());
            tagList.AddRange(tags);
            // The counter and builder are reset and the module root element is reopened for the
            // next document.
            count = 0;
            bldr = new StringBuilder();
            bldr.AppendFormat("<{0}>", ((ModuleInfo)TargetTable).ModuleName);
          }
        }
        // Prevents an extra call when the row count is a multiple of 100. With zero rows, no
        // request is made and the reader is built from an empty tag list.
        if (count > 0)
        {
          bldr.AppendLine(string.Format("</{0}>", ((ModuleInfo)TargetTable).ModuleName));
          tags = GetConnection().WriteUpdateRecords(((ModuleInfo)TargetTable).ModuleName, bldr.ToString());
          tagList.AddRange(tags);
        }
        return BuildReader(tagList.ToArray());
      }
    }
  }
}

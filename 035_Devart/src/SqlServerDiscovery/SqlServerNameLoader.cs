/*
 * Lists SQL Server instance names in the background through the SQLOLEDB OLE DB enumerator,
 * running as an AsyncOperation bound to an invoker. DoWork fills a single shared list, and
 * GetServerNames hands out that same list.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Devart.Shell.Interfaces;
using DevExpress.Utils;
using Devart.Data.SqlServer;
using Devart.SytaTor;
using Devart.SytaTor.Interfaces;
using Devart.SytaTor.Utils;
using Devart.Shell.Controls;
using Devart.Shell.Studio;
using Devart.Shell.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Drawing;
using DevExpress.XtraEditors.ViewInfo;
using AsyncOperation = Devart.Shell.Common.AsyncOperation.AsyncOperation;

namespace SqlServerDiscovery
{
  internal class SqlServerNameLoader: AsyncOperation
  {
    List<string> serverNames;

    internal SqlServerNameLoader(System.ComponentModel.ISynchronizeInvoke invoker)
      : base(invoker)
    {
      serverNames = new List<string>();
    }

    internal List<string> GetServerNames()
    {
      // Returns the live list rather than a copy, so it should be read once the work has finished.
      return serverNames;
    }

    protected override void DoWork()
    {
      // The list is cleared first so repeated runs do not accumulate names.
      serverNames.Clear();

      using (System.Data.OleDb.OleDbDataReader reader = System.Data.OleDb.OleDbEnumerator.GetEnumerator(
        Type.GetTypeFromProgID("SQLOLEDB Enumerator")))
      {
        while (reader.Read())
        {
          // Cancellation is checked once per row; returning early leaves a partial list.
          if (CancelRequested)
            return;

          object[] curValues = new object[reader.FieldCount];
          reader.GetValues(curValues);

          // The first column is taken as the server name, and duplicates are skipped.
          if (!serverNames.Contains((string)curValues[0]))
            serverNames.Add((string)curValues[0]);
        }
      }
    }
  }
}

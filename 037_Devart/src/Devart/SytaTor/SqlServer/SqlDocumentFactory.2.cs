/*
 * Maps file monikers to SQL documents by extension, where non-file monikers keep an empty
 * extension. .sql and .qry resolve to the SQL document type and accept the Text, Design, Code and
 * Data views, and .sqlplan accepts only the Profiler view. Creation handles all three extensions
 * and hands other extensions to the base factory. It picks a default view when none is given,
 * builds the document from the container registered under the SQL provider id, and loads it unless
 * a new document is requested. If any step throws, the document is disposed and the exception is
 * rethrown.
 */
using System.IO;
using System.Text;
using Devart.SytaTor;
using Devart.Shell;
using System.Collections.Generic;
using System;

#pragma warning disable 0612

namespace Devart.SytaTor.SqlServer
{
  [System.Runtime.InteropServices.Guid("2991ACCE-39DD-4AD4-825A-30FFE1445E16")]
  internal class SqlDocumentFactory : DocumentFactory
  {
    public SqlDocumentFactory() : base(Constants.SqlProviderId)
    {
    }

    public override Type GetDocumentType(string moniker)
    {
      string fileExtension = string.Empty;
      if (ServiceManager.Documents.IsFileDocument(moniker))
        fileExtension = Path.GetExtension(moniker).TrimStart('.').ToUpperInvariant();
      // A moniker such as "C:\q\Report.Sql" yields "SQL" after the dot is trimmed and the text is
      // upper-cased; .sqlplan gets null here rather than the base factory's answer.
      if (fileExtension == "SQL" || fileExtension == "QRY")
        return typeof(SqlDocument);
      return null;
    }

    public override bool IsDocumentViewSupported(string moniker, string view)
    {
      string fileExtension = string.Empty;
      if (ServiceManager.Documents.IsFileDocument(moniker))
        fileExtension = Path.GetExtension(moniker).TrimStart('.').ToUpperInvariant();
      switch (fileExtension)
      {
        case "SQL":
        case "QRY":
          // Contains uses the default string comparer, so view names must match in exact case.
          return new List<string>(new[] { "Text", "Design", "Code", "Data" }).Contains(view);
        case "SQLPLAN":
          return ("Profiler" == view);
        default:
          return base.IsDocumentViewSupported(moniker, view);
      }
    }

    protected override IDocument InternalCreateDocument(string moniker, ref string view, bool createNew, Encoding encoding, IHierarchy hierarchy, INode item)
    {
      string fileExtension = string.Empty;
      if (ServiceManager.Documents.IsFileDocument(moniker))
        fileExtension = Path.GetExtension(moniker).TrimStart('.').ToUpperInvariant();
      IDocument document = null;
      try
      {
        if (fileExtension == "SQL" || fileExtension == "SQLPLAN" || fileExtension == "QRY")
        {
          // View is passed by reference, so the default chosen here goes back to the caller.
          if (string.IsNullOrEmpty(view))
          {
            if (fileExtension == "SQL")
              view = "Code";
            else if (fileExtension == "SQLPLAN")
              view = "Profiler";
            else if (fileExtension == "QRY")
              view = "Design";
          }
          document = new SqlServerSqlDocument(ServiceManager.GetContainer(Constants.SqlProviderId), moniker, view, encoding, hierarchy, item);
          // A new document is created empty; only an existing one is read from the moniker.
          if (!createNew)
            document.Load(moniker);
        }
        else
          return base.InternalCreateDocument(moniker, ref view, createNew, encoding, hierarchy, item);

      }
      catch
      {
        // If the constructor threw, document is still null and nothing is disposed; the bare throw
        // keeps the original exception and stack.
        IDisposable disposable = document as IDisposable;
        if (disposable != null)
          disposable.Dispose();
        throw;
      }
      return document;
    }
  }
}

using System;
using System.Data;

namespace Devart.SytaTor
{
  /// <summary>
  /// What a summary controller loaded for one object and one kind of summary (SummaryTypes): the
  /// summary window's panels show its properties, its DDL text or its data.
  /// </summary>
  public interface ISummaryInfo : IDisposable
  {
    ISummaryProperties Properties { get; }

    /// <summary>The object's DDL (the Ddl panel).</summary>
    string Text { get; }

    /// <summary>The database the text stands in; null or empty: the connection's own.</summary>
    string DatabaseName { get; }

    /// <summary>The object's rows (the Data panel).</summary>
    DataTable Data { get; }
  }
}

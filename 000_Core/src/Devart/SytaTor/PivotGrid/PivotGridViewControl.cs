using System;
using System.Data;
using System.Windows.Forms;
using System.Xml;
using Devart.Shell;

namespace Devart.SytaTor.PivotGrid
{
  /// <summary>
  /// Stands in for the pivot grid module's view control, which no file holds: the SQL document's PivotGrid view,
  /// a read-only grid of the table the document hands it (no pivot layout, so nothing to save).
  /// </summary>
  public class PivotGridViewControl : DataGridView, IDocumentViewControl, IDataAwarable
  {
    public PivotGridViewControl()
    {
      ReadOnly = true;
      AllowUserToAddRows = false;
    }

    public DataTable DataTable
    {
      get { return DataSource as DataTable; }
      set { DataSource = value; }
    }

    public IDocument Document { get; set; }

    public IDocumentView DocumentView
    {
      get { return Document != null ? Document.Views["PivotGrid"] : null; }
    }

    public bool HasDataToSerialize
    {
      get { return false; }
    }

    public bool Modified { get; set; }

    public event EventHandler Changed { add { } remove { } }

    public void LoadFromXml(XmlReader reader)
    {
    }

    public void SaveToXml(XmlWriter writer, bool isUndo = false)
    {
    }
  }
}

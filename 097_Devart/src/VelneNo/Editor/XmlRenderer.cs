/*
 * Exports the editor's document data as XML in one serialization call instead of writing lines and
 * styles, catching any failure and handing it to ErrorReporter.
 */
using System;
using System.Xml.Serialization;
using System.Windows.Forms;
using VelneNo.Common;
using VelneNo.Editor;
using VelneNo.Syntax;

namespace VelneNo.Editor
{
  #region Class " XmlRenderer "
  internal class XmlRenderer : TextWriterRenderer
  {
    #region / private methods /


    /// <summary>
    /// Writes an XML document.
    /// </summary>
    private void WriteXml()
    {
      XmlSerializer ser = new XmlSerializer(typeof(DocumentData));
      try
      {
        // The SyntaxEditor cast sits inside the try, so a wrong document type is caught like a
        // serialization error.
        ser.Serialize(writer, ((SyntaxEditor)document).GetDocumentData());
      }
      catch (Exception x)
      {
        // Flushes partial output before the error is reported.
        writer.Flush();
        ErrorReporter.Report(x);
      }
    }

    #endregion / private methods /	

    #region / protected methods /

    /// <summary>
    /// Writes all the data for the document.
    /// </summary>
    protected override void RenderLines()
    {
      WriteXml();
    }

    #endregion / protected methods /
  }
  #endregion Class " XmlRenderer "
}

/*
 * Resolves print-page macros for a diagram: 'f' yields the file name of the diagram's IDocument,
 * while 't'/'T' and 'd'/'D' yield the current local time and date in short and long forms,
 * formatted by the current culture.
 */
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using System.IO;
using Devart.Shell;
using Devart.Shell.Controls;
using Devart.Diagram;

namespace Devart.SytaTor.Diagramming
{
  public class Utils
  {
    /// <summary>
    /// Resolves the value of a macro in header, footer, watermark.
    /// </summary>
    /// <param name="sender">Event source.</param>
    public static void PrintServicePageMacroResolve(object sender, Devart.Diagram.Diagram diagram, PageMacroResolveEventArgs e)
    {
      char macro = e.Macro;

      // Matching is case-sensitive, and any other character leaves e.Value as it was.
      if (macro == 'f')
      {
        IDocument document = diagram.GetService<IDocument>();
        // With no IDocument service, 'f' becomes an empty string.
        if (document == null)
        {
          e.Value = string.Empty;
          return;
        }

        e.Value = System.IO.Path.GetFileName(document.FileName);
        return;
      }

      if (macro == 't')
      {
        e.Value = DateTime.Now.ToShortTimeString();
        return;
      }

      if (macro == 'T')
      {
        e.Value = DateTime.Now.ToLongTimeString();
        return;
      }

      if (macro == 'd')
      {
        e.Value = DateTime.Now.ToShortDateString();
        return;
      }

      if (macro == 'D')
      {
        e.Value = DateTime.Now.ToLongDateString();
        return;
      }
    }
  }
}

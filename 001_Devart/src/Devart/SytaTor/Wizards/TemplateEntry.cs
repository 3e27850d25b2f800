/*
 * Pairs a template path with its bare file name, which ToString returns for display while
 * TemplateFilePath keeps the full path.
 */
using Devart.Shell.Utils;

namespace Devart.SytaTor.Wizards {
  public class TemplateEntry {
    private string m_templateFilePath;
    private string m_templateFileName;

    public TemplateEntry(string templateFilePath) {
      m_templateFilePath = templateFilePath;
      try {
        m_templateFileName = System.IO.Path.GetFileName(templateFilePath);
      }
      catch (System.ArgumentException e) {
        Tracer.WriteException(e);
        m_templateFileName = templateFilePath;
      }
    }

    public string TemplateFilePath {
      get { return m_templateFilePath; }
    }

    public override string ToString() {
      return m_templateFileName;
    }
  }
}

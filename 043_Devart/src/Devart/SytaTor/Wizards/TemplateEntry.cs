/*
 * Pairs a template file path with the file name shown by ToString. If Path.GetFileName rejects the
 * path, the exception is traced and the full path is shown instead.
 */
using Devart.Shell.Common;
using System;
using System.IO;

namespace Devart.SytaTor.Wizards
{
  public class TemplateEntry
  {
    private readonly string fullName;
    private string name;

    public TemplateEntry(string templateFilePath)
    {
      this.fullName = templateFilePath;
      try
      {
        this.name = Path.GetFileName(templateFilePath);
      }
      catch (ArgumentException ex)
      {
        Tracer.WriteException((Exception) ex);
        this.name = templateFilePath;
      }
    }

    public string TemplateFilePath => this.fullName;

    public override string ToString() => this.name;
  }
}

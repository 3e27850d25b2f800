/*
 * Serializes editor settings as XML to output: WriteLines calls SaveSettings, which serializes the
 * document's CreateAccessor result and, on any exception, flushes output and passes it to
 * ErrorLog.a.
 */
using System;
using VelneNo.Common;
using System.Xml.Serialization;

namespace VelneNo.Editor
{
  internal class SettingsSaver : StyledTextPrinter
  {
    #region Non-Public Methods

    private void SaveSettings()
    {
      XmlSerializer t_xS = new XmlSerializer(typeof(SyntaxEditSettings));
      try
      {        
        t_xS.Serialize(output, ((SyntaxEditor)document).CreateAccessor());
      }
      catch (Exception ex)
      {
        output.Flush();
        ErrorLog.a(ex);
      }
    }

    protected override void WriteLines()
    {
      SaveSettings();
    }
    #endregion
  }
}

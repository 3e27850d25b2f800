/*
 * Connects the SSIS designer to the Redshift source editor. Initialize stores the service provider
 * and component metadata, and Edit later passes them, together with the variables and connections,
 * to a modal RedshiftSourceEditor. Help, New and Delete do nothing.
 */
using System;
using System.Windows.Forms;

using Devart.Data.PostgreSql;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using RuntimeType = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using WrapperType = Microsoft.SqlServer.Dts.Pipeline.Wrapper;

namespace Devart.SSIS.Redshift.Design
{
  internal class RedshiftSourceComponentUI : IDtsComponentUI
  {
    private IDTSComponentMetaData100 componentMetadata;
    private IServiceProvider sp;

    public void Initialize(IDTSComponentMetaData100 dtsComponentMetadata, IServiceProvider serviceProvider)
    {
      sp = serviceProvider;
      componentMetadata = dtsComponentMetadata;
    }

    public void Help(IWin32Window parentWindow)
    {}

    public void New(IWin32Window parentWindow)
    {}

    public void Delete(IWin32Window parentWindow)
    {}

    /// <summary>
    /// Returns true only when the dialog closes with OK, and the using block disposes the dialog
    /// either way. Initialize must have run first, or null metadata and a null provider reach the
    /// editor.
    /// </summary>
    public bool Edit(IWin32Window parentWindow, Variables vars, Connections cons)
    {
      using (RedshiftSourceEditor dlg = new RedshiftSourceEditor(sp, componentMetadata, vars, cons, true))
      {
        if (dlg.ShowDialog(parentWindow) == DialogResult.OK)
        {
          return true;
        }
      }
      return false;
    }
  }
}

/*
 * Edits a select statement property through a modal dialog. It finds the component's metadata and
 * designer host, then takes the package variables and the connection service's connections. It
 * asks the component's connection editor to build the dialog with them. The dialog's selected item
 * becomes the new value only on OK; cancelling keeps the old value.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;

using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

using Devart.SSIS.Common;

namespace Devart.SSIS.Common.Design
{
  internal class SourceSelectStmtEditor : UITypeEditor
  {
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }

    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      IDTSComponentMetaData100 metadata = PipelineDesignHelper.GetComponentMetadata(context);
      IDesignerHost host = PipelineDesignHelper.GetDesignerHost(context);

      IDtsConnectionService service = (IDtsConnectionService)host.GetService(typeof(IDtsConnectionService));
      Package pkg = host.RootComponent as Package;

      // Keeps the old value when the designer root is not a package or no connection editor
      // exists.
      if (pkg == null)
        return value;
      Variables vars = pkg.Variables;

      ComponentBase dlg1 = ComponentHelperFactory.GetConnectionEditor(metadata);
      if (dlg1 == null)
        return value;
      // The dialog is disposed after it closes, whichever button closed it.
      using (SelectStatementDialog pe = dlg1.CreateEditor(provider, metadata, vars, service.GetConnections(), false))
      {
        if (pe.ShowDialog() == DialogResult.OK)
        {
          return pe.SelectedItem;
        }
      }

      return value;
    }
  }
}

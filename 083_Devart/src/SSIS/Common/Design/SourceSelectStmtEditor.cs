/*
 * Provides a modal property-grid editor for the SQL statement of a source component. It reads the
 * component metadata and designer host from the context, takes the connection service and the
 * package variables, and asks the component's helper to build a query designer dialog. If the
 * dialog closes with OK, its SqlCommand becomes the new value; in every other case the value
 * passed in is returned unchanged.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing.Design;
using System.Windows.Forms;

using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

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
            IDTSComponentMetaData100 metadata = DesignTimeServices.GetMetadataFromContext(context);
            IDesignerHost host = DesignTimeServices.GetDesignerHostFromContext(context);
			IDtsConnectionService svc = (IDtsConnectionService)host.GetService(typeof(IDtsConnectionService));
            Package package = host.RootComponent as Package;
            // Outside a package designer (for example, no root Package) the edit is abandoned and
            // the current value is returned.
            if (package == null) return value;
            Variables vars = package.Variables;

            ComponentHelperBase helper = BufferValueReader.GetComponentHelper(metadata);
            // If no helper is found for this component's metadata, no dialog can be built, so the
            // current value is kept.
            if (helper == null) return value;
            // The designer is disposed by the using block whether or not the dialog was accepted.
            using (DesignerBase q = helper.CreateDesigner(provider, metadata, vars, svc.GetConnections(), false))
                if (q.ShowDialog() == DialogResult.OK) return q.SqlCommand;

            return value;
        }
    }
}

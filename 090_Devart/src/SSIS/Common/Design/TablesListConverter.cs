/*
 * Supplies the design-time list of table names for SSIS destination and lookup components. It
 * reads the component object stored in the DesignObject custom property and binds the package's
 * connections to the component's metadata. It then opens the component's connections, asks it for
 * its tables and releases everything again. Any exception along the way is swallowed, so the list
 * is empty unless GetTables succeeds.
 */
using System;
using System.Drawing.Design;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms.Design;
using Microsoft.SqlServer.Dts.Pipeline.Design;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using DTS = Microsoft.SqlServer.Dts.Runtime;
using DTSDESIGN = Microsoft.SqlServer.Dts.Runtime.Design;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.Common.Design
{
    internal class TablesListConverter : TypeConverterBase
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // Starts empty, so a missing component or any failure still returns an empty set of
            // values.
            string[] tables = new string[0];

            IDTSComponentMetaData100 componentMetaData = DesignHelper.GetComponentMetaData(context);
            IDesignerHost designerHost = DesignHelper.GetDesignerHost(context);

            if (componentMetaData != null)
            {
                try
                {
                    IDTSCustomProperty100 property = componentMetaData.CustomPropertyCollection[(object)"DesignObject"];
                    BaseComponent component = null;

                    // Only these two component kinds are queried. Any other DesignObject value
                    // leaves component null and the list empty.
                    if (property.Value is DestinationComponent)
                        component = (DestinationComponent)property.Value;
                    else if (property.Value is LookupComponent)
                        component = (LookupComponent)property.Value;

                    if (component != null)
                    {
                        DTS.Connections connections = ((DTSDESIGN.IDtsConnectionService)designerHost.GetService(typeof(DTSDESIGN.IDtsConnectionService))).GetConnections();
                        DesignHelper.SetConnectionManager(componentMetaData, connections);
                        // Called with a null transaction, since the component is only being opened
                        // at design time.
                        component.AcquireConnections(null);
                        // ReleaseConnections runs even if GetTables throws, and the connection
                        // manager binding is undone in the outer finally.
                        try
                        {
                            tables = component.GetTables();
                        }
                        finally
                        {
                            component.ReleaseConnections();
                        }
                    }
                }
                catch (Exception)
                {
                }
                finally
                {
                    // Runs on every path through the try, including when no supported component
                    // was found.
                    DesignHelper.ReleaseConnectionManager(componentMetaData);
                }
            }

            return new StandardValuesCollection(tables);
        }
    }
}

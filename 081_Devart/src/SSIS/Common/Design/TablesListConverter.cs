/*
 * Fills a property's dropdown with table names read over a destination or lookup component's live
 * connection. It gets the component object from the DesignObject custom property, binds runtime
 * connections to the package's managers, lists the tables, then releases and unbinds the
 * connections.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;

using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;

namespace Devart.SSIS.Common.Design
{
    class TablesListConverter : PropertyValueConverter
    {
	    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
		{
            // Returned empty when metadata is missing, the design object is of another type, or
            // any step throws.
            string[] tables = new string[] { };

            IDTSComponentMetaData100 metadata = DesignTimeHelper.GetComponentMetadata(context);
            IDesignerHost designerHost = DesignTimeHelper.GetDesignerHost(context);
		    
            if (metadata != null)
            {
                try
                {
                    IDTSCustomProperty100 prop = metadata.CustomPropertyCollection["DesignObject"];
                    BaseComponent customComponent = null;
                    if (prop.Value is DestinationComponent)
                        customComponent = (DestinationComponent)prop.Value;
                    else if (prop.Value is LookupComponent)
                        customComponent = (LookupComponent)prop.Value;

                    if (customComponent != null)
                    {
                        // A null designer host throws here and is caught below, leaving the list
                        // empty.
                        IDtsConnectionService connMan = (IDtsConnectionService)designerHost.GetService(typeof(IDtsConnectionService));
                        Connections connections = (Connections)connMan.GetConnections();

                        // Connections are bound before AcquireConnections. The inner finally
                        // releases them even if GetTables throws, and the outer finally clears the
                        // binding on every path once metadata was found.
                        DesignTimeHelper.BindConnections(metadata, connections);
                        customComponent.AcquireConnections(null);
                        try
                        {
                            tables = customComponent.GetTables();
                        }
                        finally
                        {
                            customComponent.ReleaseConnections();
                        }
                    }
                }
                catch (Exception)
                {
                    // suppress exception as the instance cannot yet fully initialize the connection until it has been bound to design surface.
                }
                finally
                {
                    DesignTimeHelper.ClearConnections(metadata);
                }
            }

            return new TypeConverter.StandardValuesCollection(tables);
		}
    }
}

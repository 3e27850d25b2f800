/*
 * Fills a property-grid drop-down with table names read live from the data source at design time.
 * It reads the DesignObject custom property of the edited component and acts only for destination
 * or lookup components. For those it passes the designer's connections to
 * DesignHelper.AttachConnections, acquires them, calls GetTables and releases them. Any failure
 * yields an empty list.
 */
namespace Devart.SSIS.Common.Design
{
    using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
    using Microsoft.SqlServer.Dts.Runtime;
    using Microsoft.SqlServer.Dts.Runtime.Design;
    using System;
    using System.ComponentModel;
    using System.ComponentModel.Design;

    internal class TablesListConverter : StandardValuesConverterBase
    {
        public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
        {
            // This empty default is returned when metadata is missing, the component type does not
            // match, or any step throws.
            string[] values = new string[0];

            IDTSComponentMetaData100 metadata = DesignHelper.GetComponentMetadata(context);
            IDesignerHost host = DesignHelper.GetCurrentDesignerHost(context);
            if (metadata != null)
            {
                try
                {
                    IDTSCustomProperty100 customProperty = metadata.CustomPropertyCollection[ConnectionManagerBase3.DesignObject];
                    Devart.SSIS.SqlShim.BaseComponent component = null;
                    if (customProperty.Value is Devart.SSIS.SqlShim.DestinationComponent)
                        component = (Devart.SSIS.SqlShim.DestinationComponent)customProperty.Value;
                    else if (customProperty.Value is Devart.SSIS.SqlShim.LookupComponent)
                        component = (Devart.SSIS.SqlShim.LookupComponent)customProperty.Value;

                    if (component != null)
                    {
                        Connections connections = ((IDtsConnectionBaseService)(IDtsConnectionService)host.GetService(typeof(IDtsConnectionService))).GetConnections();
                        DesignHelper.AttachConnections(metadata, connections);
                        // Acquire connections now.
                        component.AcquireConnections(null);
                        // ReleaseConnections runs even when GetTables throws.
                        try
                        {
                            values = component.GetTables();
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
                    // Detach runs whenever metadata exists, even if an earlier step threw before
                    // connections were attached.
                    DesignHelper.DetachConnections(metadata);
                }
            }
            return new StandardValuesCollection(values);
        }
    }
}

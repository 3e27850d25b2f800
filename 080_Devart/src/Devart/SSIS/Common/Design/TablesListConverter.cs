/*
 * Fills a designer drop-down with table names. It asks the component stored in the DesignObject
 * custom property for its tables, using the package's connections bound for design time, and any
 * failure along the way yields an empty list.
 */
using System;
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using Microsoft.SqlServer.Dts.Runtime.Design;
using System.ComponentModel.Design;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.Common.Design
{
  using LookupComponent = Devart.SSIS.SqlShim.LookupComponent;
  internal class TablesListConverter : ValueTypeConverter
  {
    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      string[] tablesNames = new string[0];

      IDTSComponentMetaData100 compMetaData = PipelineDesignHelper.GetComponentMetadata(context);
      IDesignerHost designerHost = PipelineDesignHelper.GetDesignerHost(context);

      // When there is no component metadata, the method returns before the try, so
      // ClearRuntimeConnections is not called in that case.
      if (compMetaData == null)
        return new TypeConverter.StandardValuesCollection(tablesNames);

      try
      {
        IDTSCustomProperty100 designProperty = compMetaData.CustomPropertyCollection["DesignObject"];
        BaseComponent designCallback = null;

        // Only destination and lookup components are queried; for any other value, tablesNames
        // stays empty.
        if (designProperty.Value is DestinationComponent)
          designCallback = (DestinationComponent)designProperty.Value;
        else if (designProperty.Value is LookupComponent)
          designCallback = (LookupComponent)designProperty.Value;

        if (designCallback != null)
        {
          Connections connections = ((IDtsConnectionBaseService)designerHost.GetService(typeof(IDtsConnectionService))).GetConnections();
          PipelineDesignHelper.BindRuntimeConnections(compMetaData, connections);

          // Connections are acquired before GetTables and released in the finally block, even if
          // listing the tables throws.
          designCallback.AcquireConnections(null);
          try
          {
            tablesNames = designCallback.GetTables();
          }
          finally
          {
            designCallback.ReleaseConnections();
          }
        }
      }
      catch (Exception)
      {
      }
      finally
      {
        // Runs whenever metadata was found, including after a swallowed exception, and undoes the
        // binding made above.
        PipelineDesignHelper.ClearRuntimeConnections(compMetaData);
      }

      return new TypeConverter.StandardValuesCollection(tablesNames);
    }
  }
}

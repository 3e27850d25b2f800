/*
 * Declares the SugarCRM destination adapter to SSIS through the DtsPipelineComponent attribute. By
 * overriding members of DestinationComponent, it supplies the Sugar-specific values: a default
 * batch size of 100, the connection name, type and description, the row loader, the id column's
 * type and the shared component info.
 */
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using Devart.SSIS.SqlShim;
using Devart.Common;
using Devart.SSIS.Common;
using Devart.Data.Sugar;

namespace Devart.SSIS.Sugar
{
  [DtsPipelineComponent(
      ComponentType = ComponentType.DestinationAdapter,
      DisplayName = "Devart Sugar Destination",
      Description = "Loads or modifies data into an object of the SugarCRM.",
      IconResource = "Devart.SSIS.Sugar.Images.Destination.ico")]
  public class SugarDestination : DestinationComponent
  {
    internal const string DisplayName = "Devart Sugar Destination";
    internal const string ComponentDescription = "Loads or modifies data into an object of the SugarCRM.";
    internal const string IconResource = "Devart.SSIS.Sugar.Images.Destination.ico";

    protected override int DefaultBatchSize
    {
      get { return 100; }
    }

    protected override string ConnectionName
    {
      get { return "SugarConnectionManager"; }
    }

    protected override string ConnectionType
    {
      get { return "QuadeNiaugar"; }
    }

    protected override string ConnectionDescription
    {
      get { return "Devart Connection Manager for Sugar connections"; }
    }

    protected override DataLoader CreateLoader()
    {
      // The cast goes through object, so it compiles whatever the static type of connection is. At
      // run time, a connection that is not a SugarConnection2 throws InvalidCastException before
      // the loader is built.
      return new SugarLoader(ObjectName, (SugarConnection2)(object)connection);
    }

    protected override void SetupIdColumn(IDTSOutputColumn100 column)
    {
      // Makes the id output column a GUID, with length, precision, scale and code page all zero,
      // since a GUID uses none of them.
      column.SetDataTypeProperties(DataType.DT_GUID, 0, 0, 0, 0);
    }

    internal override Common.ComponentBase Helper
    {
      get { return SugarComponentInfo.Instance; }
    }
  }
}

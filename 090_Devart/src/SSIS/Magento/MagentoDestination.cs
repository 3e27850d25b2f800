/*
 * Declares an SSIS destination adapter that writes pipeline rows to the object named by ObjectName
 * over a Magento connection. It supplies the connection identity, default batch size, loader and
 * Id column type that its DestinationComponent base asks for.
 */
using System.ComponentModel;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime;
using DtsWrapper = Microsoft.SqlServer.Dts.Runtime.Wrapper;
using PipelineWrapper = Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.Common;
using Devart.Data.Magento;
using Devart.SSIS.Common;
using Devart.Data;
using Devart.SSIS.SqlShim;

namespace Devart.SSIS.Magento
{
  [DtsPipelineComponentAttribute(ComponentType = ComponentType.DestinationAdapter, DisplayName = MagentoDestination.ComponentName, Description = MagentoDestination.ComponentDescription, IconResource = MagentoDestination.IconResourcePath, CurrentVersion = 0)]
  public class MagentoDestination : DestinationComponent
  {
    internal const string ComponentName = "Devart Magento Destination";
    internal const string ComponentDescription = "Loads or modifies data into an object of the Magento.";
    internal const string IconResourcePath = "Devart.SSIS.Magento.Images.Destination.ico";

    protected override int DefaultBatchSize => 1;
    protected override string ConnectionName => "MagentoConnectionManager";
    protected override string ConnectionType => "DevartMagento";
    protected override string ConnectionDescription => "Devart Connection Manager for Magento connections";

    protected override DataLoader CreateLoader()
    {
      // Casting through object lets this compile whatever the static type of the connection field
      // is. It still throws InvalidCastException at run time if the acquired connection is not a
      // MagentoConnection.
      var loader = new MagentoLoader(ObjectName, (MagentoConnection)(object)connection);
      return loader;
    }

    protected override void SetupIdColumn(IDTSOutputColumn100 column)
    {
      // Arguments are type, length, precision, scale and code page, so the Id output column
      // becomes a Unicode string of up to 50 characters. The zeros are not used for DT_WSTR.
      column.SetDataTypeProperties(DtsWrapper.DataType.DT_WSTR, 50, 0, 0, 0);
    }

    internal override ComponentBase Helper => MagentoHelper.Instance;
  }
}

/*
 * Registers a QuickBooks destination adapter for SSIS data flows by supplying the hooks of
 * DestinationComponent: the connection manager name and type it accepts, a batch size of 25, a
 * QuickBooksLoader that writes the rows, a 20-character Unicode ID column and the shared
 * QuickBooksHelper instance.
 */
using Devart.Common;
using Devart.Data.QuickBooks;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;
using System.Windows.Forms.Design;
using Devart.SSIS.SqlShim;


namespace Devart.SSIS.QuickBooks
{
    /// <summary>
    /// Attribute arguments must be compile-time constants, so DisplayName and Description reuse the
    /// const fields, while IconResource repeats the text of IconResourceName as a literal.
    /// </summary>
    [DtsPipelineComponent(DisplayName = ComponentName,
      ComponentType = ComponentType.DestinationAdapter, IconResource = "Devart.SSIS.QuickBooks.Images.Destination.ico",
      Description = ComponentDescription, CurrentVersion = 0)]
    public class QuickBooksDestination : DestinationComponent
    {
        internal const string ComponentName = "Devart QuickBooks Destination";
        internal const string ComponentDescription = "Loads or modifies data into an object of the QuickBooks.";
        internal const string IconResourceName = "Devart.SSIS.QuickBooks.Images.Destination.ico";

        protected override int DefaultBatchSize
        {
            get { return 25; }
        }

        protected override string ConnectionName
        {
            get { return "QuickBooksConnectionManager"; }
        }
        protected override string ConnectionType
        {
            get { return "DevartQuickBooks"; }
        }
        protected override string ConnectionDescription
        {
            get { return "Devart Connection Manager for QuickBooks connections"; }
        }

        protected override DataLoader CreateLoader()
        {
            // Going through object lets the cast compile whatever the static type of connection
            // is; at run time it throws InvalidCastException if the connection is not a
            // QuickBooksConnection2.
            return new QuickBooksLoader(ObjectName, (QuickBooksConnection2)(object)connection);

        }

        protected override void SetupIdColumn(IDTSOutputColumn100 column)
        {
            // Length 20 with precision, scale and code page all 0; DT_WSTR is a Unicode type and
            // takes no code page.
            column.SetDataTypeProperties(DataType.DT_WSTR, 20, 0, 0, 0);
        }



        internal override Common.ComponentBase Helper
        {
            get
            {
                return QuickBooksHelper.Instance;
            }
        }
    }
}

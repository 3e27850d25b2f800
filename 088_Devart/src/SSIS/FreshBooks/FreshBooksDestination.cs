/*
 * Defines an SSIS destination adapter by supplying the settings its base component asks for: a
 * default batch size, the connection manager name, type and description it expects, a table loader
 * over the configured object name and connection, and the type of the id output column.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Devart.SSIS.Common;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.FreshBooks
{
	[DtsPipelineComponent(
		DisplayName = FreshBooksDestination.ComponentDisplayName,
		Description = FreshBooksDestination.ComponentDescription,
		ComponentType = ComponentType.DestinationAdapter,
		IconResource = "Devart.SSIS.FreshBooks.Images.Destination.ico",
		CurrentVersion = 0)]
	public class FreshBooksDestination : DestinationComponent
	{

		internal const string ComponentDisplayName = "Devart FreshBooks Destination";
		internal const string ComponentDescription = "Loads or modifies data into an object of the FreshBooks.";
		internal const string IconResourceName = "Devart.SSIS.FreshBooks.Images.Destination.ico";

		protected override int DefaultBatchSize {
			get {
				// The default batch size is a single row.
				return 1;
			}
		}

		protected override string ConnectionName {
			get {
				return "FreshBooksConnectionManager";
			}
		}

		protected override string ConnectionType {
			get {
				return "DevartFreshBooks";
			}
		}

		protected override string ConnectionDescription {
			get {
				return "Devart Connection Manager for FreshBooks connections";
			}
		}

		protected override Devart.Common.DataLoader CreateLoader()
		{
			// The cast goes through object, so the conversion is checked only at run time and
			// throws InvalidCastException if the connection has another type.
			return new Devart.Data.TableLoader(ObjectName, (Devart.Data.DataConnection)(object)connection);
		}

		protected override void SetupIdColumn(IDTSOutputColumn100 column)
		{
			// Id values are Unicode strings of length 11. The zero precision, scale and code page
			// suit DT_WSTR, which uses none of them.
			column.SetDataTypeProperties(DataType.DT_WSTR, 11, 0, 0, 0);
		}

		internal override Common.ComponentBase Helper {
			get { return FreshBooksConnectionManagerInfo.Instance; }
		}

	}
}

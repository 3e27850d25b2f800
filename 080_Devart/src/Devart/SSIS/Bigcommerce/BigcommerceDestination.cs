/*
 * Plugs BigCommerce into an SSIS data-flow destination built on DestinationComponent. The class
 * supplies the connection manager's name, type and description, a batch size of one, and a
 * TableLoader over the chosen object and connection. It also types the generated id output column
 * and returns a shared helper instance.
 */
using System.ComponentModel;
using Devart.Common;
using Devart.Data;
using Microsoft.SqlServer.Dts.Pipeline;
using Microsoft.SqlServer.Dts.Pipeline.Wrapper;
using Devart.SSIS.SqlShim;
using Microsoft.SqlServer.Dts.Runtime.Wrapper;

namespace Devart.SSIS.Bigcommerce
{
	[DtsPipelineComponent(
		ComponentType = ComponentType.DestinationAdapter, 
		DisplayName = BigcommerceDestination.DisplayNameText, 
		Description = BigcommerceDestination.DescriptionText,
		IconResource = BigcommerceDestination.IconResourceName,
		CurrentVersion = 0)]
	public class BigcommerceDestination : DestinationComponent
	{
		internal const string DisplayNameText = "Devart BigCommerce Destination";
		internal const string DescriptionText = "Loads or modifies data into an object of the BigCommerce.";
		internal const string IconResourceName = "Devart.SSIS.Bigcommerce.Images.Destination.ico";

		#region Properties

		protected override int DefaultBatchSize { get { return 1; } } // only process data per row batches

		protected override string ConnectionName
		{
			get { return "BigCommerceConnectionManager"; }
		}

		protected override string ConnectionType
		{
			get { return "DevartBigCommerce"; }
		}

		protected override string ConnectionDescription
		{
			get { return "Devart Connection Manager for BigCommerce connections"; }
		}

		#endregion


		protected override DataLoader CreateLoader()
		{
			// Casting through object defers the conversion to run time, so a connection that is
			// not a DataConnection throws InvalidCastException here.
			return new TableLoader(this.ObjectName, (DataConnection)(object)this.connection);
		}

		protected override void SetupIdColumn(IDTSOutputColumn100 column)
		{
			// A four-byte signed integer needs no length, precision, scale or code page, so all
			// four are zero.
			column.SetDataTypeProperties(Microsoft.SqlServer.Dts.Runtime.Wrapper.DataType.DT_I4, 0, 0, 0, 0);
		}

		internal override Common.ComponentBase Helper { get { return BigcommerceSsisHelper.Instance; } }
	}
}

using System;
using System.Resources;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;

using Devart.Common;
using Devart.Data;
using Devart.Common.Devart.Data.SqlShim1294312;

namespace Devart.Data.BigQuery
{
	/// <summary>
	/// Represents a connection to a BigQuery database.
	/// </summary>
	[DesignerSerializer("Devart.Data.BigQuery.Design.BigQueryConnectionSerializer, Devart.Data.BigQuery.Design",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[Designer("Devart.Data.BigQuery.Design.BigQueryConnectionDesigner, Devart.Data.BigQuery.Design")]
	[DesignTimeVisible(true)]
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[LocalizedDescription("BigQueryConnection_Description")]
	[ToolboxItem(true)]
	[ToolboxBitmap(typeof(BigQueryConnection), "Images.BigQueryConnection.bmp")]
	internal partial class BigQueryConnection : DataConnection, IDbConnection, IDisposable, ICloneable
	{
	}
}

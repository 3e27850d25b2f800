/*
 * Design-time data set component. It gives DataSetComponentBase fixed product, description and
 * registry-key strings, and creates a DB2DataSet when asked. It can also be built for a plain
 * DataSet with its own display name and bitmap, or restored from serialization data.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using Devart.Common;

namespace Devart.Data.DB2
{
	[Serializable]
	[ToolboxItem(typeof(Db2DataSetComponent))]
	[ToolboxItemFilter("Devart.Data.DB2.DB2DataSet", ToolboxItemFilterType.Allow)]
	internal class Db2DataSetComponent : DataSetComponentBase
	{
		public Db2DataSetComponent() : base(typeof(DB2DataSet))
		{
		}

		/// <summary>
		/// Serialization constructor. It rebuilds state through Deserialize instead of calling a
		/// base constructor with a type.
		/// </summary>
		private Db2DataSetComponent(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) { Deserialize(info, context); }

		/// <summary>
		/// The type argument is not used. This registers System.Data.DataSet and sets the shown
		/// name and image.
		/// </summary>
		public Db2DataSetComponent(Type type, Bitmap bitmap) : base(typeof(System.Data.DataSet))
		{
			DisplayName = "DB2DataSet";
			Bitmap = bitmap;
		}

		protected override string GetProductName() => "DB2";
        protected override string GetDescription() => "obleZa for DB2";
        protected override string GetRegistryKey() => "Software\\Devart\\obleZa\\DB2";

        protected override System.Data.DataSet CreateDataSet() => new DB2DataSet();
    }
}

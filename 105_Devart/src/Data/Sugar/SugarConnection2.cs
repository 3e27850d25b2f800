/*
 * Wraps a Sugar data connection around the shared DataConnection base, bound to
 * SugarDriver.Instance and SugarProviderFactory.Instance. Changing the connection string closes
 * the current session first. Opening an already open connection does nothing. Duplicate and
 * ICloneable.Clone both go through the copy constructor, and CreateSugarCommand narrows the
 * base-created command to SugarCommand.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Design;
using System.Drawing;
using System.Data;
using System.Data.Common;
using Devart.SSIS;
using Devart.SSIS.Attributes;
using Devart.Data.Sugar;

namespace Devart.Data.Sugar
{
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[Designer("Devart.Data.Sugar.Design.SugarConnectionDesigner, Devart.Data.Sugar.Design")]
	[ToolboxBitmap(typeof(SugarConnection2), "Images.SugarConnection.bmp")]
	[DesignerSerializer("Devart.Data.Sugar.Design.SugarConnectionSerializer, Devart.Data.Sugar.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("SugarConnection_Description")]
	internal class SugarConnection2 : DataConnection, IDbConnection, ICloneable
	{
		public SugarConnection2() : base(SugarDriver.Instance)
		{
		}

		public SugarConnection2(string connectionString) : this()
		{
			ConnectionString = connectionString;
		}

		internal SugarConnection2(SugarConnection2 original) : base(original)
		{
		}

		public string ConnectionString
		{
			get { return base.ConnectionString; }
			set
			{
				// Setting the same string again leaves an open connection untouched. Any other
				// value closes it first, so the new settings only take effect on the next Open.
				if (base.ConnectionString != value)
				{
					Close();
					base.ConnectionString = value;
				}
			}
		}

		public override void Open()
		{
			// This guard lets callers such as CommonConnectionManager.AcquireConnection call Open
			// without checking State first.
			if (State != ConnectionState.Open)
				base.Open();
		}

		public SugarConnection2 Duplicate()
		{
			return new SugarConnection2(this);
		}

		object ICloneable.Clone()
		{
			return Duplicate();
		}

		public SugarCommand CreateSugarCommand()
		{
			// The cast throws InvalidCastException if the base ever creates a command that is not
			// a SugarCommand.
			return (SugarCommand)CreateDbCommand();
		}

		protected override DbProviderFactory DbProviderFactory
		{
			get { return SugarProviderFactory.Instance; }
		}
	}
}

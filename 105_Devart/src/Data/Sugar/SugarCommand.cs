using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Drawing;
using Devart.Data.Sugar;
using Devart.Data;
using Devart.Common;
using Devart.Common.Devart.Data.SqlShim1294312;
namespace Devart.Data.Sugar
{
#region Connection
	[ToolboxBitmapAttribute(typeof(SugarCommand), "Images.SugarCommand.bmp")]
	[Designer("Devart.Data.Sugar.Design.SugarCommandDesigner, Devart.Data.Sugar.Design")]
	[DesignTimeVisible(true)]
	[ToolboxItem(true)]
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[DesignerSerializer("Devart.Data.Sugar.Design.SugarCommandSerializer, Devart.Data.Sugar.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[LocalizedDescription("DbCommand_Description")]
	internal partial class SugarCommand : CommandBase
	{
		private SugarParameterCollection _params;

		#region Constructors

		public SugarCommand()
			: base()
		{
		}

		public SugarCommand(string commandText)
			: this()
		{
			this.CommandText = commandText;
		}

		public SugarCommand(string commandText, SugarConnection2 connection)
			: this()
		{
			this.CommandText = commandText;
			SetConnection(connection);
		}
		#endregion

		#region Properties

		/// <summary>
		/// Gets the connection used by the command.
		/// </summary>
		public SugarConnection2 GetConnection()
		{
			// The cast fails if the base connection was set to something other than a
			// SugarConnection2.
			return (SugarConnection2)DbConnection;
		}

		/// <summary>
		/// Sets the connection used by the command.
		/// </summary>
		public void SetConnection(SugarConnection2 value)
		{
			if (DbConnection != value)
			{
				// Any open reader belongs to the old connection, so it is disposed before the
				// switch; setting the same connection again leaves it alone.
				DisposeDataReader();
				DbConnection = (DbConnection)value;
			}
		}

		public SugarParameterCollection GetParameters()
		{
			// Created lazily on first access, so a command that never uses parameters never
			// allocates a collection.
			if (_params == null)
				_params = new SugarParameterCollection(this);
			return _params;
		}

		/// <summary>
		/// Gets the collection of parameters.
		/// </summary>
		protected override System.Data.Common.DbParameterCollection DbParameterCollection
		{
			get
			{
				return GetParameters();
			}
		}

		/// <summary>
		/// Creates a new instance of a <see cref="SugarParameter"/>.
		/// </summary>
		/// <returns>A <see cref="SugarParameter"/> object.</returns>
		public SugarParameter NewParameter()
		{
			return new SugarParameter();
		}

		/// <summary>
		/// Creates a new instance of a <see cref="DbParameter"/> object.
		/// </summary>
		/// <returns>A <see cref="DbParameter"/> object.</returns>
		/// <remarks>
		/// <para>
		/// An application does not call this method directly. This method is called by
		/// <see cref="System.Data.Common.DbParameterCollection"/> when a <see cref="DbParameter"/> is called by the Add method.
		/// </para>
		/// </remarks>
		protected override System.Data.Common.DbParameter CreateDbParameter()
		{
			return NewParameter();
		}

		protected override void ClearParameters()
		{
			// Guarded so that clearing does not create an empty collection just to empty it.
			if (_params != null)
				_params.Clear();
		}

		#endregion

		/// <summary>
		/// Sends the <see cref="System.Data.Common.DbCommand.CommandText"/> to the <see cref="System.Data.Common.DbCommand.Connection"/> and builds a <see cref="DbDataReader"/> object.
		/// </summary>
		/// <returns>A <see cref="SugarDataReader"/> object.</returns>
		public SugarDataReader ExecuteSugarReader()
		{
			// The cast assumes the reader comes from CreateDataReaderInstance, which always builds
			// a SugarDataReader.
			return (SugarDataReader)ExecuteReader(CommandBehavior.Default);
		}

		/// <summary>
		/// Sends the <see cref="System.Data.Common.DbCommand.CommandText"/> to the <see cref="System.Data.Common.DbCommand.Connection"/> and builds a <see cref="DbDataReader"/> object using one of the <see cref="System.Data.CommandBehavior"/> values.
		/// </summary>
		/// <param name="behavior">One of the System.Data.CommandBehavior values.</param>
		/// <returns>A <see cref="SugarDataReader"/> object.</returns>
		public SugarDataReader ExecuteSugarReader(CommandBehavior behavior)
		{
			return (SugarDataReader)ExecuteReader(behavior);
		}

		/// <summary>
		/// Gets or sets the Transact-SQL statement, table name, or stored procedure to execute at the data source.
		/// </summary>
		/// <value>The Transact-SQL statement, table name, or stored procedure to execute. The default value is an empty string.</value>
		public override string CommandText 
		{ 
			get { return base.CommandText; } 
			set { base.CommandText = value; } 
		}

		/// <summary>
		/// Always returns System.Data.CommandType.Text
		/// </summary>
		public override CommandType CommandType
		{
			// The getter always reports Text whatever was set, so callers never see any other
			// command type even after a successful set.
			get { return CommandType.Text; }
			set
			{
				// Stored procedures are rejected outright; other values are passed to the base but
				// are still read back as Text.
				if (value == CommandType.StoredProcedure)
					throw new NotSupportedException("Stored procedures are not supported in Sugar Server.");
				base.CommandType = value;
			}
		}

		/// <summary>
		/// Creates a new instance of a <see cref="Devart.Data.Sugar.SugarCommand"/> object.
		/// </summary>
		/// <returns>This method returns a cloned <see cref="Devart.Data.Sugar.SugarCommand"/> object.</returns>
		public new SugarCommand Clone()
		{
			return (SugarCommand)CloneCommand();
		}

		protected override CommandBase CreateCopy()
		{
			SugarCommand cloneCommand = (SugarCommand)base.CreateCopy();
			// Checked against the field rather than GetParameters() so cloning a command without
			// parameters does not create a collection.
			if (_params != null)
			{
				// Each parameter is cloned, not shared, so changing a value on the copy leaves the
				// original command untouched.
				foreach (SugarParameter parameter in GetParameters())
					cloneCommand.GetParameters().Add(parameter.Clone());
			}
			return cloneCommand;
		}


		#region Implementation of DbCommand
		internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader connection, CommandBehavior behavior)
		{
			return new SugarDataReader(this, connection, behavior);
		}

		protected override DbException ConvertException(Exception exception)
		{
			// A SugarException is returned as is so it is not wrapped twice; any other exception
			// keeps its message and becomes the inner exception.
			if (exception is SugarException)
				return (SugarException)exception;
			return new SugarException(exception.Message, exception);
		}
		#endregion
	}

	#endregion
}

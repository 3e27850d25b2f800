using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing;

namespace Devart.Data.Magento
{
	/// <summary>
	/// Represents an SQL statement to execute against a Magento database.
	/// </summary>
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[DesignTimeVisible(true)]
	[DesignerSerializer("Devart.Data.Magento.Design.MagentoCommandSerializer, Devart.Data.Magento.Design",
		"System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[ResDescription("DbCommand_Description")]
	[ToolboxItem(true)]
	[Designer("Devart.Data.Magento.Design.MagentoCommandDesigner, Devart.Data.Magento.Design")]
	[ToolboxBitmap(typeof(MagentoCommand), "Images.MagentoCommand.bmp")]
	public class MagentoCommand : SqlShimCommand
	{
		/// <summary>
		/// Created lazily by the Parameters getter; it stays null until a caller asks for it.
		/// </summary>
		private MagentoParameterCollection parameters;

		#region Constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="MagentoCommand"/> class.
		/// </summary>
		public MagentoCommand()
		{
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MagentoCommand"/> class with the text of the query.
		/// </summary>
		/// <param name="commandText">The text of the query.</param>
		public MagentoCommand(string commandText)
			: this()
		{
			CommandText = commandText;
		}

		/// <summary>
		/// Initializes a new instance of the <see cref="MagentoCommand"/> class with the text of the query and the <see cref="MagentoConnection"/>.
		/// </summary>
		/// <param name="commandText">Text of the query.</param>
		/// <param name="connection"><see cref="MagentoConnection"/> object which represents a connection to a Magento database.</param>
		public MagentoCommand(string commandText, MagentoConnection connection)
			: this()
		{
			CommandText = commandText;
			Connection = connection;
		}

		#endregion

		#region Properties

		/// <summary>
		/// Gets or sets a <see cref="MagentoConnection"/> used by this instance of the <see cref="MagentoCommand"/>.
		/// </summary>
		/// <value>The connection to a Magento Database. The default value is null.</value>
		[ResDescription("DbCommand_Connection")]
		[Category("Behavior")]
		[Editor("Devart.Data.Magento.Design.MagentoConnectionEditor, Devart.Data.Magento.Design",
			"System.Drawing.Design.UITypeEditor, System.Drawing")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[MergableProperty(false)]
		[TypeConverterAttribute("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
		public new MagentoConnection Connection
		{
			get { return (MagentoConnection)DbConnection; }
			set
			{
				// PropertyChanging runs only on a real change, so assigning the same connection
				// does nothing.
				if (DbConnection != value)
				{
					PropertyChanging();

					DbConnection = value;
				}
			}
		}

		/// <summary>
		/// Gets the <see cref="MagentoParameterCollection"/>.
		/// </summary>
		/// <value>Parameters of the statement.</value>
		[ResDescription("DbCommand_Parameters")]
		[Category("Data")]
		[Editor("Devart.Data.Magento.Design.MagentoCommandParametersEditor, Devart.Data.Magento.Design",
			"System.Drawing.Design.UITypeEditor, System.Drawing")]
		[MergableProperty(false)]
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public MagentoParameterCollection Parameters
		{
			get
			{

				// The collection is bound to this command at creation, so it is made once and then
				// reused.
				if (parameters == null)
					parameters = new MagentoParameterCollection(this);
				
				return parameters;
			}
		}

		protected override DbParameterCollection DbParameterCollection
		{
			get { return Parameters; }
		}

		#endregion

		#region Methods

		/// <summary>
		/// Creates a <see cref="MagentoParameter"/> object.
		/// </summary>
		public MagentoParameter CreateParameter()
		{
			return new MagentoParameter();
		}

        protected override DbParameter CreateDbParameter()
        {
            return CreateParameter();
        }

        protected override void ClearParameters()
        {
            // Uses the field and not the property so that clearing does not allocate an empty
            // collection.
            if (parameters != null)
                parameters.Clear();
        }

        /// <summary>
		/// Sends the CommandText to the Connection and builds a MagentoDataReader using default <b>CommandBehavior.Default</b>.
		/// </summary>
		/// <returns>A <see cref="MagentoDataReader"/> object.</returns>
		public new MagentoDataReader ExecuteReader()
		{
			// The cast holds because CreateReader below always builds a MagentoDataReader.
			return (MagentoDataReader)base.ExecuteReader(CommandBehavior.Default);
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a MagentoDataReader using one of the <see cref="CommandBehavior"/> values.
		/// </summary>
		/// <returns>A <see cref="MagentoDataReader"/> object.</returns>
		public new MagentoDataReader ExecuteReader(CommandBehavior behavior)
		{
			return (MagentoDataReader)base.ExecuteReader(behavior);
		}

		#endregion

		#region Implementation

		[ResDescription("DbCommand_CommandText")]
		[Category("Data")]
		[DefaultValue("")]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor("Devart.Data.Magento.Design.MagentoCommandTextEditor, Devart.Data.Magento.Design",
			"System.Drawing.Design.UITypeEditor, System.Drawing")]
		public override string CommandText
		{ 
			get { return base.CommandText; } 
			set { base.CommandText = value; }
		}

		[ResDescription("DbCommand_CommandType")]
		[Category("Data")]
		[DefaultValue(CommandType.Text)]
		[RefreshProperties(RefreshProperties.Repaint)]
		[Editor("Devart.Data.Magento.Design.MagentoCommandTypeEditor, Devart.Data.Magento.Design",
			"System.Drawing.Design.UITypeEditor, System.Drawing")]
		public override CommandType CommandType
		{
			get { return base.CommandType; }
			set
			{
				// Only Text and TableDirect reach the base setter; StoredProcedure throws.
				if (value == CommandType.StoredProcedure)
					throw new NotSupportedException("Stored procedures are not supported in Magento.");

				base.CommandType = value;
			}
		}

		public new MagentoCommand Clone()
		{
			return (MagentoCommand)base.Clone();
		}

		/// <summary>
		/// Parameters are copied one by one into the clone's own collection. Without this the clone
		/// would have no parameters, because a collection cannot be shared between two commands.
		/// </summary>
		protected override SqlShimCommand InternalClone()
		{
			MagentoCommand command = (MagentoCommand)base.InternalClone();
			// Skipped when the collection was never created, so cloning allocates nothing extra.
			if (parameters != null)
			{
				foreach (MagentoParameter parameter in Parameters)
					command.Parameters.Add(parameter.Clone());
			}

			return command;
		}

		internal override SqlShimDataReader CreateReader(IResultSet resultSet, CommandBehavior behaviour)
		{
			return new MagentoDataReader(this, resultSet, behaviour);
		}

		protected override DbException WrapException(Exception ex)
		{
			// Provider exceptions pass through unchanged. Anything else is wrapped with its
			// message kept and the original kept as the inner exception.
			return ex is MagentoException ? (MagentoException)ex : new MagentoException(ex.Message, ex);
		}

		#endregion
	}
}

namespace Devart.Data.Salesforce
{
	using System;
	using System.Data;
	using System.Data.Common;
	using System.ComponentModel;

	using Devart.Data;
	using Devart.Data.Expressions;
	using Devart.Common;
	using Devart.Common.Devart.Data.SqlShim1535678;

	/// <include file='SalesforceDocs.xml' path='docs/SalesforceCommand/Class/*'/>
	[TypeConverter("Devart.Common.Design.ParentTypeConverter, Devart.Data.Design")]
	[ToolboxItem(true)]
	[DesignTimeVisible(true)]
	[ResourceDescription("DbCommand_Description")]
	[Designer("Devart.Data.Salesforce.Design.SalesforceCommandDesigner, Devart.Data.Salesforce.Design")]
	[System.ComponentModel.Design.Serialization.DesignerSerializer("Devart.Data.Salesforce.Design.SalesforceCommandSerializer, Devart.Data.Salesforce.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
	[System.Drawing.ToolboxBitmap(typeof(SalesforceCommand), "Images.SalesforceCommand.bmp")]
	internal class SalesforceCommand : Devart.Data.CommandBase
	{
		#region Fields
		private SalesforceParameterCollection _parameters;

		private bool _includeDeleted;
		private bool _optimizeQuery;
		private bool _bulkQuery;
		private string _apiMode;
		#endregion

		#region Constructors

		/// <include file='SalesforceDocs.xml' path='docs/SalesforceCommand/.ctor/*'/>
		public SalesforceCommand() : base()
		{
		}

		/// <include file='SalesforceDocs.xml' path='docs/SalesforceCommand/.ctor1/*'/>
		public SalesforceCommand(string cmdText) : this()
		{
			this.CommandText = cmdText;
		}

		/// <include file='SalesforceDocs.xml' path='docs/SalesforceCommand/.ctor2/*'/>
		public SalesforceCommand(string cmdText, SalesforceConnection2 connection) : this()
		{
			this.CommandText = cmdText;
			this.TypedConnection = connection;
		}
		#endregion

		#region Private

    /// <summary>
    /// Gets the connection.
    /// </summary>
    /// <returns> the connection.</returns>
    public SalesforceConnection2 TypedConnection
		{
			get { return ((SalesforceConnection2)(object)base.DbConnection); }
			set
			{
				// Reference comparison so OnConnectionChanging fires only when a different
				// connection object is assigned.
				if ((object)base.DbConnection != (object)value)
				{
					OnConnectionChange();
					base.DbConnection = (DbConnection)(object)value;
				}
			}
		}

		/// <summary>
		/// Gets the parameters collection.
		/// </summary>
		/// <returns>The parameters collection.</returns>
		public SalesforceParameterCollection SalesforceParameters
		{
			get
			{
        // Created lazily so commands that never touch parameters carry no collection.
        if (_parameters == null)
          _parameters = new SalesforceParameterCollection(this);
        return _parameters;
      }
    }

		/// <summary>
		/// Gets the parameters collection.
		/// </summary>
		/// <returns>The parameters collection.</returns>
		protected override DbParameterCollection DbParameterCollection
		{
			get { return SalesforceParameters; }
		}

		/// <summary>
		/// Creates a new instance of a SalesforceParameter object.
		/// </summary>
		/// <returns>A SalesforceParameter object.</returns>
		public SalesforceParameter NewParameter()
		{
			return new SalesforceParameter();
		}

		/// <summary>
		/// Creates a new instance of a DbParameter object.
		/// </summary>
		/// <returns>A DbParameter object.</returns>
		protected override DbParameter CreateDbParameter()
		{
			return NewParameter();
		}

		/// <summary>
		/// Clears parameters collection.
		/// </summary>
		protected override void ClearParameters()
		{
			// Nothing to clear if the collection was never created.
			if (_parameters != null)
				_parameters.Clear();
		}
		#endregion

		#region Execute

		/// <summary>
		/// Executes the CommandText against the Connection and builds a SalesforceDataReader using one of the CommandBehavior values.
		/// </summary>
		/// <returns>A SalesforceDataReader object.</returns>
		public SalesforceDataReader ExecuteSalesforceReader()
		{
			return (SalesforceDataReader)(object)ExecuteReader(CommandBehavior.Default);
		}

		/// <summary>
		/// Sends the CommandText to the Connection and builds a SalesforceDataReader using one of the CommandBehavior values.
		/// </summary>
		/// <param name="behavior">One of the CommandBehavior values</param>
		/// <returns>A SalesforceDataReader object.</returns>
		public SalesforceDataReader ExecuteSalesforceReader(CommandBehavior behavior)
		{
			return (SalesforceDataReader)(object)base.ExecuteReader(behavior);
		}
		#endregion

		#region Overriding

		/// <summary>
		/// Text prefixed with "SOQL:" skips SQL parsing and is passed on as raw text tagged "soql";
		/// for "SOQL:SELECT Id FROM Account" the five-character prefix is cut and "SELECT Id FROM
		/// Account" is kept.
		/// </summary>
		protected override object ParseStatement()
		{
			string text = GetCommandText();
			// Requiring more than five characters means a bare "SOQL:" falls through to the normal
			// parser.
			if (!string.IsNullOrEmpty(text) && text.Length > 5 && text.StartsWith("SOQL:", StringComparison.InvariantCultureIgnoreCase))
			{
				SqlCustomStatement statement = new SqlCustomStatement(text.Substring(5), "soql");
				return statement;
			}
			return base.ParseStatement();
		}

		/// <summary>
		/// Gets the text command to run against the data source.
		/// </summary>
		/// <returns>The text command to execute. The default value is an empty string ("").</returns>
		public override string CommandText
		{
			get { return base.CommandText; }
			set
			{
				base.CommandText = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating how the CommandText property is to be interpreted.
		/// </summary>
		/// <returns>One of the CommandType values. The default value is Text.</returns>
		public override CommandType CommandType
		{
			get { return base.CommandType; }
			set
			{
				// Only stored procedures are rejected; every other CommandType is passed to the
				// base.
				if(value == CommandType.StoredProcedure)
					throw new NotSupportedException("Stored procedures are not supported in Salesforce Server.");
				else
					base.CommandType = value;
			}
		}
		#endregion

		#region Properties
		public bool IncludeDeleted
		{
			get { return _includeDeleted; }
			set { _includeDeleted = value; }
		}

		public bool OptimizeQuery
		{
			get { return _optimizeQuery; }
			set { _optimizeQuery = value; }
		}

		public bool BulkQuery
		{
			get { return _bulkQuery; }
			set { _bulkQuery = value; }
		}

		public string ApiMode
		{
			get { return _apiMode; }
			set { _apiMode = value; }
		}
		#endregion

		#region Odd stuff

		/// <summary>
		/// Creates a clone of this <see cref="T:Devart.Data.Salesforce.SalesforceCommand"/> object.
		/// </summary>
		/// <returns>A cloned <see cref="T:Devart.Data.Salesforce.SalesforceCommand"/> object.</returns>
		public SalesforceCommand CloneSalesforceCommand()
		{
			return (SalesforceCommand)CloneCommand();
		}
		#endregion

		#region Internals

		/// <summary>
		/// Creates a copy of the command together with its parameters.
		/// </summary>
		/// <returns>A copy of the command.</returns>
		protected override Devart.Data.CommandBase CreateCopy()
		{
			SalesforceCommand cmd = (SalesforceCommand)base.CreateCopy();

			// Checks the field rather than the property so copying does not create an empty
			// collection on the source.
			if (_parameters != null)
			{
				foreach (SalesforceParameter parameter in SalesforceParameters)
					cmd.SalesforceParameters.Add(parameter.Clone());
			}

			return (cmd);
		}

		internal override ResultSetDataReaderBase CreateDataReader(IDataRecordReader result, CommandBehavior behavior)
		{
			return new SalesforceResultReader(this, result, behavior);
		}

		/// <summary>
		/// Passes the Salesforce-specific flags to the client's query builder instead of the
		/// schema's generic execution.
		/// </summary>
		internal override IDataReaderCore ExecuteStatement(IDataCommand schema, SqlNode node, bool readOnly)
		{
			return ((ISalesforceClient)schema).BuildQuery(node, readOnly, _includeDeleted, _optimizeQuery, _bulkQuery, _apiMode);
		}

		/// <summary>
		/// Existing SalesforceException instances are returned as they are so their details are not
		/// wrapped twice.
		/// </summary>
		protected override DbException ConvertException(Exception e)
		{
			if (e is SalesforceException)
				return (SalesforceException)e;
			else
				return new SalesforceException(e.Message, e);
		}
	  #endregion
	}
}

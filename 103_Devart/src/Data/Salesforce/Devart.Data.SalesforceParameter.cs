namespace Devart.Data.Salesforce
{
	using System;
	using System.Data;
	using System.Data.Common;
	using Devart.Common;

	/// <summary>
	/// Represents a parameter for <see cref="T:SalesforceCommand"/> objects.
	/// </summary>
	internal class SalesforceParameter : Devart.Data.DbParameterBase
	{
		#region Fields
		/// <summary>
		/// Marks a type that was never set explicitly; DbType then falls back to inferring from
		/// Value.
		/// </summary>
		private const SalesforceType UnknownType = (SalesforceType)(-1);

		private SalesforceType _dataType;
		#endregion

		#region Constructors
		/// <summary>
		/// Initializes a new instance of the SalesforceParameter class.
		/// </summary>
		/// <returns>A new instance of the SalesforceParameter class.</returns>
		public SalesforceParameter()
		{
			// Stores one less than what SalesforceDataType reports for the field as it stands at
			// this point.
			_dataType = (SalesforceType)((int)this.SalesforceDataType - 1);
		}

		/// <summary>
		/// Initializes a new instance of the SalesforceParameter class that uses the specified parameter name and SalesforceType.
		/// </summary>
		/// <param name="parameterName">The name of the parameter.</param>
		/// <param name="dataType">One of the SalesforceType values.</param>
		public SalesforceParameter(string parameterName, SalesforceType dataType)
			: base()
		{
			ParameterName = parameterName;
			_dataType = dataType;
		}

		public SalesforceParameter(string parameterName, object value)
		{
			_dataType = UnknownType;
			ParameterName = parameterName;
			Value = value;
		}

		public SalesforceParameter(string parameterName, SalesforceType dataType, int size)
			: this(parameterName, dataType)
		{
			Size = size;
		}

		public SalesforceParameter(string parameterName)
		{
			_dataType = UnknownType;
			ParameterName = parameterName;
		}

    /// <summary>
    /// Initializes a new instance of the SalesforceParameter class that uses the parameter name, SalesforceType, size and source column name.
    /// </summary>
    /// <param name="parameterName">The name of the parameter.</param>
    /// <param name="dataType">One of the SalesforceType values.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <param name="sourceColumn">The name of the source column.</param>
    public SalesforceParameter(string parameterName, SalesforceType dataType, int size, string sourceColumn)
      : this(parameterName, dataType, size)
    {
      SourceColumn = sourceColumn;
    }

		public SalesforceParameter(string parameterName, SalesforceType dataType, int size,
			ParameterDirection direction, bool isNullable, byte precision, byte scale,
			string sourceColumn, DataRowVersion sourceVersion, object value)
		{
			ParameterName = parameterName;
			_dataType = dataType;
			Size = size;
			Direction = direction;
			IsNullable = isNullable;
			Precision = precision;
			Scale = scale;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			Value = value;
		}

		public SalesforceParameter(string parameterName, SalesforceType dataType, int size,
			ParameterDirection direction, bool isNullable, byte precision, byte scale,
			string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping,
			object value)
		{
			ParameterName = parameterName;
			_dataType = dataType;
			Size = size;
			Direction = direction;
			IsNullable = isNullable;
			Precision = precision;
			Scale = scale;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			SourceColumnNullMapping = sourceColumnNullMapping;
			Value = value;
		}

		public SalesforceParameter(string parameterName, ParameterDirection direction,
			bool isNullable, string sourceColumn, DataRowVersion sourceVersion,
			object value)
		{
			_dataType = UnknownType;
			ParameterName = parameterName;
			Direction = direction;
			IsNullable = isNullable;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			Value = value;
		}
		#endregion

		#region Private

		public override DbType DbType
		{
			get
			{
				// Order of fallback: explicit type, then the CLR type of a non-null Value, else
				// String.
				if (_dataType != UnknownType)
					return SalesforceTypeConverter.ToDbType(_dataType);
				else if (!ConnectionStringHelper.IsNull(Value))
					return DbTypeMapper.GetDbType(Value.GetType());
				else
					return DbType.String;
			}
			set
			{
				this._dataType = SalesforceTypeConverter.ToSalesforceType(value);
			}
		}

		/// <summary>
		/// Gets or sets the SalesforceType.
		/// </summary>
		/// <returns>One of the SalesforceType values. The default is SalesforceType.String.</returns>
		public SalesforceType SalesforceDataType
		{
			// Callers never see UnknownType here; it reads as String.
			get
			{
				// NOTE: May be not set explicitly, but inferred
				// in this case the stored value is unknown.
				if (_dataType == UnknownType)
					return SalesforceType.String;

				return _dataType;
			}

			set
			{
				if (value != _dataType)
					_dataType = value;
			}
		}

		/// <summary>
		/// Resets the DbType property to its original settings.
		/// </summary>
		public override void ResetDbType()
		{
			// Reset stores UnknownType, so DbType infers from Value again after a reset.
			_dataType = UnknownType;
		}

		/// <summary>
		/// Dublicates the current state of the object.
		/// </summary>
		/// <param name="destination">The parameter that receives the state.</param>
		protected override void CopyExtraState(Devart.Data.DbParameterBase destination)
		{
			((SalesforceParameter)destination)._dataType = _dataType;
		}
		#endregion
	}
}

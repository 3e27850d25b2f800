using System;
using System.Collections;
using System.Data;
using System.Data.Common;
using System.ComponentModel;

using Devart.Common;

namespace Devart.Data.DB2
{
  /// <summary>
  /// Represents a parameter to a <see cref="Db2Command"/> object, and optionally, its mapping to <see cref="DataSet"/> columns.
  /// </summary>
  [TypeConverter(typeof(DB2ParameterConverter))]
  internal class DB2Parameter2 : global::Devart.Common.DbParameterBase, IDbDataParameter, IDataParameter, ICloneable
	{

		/// <summary>
		/// Collection that currently holds this parameter; it is told when size, precision or scale
		/// change.
		/// </summary>
		private DB2ParameterCollection owningCollection = null;
		/// <summary>
		/// Vendor parameter that stores the type, value, size, precision and scale; the properties
		/// below read and write it directly.
		/// </summary>
		private IBM.Data.DB2.DB2Parameter innerParameter = null;
		/// <summary>
		/// Wrapped form of the value, filled lazily; it is reset whenever the inner parameter is
		/// replaced.
		/// </summary>
		private object cachedValue = null;
		internal ArrayList internalList = new ArrayList();

    #region Constructors
    
    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class.
    /// </summary>
    public DB2Parameter2()
			: base()
		{
			innerParameter = new IBM.Data.DB2.DB2Parameter();
			// New parameters are nullable and start with DBNull, not null.
			IsNullable = true;
			innerParameter.Value = DBNull.Value;
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class with the parameter name and the data type.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <param name="dB2Type">One of the <see cref="DB2Type"/> values.</param>
    public DB2Parameter2(string parameterName, DB2Type dB2Type)
      : this()
		{
			ParameterName = parameterName;
			SetDB2Type(dB2Type);
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class with the parameter name and a value of the new <see cref="DB2Parameter2"/>.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <param name="value">An <see cref="object"/> that is the value of the <see cref="DB2Parameter2"/>.</param>
    public DB2Parameter2(string parameterName, object value)
      : this()
		{
			ParameterName = parameterName;
			Value = value;
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class with the parameter name, the <see cref="DB2Type"/>, and the size.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <param name="dB2Type">One of the <see cref="DB2Type"/> values.</param>
    /// <param name="size">The length of the parameter.</param>
    public DB2Parameter2(string parameterName, DB2Type dB2Type, int size)
      : this()
		{
			ParameterName = parameterName;
			SetDB2Type(dB2Type);
			Size = size;
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class with the parameter name, the <see cref="DB2Type"/>, the size, and the source column name.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <param name="dB2Type">One of the <see cref="DB2Type"/> values.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <param name="sourceColumn">The name of the source column if used in a <see cref="DataSet"/>.</param>
    public DB2Parameter2(string parameterName, DB2Type dB2Type, int size, string sourceColumn)
      : this()
		{
			ParameterName = parameterName;
			SetDB2Type(dB2Type);
			Size = size;
			SourceColumn = sourceColumn;
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class with the parameter name, the <see cref="DB2Type"/>, the size, the <see cref="ParameterDirection"/>, a value indicating whether the underlying value can be <c>null</c>, the precision, the scale, the source column name, the <see cref="DataRowVersion"/> to use, and the value of the parameter.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <param name="dB2Type">One of the <see cref="DB2Type"/> values.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <param name="direction">One of the <see cref="ParameterDirection"/> values.</param>
    /// <param name="isNullable"><c>true</c> if the value of the field can be <c>null</c>; otherwise <c>false</c>.</param>
    /// <param name="precision">The total number of digits to the left and right of the decimal point to which <see cref="Value"/> is resolved.</param>
    /// <param name="scale">The total number of decimal places to which <see cref="Value"/> is resolved.</param>
    /// <param name="sourceColumn">The name of the source column if used in a <see cref="DataSet"/>.</param>
    /// <param name="sourceVersion">One of the <see cref="DataRowVersion"/> values.</param>
    /// <param name="value">An <see cref="object"/> that is the value of the <see cref="DB2Parameter2"/>.</param>
    public DB2Parameter2(string parameterName, DB2Type dB2Type, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, object value)
      : this()
		{
			ParameterName = parameterName;
			SetDB2Type(dB2Type);
			Size = size;
			Direction = direction;
			IsNullable = isNullable;
			Precision = precision;
			Scale = scale;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			Value = value;
		}

    /// <summary>
    /// Initializes a new instance of the <see cref="DB2Parameter2"/> class with the parameter name, the <see cref="DB2Type"/>, the size, the <see cref="ParameterDirection"/>, a value indicating whether the underlying value can be <c>null</c>, the precision, the scale, the source column name, the <see cref="DataRowVersion"/> to use, and a value indicating whether the source column is nullable.
    /// </summary>
    /// <param name="parameterName">The name of the parameter to map.</param>
    /// <param name="dB2Type">One of the <see cref="DB2Type"/> values.</param>
    /// <param name="size">The length of the parameter.</param>
    /// <param name="direction">One of the <see cref="ParameterDirection"/> values.</param>
    /// <param name="isNullable"><c>true</c> if the value of the field can be <c>null</c>; otherwise <c>false</c>.</param>
    /// <param name="precision">The total number of digits to the left and right of the decimal point to which <see cref="Value"/> is resolved.</param>
    /// <param name="scale">The total number of decimal places to which <see cref="Value"/> is resolved.</param>
    /// <param name="sourceColumn">The name of the source column if used in a <see cref="DataSet"/>.</param>
    /// <param name="sourceVersion">One of the <see cref="DataRowVersion"/> values.</param>
    /// <param name="sourceColumnNullMapping">A <see cref="bool"/> that sets the source column a <c>null</c> mapping; <c>true</c> if a mapping is to be used; otherwise <c>false</c>.</param>
    /// <param name="value">An <see cref="object"/> that is the value of the <see cref="DB2Parameter2"/>.</param>
    public DB2Parameter2(string parameterName, DB2Type dB2Type, int size, ParameterDirection direction, bool isNullable, byte precision, byte scale, string sourceColumn, DataRowVersion sourceVersion, bool sourceColumnNullMapping, object value)
      : this()
		{
			ParameterName = parameterName;
			SetDB2Type(dB2Type);
			Size = size;
			Direction = direction;
			IsNullable = isNullable;
			Precision = precision;
			Scale = scale;
			SourceColumn = sourceColumn;
			SourceVersion = sourceVersion;
			Value = value;
			SourceColumnNullMapping = sourceColumnNullMapping;
		}

    internal DB2Parameter2(object parameter)
      : this()
    {
      // Throws InvalidCastException unless given an IBM DB2Parameter. The value is not copied, so
      // it stays DBNull.
      IBM.Data.DB2.DB2Parameter src = (IBM.Data.DB2.DB2Parameter)parameter;

      ParameterName = src.ParameterName;
      // Copies the vendor type directly, with no round trip through the DB2Type mapping.
      innerParameter.DB2Type = src.DB2Type;

      IsNullable = src.IsNullable;
      Size = src.Size;

      Direction = src.Direction;
      Precision = src.Precision;
      Scale = src.Scale;
      SourceColumn = src.SourceColumn;
      SourceColumnNullMapping = src.SourceColumnNullMapping;
      SourceVersion = src.SourceVersion;
    }
    #endregion

		#region Common

		/// <summary>
		/// Left empty, so the DbType that is already set stays as it is.
		/// </summary>
		override public void ResetDbType() 
		{
		}
		#endregion

		#region ToString

		/// <summary>
		/// Returns a string that represents the current object.
		/// </summary>
		/// <returns>A string that represents the current object.</returns>
		public override string ToString()
		{
			return ParameterName;
		}

		#endregion

    #region ICloneable

    /// <summary>
    /// Creates a new object that is a copy of the current instance.
    /// </summary>
    /// <returns>A new object that is a copy of this instance.</returns>
    public DB2Parameter2 CloneParameter()
    {
      // Goes through the full constructor, so Value passes through its setter and is unwrapped
      // again.
      DB2Parameter2 cloneParam = new DB2Parameter2(ParameterName, GetDB2Type(), Size, Direction, IsNullable,
        Precision, Scale, SourceColumn, SourceVersion, SourceColumnNullMapping, Value);

      return cloneParam;
    }

    object ICloneable.Clone()
    {
      return this.CloneParameter();
    }
    #endregion

    #region Internal

    /// <summary>
    /// Builds a separate vendor parameter each time; type, value, size, precision and scale come
    /// from the inner parameter.
    /// </summary>
    internal IBM.Data.DB2.DB2Parameter ToNativeParameter()
    {
      IBM.Data.DB2.DB2Parameter baseParam = new IBM.Data.DB2.DB2Parameter();

      baseParam.ParameterName = ParameterName;
      baseParam.DB2Type = innerParameter.DB2Type;
      baseParam.Direction = Direction;
      baseParam.Value = innerParameter.Value;
      baseParam.Scale = innerParameter.Scale;
      baseParam.Precision = innerParameter.Precision;
      baseParam.Size = innerParameter.Size;
      baseParam.SourceColumn = SourceColumn;
      baseParam.SourceVersion = SourceVersion;
      baseParam.SourceColumnNullMapping = SourceColumnNullMapping;

		return baseParam;
    }

    internal void SetInnerParameter(object parameter)
    {
      innerParameter = (IBM.Data.DB2.DB2Parameter)parameter;
      // The cached wrapped value belongs to the old inner parameter, so it has to be cleared.
      cachedValue = null;
    }

    internal DB2ParameterCollection GetOwningCollection()
    {
      return owningCollection;
    }

    internal void SetOwningCollection(DB2ParameterCollection collection)
    {
      owningCollection = collection;
    }
    #endregion
    #region Properties

    /// <summary>
    /// Indicates or specifies the <see cref="DbType"/> of the parameter.
    /// </summary>
    public override DbType DbType 
    { 
      get { return innerParameter.DbType; }
      set { innerParameter.DbType = value; }
    }

	/// <summary>
	/// Gets the <see cref="DB2Type"/> of the parameter.
	/// </summary>
	/// <returns>One of the <see cref="DB2Type"/> values.</returns>
	public DB2Type GetDB2Type()
	{
		return DB2TypeMapper.FromIbmType(innerParameter.DB2Type);
	}

	/// <summary>
	/// Sets the <see cref="DB2Type"/> of the parameter.
	/// </summary>
	/// <param name="value">One of the <see cref="DB2Type"/> values.</param>
	public void SetDB2Type(DB2Type value)
	{
		innerParameter.DB2Type = DB2TypeMapper.ToIbmType(value);
	}

    /// <summary>
    /// Gets or sets the value of the parameter.
    /// </summary>
    /// <value>An <see cref="object"/> that is the value of the parameter.</value>
    public override object Value 
    {				
      get 
      {
        // When the DBNull-to-null option is on, DBNull is reported as null.
        if (CommonHelpers.ConvertDBNullToSDT && DBNull.Value.Equals(innerParameter.Value))
          return null;
        else
        {
          // A null cache means the value is wrapped again on every read while the wrapped value is
          // itself null.
          if (cachedValue == null)
			cachedValue = DB2TypeMapper.WrapValue(innerParameter.Value);
          return cachedValue;
        }
      }
      set 
		{ 
	    // The caller's object is cached as it was given, while the inner parameter receives the
	    // unwrapped form.
	    cachedValue = value;
		innerParameter.Value = DB2TypeMapper.UnwrapValue(cachedValue);
	}
    }

    internal bool ShouldSerializeValue()
		{
	  // Designer serialization skips a value that is DBNull.
	  return !DBNull.Value.Equals(Value);
	}
    /// <summary>
    /// Gets or sets the maximum size, in bytes, of the data within the column.
    /// </summary>
    /// <value>The maximum size, in bytes, of the data within the column. The default value is inferred from the parameter value.</value>
    public override int Size 
    { 
			get { return innerParameter.Size; } 
			set 
			{
				// The owning collection is notified before the inner size changes; precision and
				// scale do the same.
				SetCollectionModified();
				innerParameter.Size = value;
			}
    }

    /// <summary>
    /// Gets or sets the maximum number of digits used to represent the <c>Value</c> property.
    /// </summary>
    /// <value>The maximum number of digits used to represent the <c>Value</c> property. The default value is 0.</value>
			public byte Precision 
    { 
			get { return innerParameter.Precision; } 
			set 
			{ 
				SetCollectionModified();
				innerParameter.Precision = value;
			}
    }

    /// <summary>
    /// Gets or sets the number of decimal places to which <c>Value</c> is resolved.
    /// </summary>
    /// <value>The number of decimal places to which <c>Value</c> is resolved. The default value is 0.</value>
			public byte Scale 
    { 
			get { return innerParameter.Scale; } 
			set 
			{ 
				SetCollectionModified();
				innerParameter.Scale = value;
			}
    }
    #endregion
  }
}

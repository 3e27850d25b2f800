/*
 * A SQLite command parameter whose type is either set explicitly or, while Uninitialized, inferred
 * from its Value on each read. Setting a type converts the current Value at once into the cached
 * ParameterValue. GetValueForExecution fills that cache on demand when it is empty, and throws
 * InvalidCastException if conversion fails. Direction is limited to Input, and Precision always
 * reads 0. SQLiteCommand copies parameters with Copy when it rebuilds its collection from the
 * command text, and the owning collection records itself through SetCollection.
 */
using System;
using System.Data;
using System.Data.Common;
using System.ComponentModel;
using Devart.Common;

namespace Devart.Data.SQLite
{

    /// <summary>
    /// Represents a parameter to a SQLiteCommand and optionally, its mapping to a DataSet.
    /// </summary>
    /// <include file='doc/include/SQLiteParameter.xml' path='doc/class[@name="SQLiteParameter"]/*'/>
    [TypeConverter(typeof(SQLiteParameterConverter))]
    class SQLiteParameter : DBParameter, IDbDataParameter, IDataParameter, ICloneable
    {
        /// <summary>
        /// Kept only for the Scale property; Copy does not carry it over.
        /// </summary>
        private byte scale;
        /// <summary>
        /// Back-reference to the owner, set and cleared by SQLiteParameterCollection as the
        /// parameter is added or removed.
        /// </summary>
        private SQLiteParameterCollection collection;
        /// <summary>
        /// Uninitialized means no explicit type, in which case GetSQLiteType infers one from Value.
        /// </summary>
        private SQLiteType sqliteType = SQLiteType.Uninitialized;
        internal bool typeLocked = false;

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_"]/*'/>
        public SQLiteParameter()
            : base()
        {
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_SQLiteType"]/*'/>
        public SQLiteParameter(string parameterName, SQLiteType dbType)
            : base()
        {
            this.ParameterName = parameterName;
            // Uses SetSQLiteType, so the type is explicit from construction.
            SetSQLiteType(dbType);
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_String_Object"]/*'/>
        public SQLiteParameter(string parameterName, object value)
            : base()
        {
            this.ParameterName = parameterName;
            this.Value = value;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_String_SQLiteType_Int32"]/*'/>
        public SQLiteParameter(string parameterName, SQLiteType dbType, int size)
            : base()
        {
            this.ParameterName = parameterName;
            SetSQLiteType(dbType);
            this.Size = size;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_String"]/*'/>
        public SQLiteParameter(string parameterName)
        {
            ParameterName = parameterName;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_String_SQLiteType_Int32_String"]/*'/>
        public SQLiteParameter(string parameterName, SQLiteType dbType, int size, string sourceColumn)
        {
            this.ParameterName = parameterName;
            SetSQLiteType(dbType);
            this.Size = size;
            this.SourceColumn = sourceColumn;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_7"]/*'/>
        public SQLiteParameter(string parameterName, SQLiteType dbType, int size, ParameterDirection direction, bool nullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, object value)
        {
            // The type is written straight to the field, skipping the conversion SetSQLiteType
            // would do; Value is assigned last.
            this.sqliteType = SQLiteType.Uninitialized;
            this.typeLocked = false;
            this.ParameterName = parameterName;
            this.sqliteType = dbType;
            this.Size = size;
            // Any direction other than Input makes this constructor throw NotSupportedException.
            // The same holds for the other constructors that take a direction.
            this.Direction = direction;
            this.IsNullable = nullable;
            // Precision is accepted but discarded by its setter.
            Precision = precision;
            Scale = scale;
            SourceColumn = srcColumn;
            SourceVersion = srcVersion;
            Value = value;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_8"]/*'/>
        public SQLiteParameter(string parameterName, SQLiteType dbType, int size, ParameterDirection direction, bool nullable, byte precision, byte scale, string srcColumn, DataRowVersion srcVersion, bool sourceColumnNullMapping, object value)
        {
            this.sqliteType = SQLiteType.Uninitialized;
            this.typeLocked = false;
            this.ParameterName = parameterName;
            this.sqliteType = dbType;
            this.Size = size;
            this.Direction = direction;
            this.IsNullable = nullable;
            Precision = precision;
            Scale = scale;
            SourceColumn = srcColumn;
            SourceVersion = srcVersion;
            SourceColumnNullMapping = sourceColumnNullMapping;
            Value = value;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/ctor[@name="ctor_9"]/*'/>
        public SQLiteParameter(string parameterName, ParameterDirection direction, bool sourceColumnNullMapping, string srcColumn, DataRowVersion srcVersion, object value)
        {
            this.ParameterName = parameterName;
            this.Direction = direction;
            this.SourceColumn = srcColumn;
            this.SourceVersion = srcVersion;
            this.SourceColumnNullMapping = sourceColumnNullMapping;
            this.Value = value;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/method[@name="ToString"]/*'/>
        public override string ToString()
        {
            return ParameterName;
        }

        /// <summary>
        /// Builds a detached copy carrying name, type, size, direction, value and source mapping;
        /// Scale, IsNullable and the owner are not copied. The type comes from GetSQLiteType, so an
        /// inferred type becomes explicit in the copy. For example, an untyped parameter holding an
        /// int is copied with the type mapped for int.
        /// </summary>
        public SQLiteParameter Copy() {
            SQLiteParameter parameter = new SQLiteParameter();
            parameter.ParameterName = this.ParameterName;
            parameter.SetSQLiteType(this.GetSQLiteType());
            parameter.Size = this.Size;
            parameter.Direction = this.Direction;
            parameter.Value = this.Value;
            parameter.SourceColumn = this.SourceColumn;
            parameter.SourceVersion = this.SourceVersion;
            parameter.SourceColumnNullMapping = this.SourceColumnNullMapping;
            return parameter;
        }

        object ICloneable.Clone() {
            return Copy();
        }

        /// <summary>
        /// Both reset methods return the parameter to inferring its type from Value, and leave the
        /// cached ParameterValue as it is.
        /// </summary>
        public override void ResetDbType()
        {
            sqliteType = SQLiteType.Uninitialized;
        }

        internal void ResetType()
        {
            sqliteType = SQLiteType.Uninitialized;
        }

        /// <summary>
        /// Sets the collection that owns the parameter.
        /// </summary>
        /// <param name="collection"></param>
        internal void SetCollection(SQLiteParameterCollection collection) {
            this.collection = collection;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/property[@name="DbType"]/*'/>
        public override DbType DbType
        {
            // DbType is a view over the SQLite type, mapped in both directions.
            get { return SQLiteTypeConverter.GetDbTypeOf(GetSQLiteType()); }
            set { SetSQLiteType(SQLiteUtils.DbTypeToSQLiteType(value)); }
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/property[@name="Type"]/*'/>
        public SQLiteType GetSQLiteType()
        {
            // With no explicit type, a string Value reports the type mapped for string, and a null
            // or DBNull value reports Text.
            if (sqliteType == SQLiteType.Uninitialized)
            {
                // if sqliteType hasn't been explicitly set, we must try to get the sqliteType from Value
                if (!ConnectionHelper.IsNullOrDbNull(Value))
                {
                    return SQLiteUtils.TypeToSQLiteType(Value.GetType());
                }
                else
                {
                    return SQLiteType.Text; 
                }
            }
            else
            {
                return sqliteType;
            }
        }

        public void SetSQLiteType(SQLiteType value)
        {
            // Setting the same type again does nothing, so the cached value is not recomputed.
            if (value != sqliteType)
            {
                sqliteType = value;
                try
                {
                    // The conversion result is cached in ParameterValue. If conversion fails the
                    // cache is cleared instead of throwing, and GetValueForExecution later retries
                    // and reports the failure.
                    if (Value != null)
                        base.ParameterValue = SQLiteTypeConverter.ConvertValue(Value, sqliteType);
                    else
                        base.ParameterValue = null;
                }
                catch
                {
                    //We can't change value when sqliteType is invalid.
                    base.ParameterValue = null;
                }
            }
        }

        public object GetCoercedValue() {
            // A null Value returns null before any conversion; otherwise the converted and cached
            // execution value is returned.
            if (Value == null)
                return Value;
            else {
                return GetValueForExecution();
            }
        }

        public void SetValue(object value) {
            // Compares references, so a new boxed value equal to the current one is still
            // assigned.
            if (ParameterValue != value)
                ParameterValue = value;
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/property[@name="Precision"]/*'/>
        public byte Precision
        {
            // Always reads 0 and ignores writes.
            get { return 0; }
            set {}
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/property[@name="Scale"]/*'/>
        public byte Scale
        {
            get { return scale; }
            set { scale = value; }
        }

        /// <include file='doc/include/SQLiteParameter.xml' path='doc/property[@name="Direction"]/*'/>
        public override ParameterDirection Direction
        {
            get
            {
                // Always reports Input whatever was stored; the setter lets only Input through.
                return ParameterDirection.Input;
            }
            set
            {
                if (value != ParameterDirection.Input)
                    throw new NotSupportedException();
                base.Direction = value;
            }
        }

        internal object GetValueForExecution()
        {
            // A non-null ParameterValue is treated as already converted and returned as it is.
            object value = ParameterValue;
            if (value == null)
            {
                // With no explicit type, the raw Value is used unchanged.
                if (sqliteType == SQLiteType.Uninitialized)
                {
                    value = Value;
                }
                else
                {
                    try
                    {
                        value = SQLiteTypeConverter.ConvertValue(Value, sqliteType);
                    }
                    catch
                    {
                        throw new InvalidCastException(
                            $"Cannot convert parameter value of type '{Value.GetType()}' to SQLite type '{sqliteType.GetType().Name}.{sqliteType}'.");
                    }
                }
                // Caches the result so later calls skip conversion.
                ParameterValue = value;
            }
            return value;
        }
    }

}

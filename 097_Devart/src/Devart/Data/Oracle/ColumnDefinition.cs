/*
 * Describes one target column for the Oracle loader: its field name, Oracle type, size, precision,
 * scale and source column. Size is kept and reported only for VarChar, Char, Clob, Blob and Raw,
 * and reads as 0 for other types. Precision is stored only for Double, Integer and Number.
 * ColumnName is held as the Expression of a LoaderColumnCollection that is created on first use.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Resources;
using System.Drawing;
using Devart.Common;

namespace Devart.Data.Oracle
{
    [TypeConverter(typeof(ColumnDefinitionConverter))]
    internal class ColumnDefinition : ColumnBase
    {
        #region 实例字段
        private LoaderColumnCollection _columnMetadata;
        internal int scale;
        private int _ordinal;
        private OracleDbType _dbType = OracleDbType.VarChar;
        private string _sourceColumn = String.Empty;
        #endregion
        #region 构造函数
        public ColumnDefinition()
        {
        }
        public ColumnDefinition(String field, OracleDbType type) : this(field, type, 0)
        {
        }
        public ColumnDefinition(String field, OracleDbType type, int size) : this(field, type, size, 0, 0)
        {
        }
        public ColumnDefinition(String field, OracleDbType type, int size, int precision, int scale) : this(field, type, size, precision, scale, String.Empty)
        {
        }
        /// <summary>
        /// Size is assigned before _dbType, while _dbType still holds its VarChar default, so the
        /// setter stores the size for any type. The getter still reports 0 for types outside its
        /// list. Precision is assigned after the type, so the type filter applies to it.
        /// </summary>
        public ColumnDefinition(String field, OracleDbType type, int size, int precision, int scale, string sourceColumn) : base(field, size, precision, scale)
        {
            // A null source column throws; the shorter constructors pass an empty string instead.
            if (sourceColumn == null)
                throw new ArgumentNullException();

            Size = size;
            this._dbType = type;
            Precision = precision;
            this._sourceColumn = sourceColumn;
        }
        #endregion
        #region 属性
        /// <summary>
        /// Created lazily, so ColumnName can be read or set without a null check.
        /// </summary>
        internal LoaderColumnCollection ColumnMetadata
        {
            get
            {
                if (_columnMetadata != null)
                    return _columnMetadata;

                _columnMetadata = new LoaderColumnCollection();

                return _columnMetadata;
            }
        }
        public OracleDbType DbType
        {
            get { return this._dbType; }
            set { this._dbType = value; }
        }
        /// <summary>
        /// For example, a Number column built with size 10 reports 0 here, and an NChar or NVarChar
        /// column also reports 0.
        /// </summary>
        public override int Size
        {
            get 
            {
                switch (_dbType)
                {
                    case OracleDbType.VarChar:
                    case OracleDbType.Char: 
                    case OracleDbType.Clob:
                    case OracleDbType.Blob:
                    case OracleDbType.Raw:
                        return base.Size;
                    default:
                        return 0;
                }
            }
            set
            {
                switch (_dbType)
                {
                    case OracleDbType.VarChar:
                    case OracleDbType.Char:
                    case OracleDbType.Clob:
                    case OracleDbType.Blob:
                    case OracleDbType.Raw:
                        base.Size = value;
                        break;
                }
            }
        }
        public override int Precision 
        {
            get
            {
                return base.Precision;
            }
            // For other types the value is ignored and the previous precision stays.
            set
            {
                if (this._dbType == OracleDbType.Double ||
                    this._dbType == OracleDbType.Integer ||
                    this._dbType == OracleDbType.Number)
                    base.Precision = value;
            }
        }
        public string SourceColumn
        {
            get 
            {
                return _sourceColumn; 
            }
            set
            {
                if (value == null)
                    throw new ArgumentNullException();

                _sourceColumn = value;
            }
        }
        /// <summary>
        /// BulkInsertExecutor uses this as the SourceColumn of the INSERT parameter for the column.
        /// </summary>
        public string ColumnName
        {
            get { return ColumnMetadata.Expression; }
            set { ColumnMetadata.Expression = value; }
        }
        internal int Ordinal
        {
            get { return _ordinal; }
            set { _ordinal = value; }
        }
        #endregion
    }
}

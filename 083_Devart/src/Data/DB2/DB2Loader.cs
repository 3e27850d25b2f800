using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Reflection;
using Devart.Common;
// using Devart.Common.Devart.Data266441; (083's SqlTokens/ValueConverter namespace: nothing of it is used here)
using Devart.Data.DB2.Devart.Data.Utilities;
using IBM.Data.DB2;

namespace Devart.Data.DB2
{
    /// <summary>
    /// Represents a DB2 specific load utility.
    /// </summary>
    [LoaderDescription("DbLoader_Description")]
    [Designer("Devart.Data.DB2.Design.DB2LoaderDesigner, Devart.Data.DB2.Design")]
    internal sealed class DB2Loader: BulkLoader
    {
        private DataTable schemaTable = null;
        private DB2BulkCopy loader = null;
        private bool useTransaction = false;
        private DB2Transaction transaction = null;
        /// <summary>
        /// A value of the current row.
        /// </summary>
        private LoaderRow row = null;
        /// <summary>
        /// Collected rows for loading in a batch mode.
        /// </summary>
        private ArrayList cachedRows= new ArrayList();
        private int batchSize = 0;
        private DB2BulkCopyOptions copyOptions = DB2BulkCopyOptions.Default;
        private int timeout = 0;

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2Loader"></see> class.
        /// </summary>
        public DB2Loader() : this(string.Empty) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2Loader"></see> class with the specified table.
        /// </summary>
        /// <param name="table">The name of the table to load data in</param>
        public DB2Loader(string table): this(table, null) { }

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2Loader"></see> class with the specified table name and DB2Connection.
        /// </summary>
        /// <param name="table">The name of the table to load data in</param>
        /// <param name="connection">The connection to use</param>
        public DB2Loader(string table, DB2Connection connection)
        {
            this.TableName = table;
            this.Connection = connection;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="DB2Loader"></see> class with the specified table,
        /// <see cref="DB2Connection"></see> and load options.
        /// </summary>
        /// <param name="table">The name of the table to load data in.</param>
        /// <param name="connection">The connection to use.</param>
        /// <param name="options">The load options to use.</param>
        public DB2Loader(string table, DB2Connection connection, DB2BulkCopyOptions options)
        {
            this.TableName = table;
            this.Connection = connection;
            this.copyOptions = options;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Finish();

            base.Dispose (disposing);
        }

        public override void Initialize()
        {
            if (!isOpen)
            {
                CreateConnection();
                SetupRequiredProperties();

                if (row == null)
                {
                    // With no columns defined, the layout is read from the server's table schema.
                    // Otherwise the row is built from the columns already in Columns.
                    if (Columns.Count == 0)
                        BuildColumns();
                    else
                        row = new LoaderRow(Columns);
                }

                // The loader is marked open before the transaction starts. From then on,
                // UseTransaction and Transaction reject changes.
                isOpen = true;
                OpenTransaction();
            }
        }

        public override void Finish()
        {
            CloseLoader();
            // Finish commits only when BatchSize is 0. With batching, each batch is already
            // committed in CloseTransactionSuccess. CloseLoader runs first so cached rows are
            // written before the commit, and ResetState runs last.
            if (useTransaction && batchSize == 0 && transaction != null)
                transaction.Commit();
            ResetState();
        }

        public override void AddCurrentRow()
        {
            if (row != null)
            {
                cachedRows.Add(row);
                // The next row is built on the same DataTable, so every cached row shares one
                // column layout. The cached DataRow is never added to that table.
                row = new LoaderRow(row);
            }
            else
                BuildColumns();

            // Rows are flushed once the cache reaches BatchSize. For example, with BatchSize 500
            // the 500th AddCurrentRow writes and commits 500 rows. With BatchSize 0 every row
            // stays cached until Finish.
            if (batchSize > 0 && cachedRows.Count >= batchSize)
                CloseLoader();
        }

        public override void BuildColumns()
        {
            SetupRequiredProperties();
            if (Connection == null)
                CreateConnection();

            row = new LoaderRow(GetSchemaTable());
            Columns.Clear();
            row.AddColumnsTo(Columns);
        }

        public override void SetValue(int ordinal, object val)
        {
            // A null value is stored as DBNull.Value in the row.
            if (val != null)
                row.SetValue(ordinal, val);
            else
                row.SetValue(ordinal, DBNull.Value);
        }

        protected override string UnquoteName(string tableName)
        {
            return DB2Utils.QuoteIfNeed(tableName);
        }

        /// <summary>
        /// Creates a new empty column collection.
        /// </summary>
        /// <returns>A created column collection.</returns>
        protected override ColumnCollectionBase CreateColumnCollection()
        {
            return new DB2LoaderColumnCollection();
        }

        protected override LoaderColumnBase CreateColumn(string columnName, Type columnType)
        {
            // Column names are stored in quoted form.
            return new DB2LoaderColumn(DB2Utils.QuoteIfNeed(columnName), columnType);
        }

        protected override void WriteRows(DataRow[] dataRows, IDataReader reader, DataColumnCollection dataColumns, IColumnMappingCollection columnMappings)
        {
            // This local hides the field, so the catch below rolls back only the transaction
            // obtained for this call.
            DB2Transaction transaction = null;
            try
            {
                DB2BulkCopy loader;
                GetLoader(out loader, out transaction);
                if (columnMappings != null)
                {
                    // Mappings are added on each call and cleared after a successful write,
                    // because the bulk copy is reused.
                    foreach (IColumnMapping mapping in columnMappings)
                        loader.ColumnMappings.Add(mapping.SourceColumn, mapping.DataSetColumn);
                }
                loader.DestinationTableName = TableName;

                if (dataRows != null)
                    loader.WriteToServer(dataRows);
                else if (reader != null)
                    loader.WriteToServer(reader);
                else
                    throw new InvalidOperationException();

                // With UseTransaction set, each WriteRows call commits on its own, whatever the
                // batch size.
                if (useTransaction && transaction != null)
                    transaction.Commit();

                loader.ColumnMappings.Clear();
            }
            catch (Exception exception)
            {
                // Rollback and reset happen before the rethrow, so a failed call leaves the loader
                // closed.
                if (transaction != null)
                {
                    transaction.Rollback();
                }
                ResetState();
                throw exception;
            }
        }

        private DataTable GetSchemaTable()
        {
            // The schema is read once and cached until TableName changes or ResetState runs.
            if (schemaTable == null)
            {
                Db2Command command = Connection.CreateDb2Command();
                // TableDirect with SchemaOnly reads only the column layout of the named table, not
                // its rows.
                command.CommandType = CommandType.TableDirect;
                command.SetCommandText(TableName);
                using (DB2DataReader reader = command.ExecuteDataReaderWithBehavior(CommandBehavior.SchemaOnly))
                {
                    schemaTable = reader.GetSchemaTable();
                }
            }
            return schemaTable;
        }

        private void CloseLoader()
        {
            try
            {
                // The count is taken once. The array below is sized from it and filled from the
                // cache.
                int cachedCount = cachedRows.Count;
                if (cachedCount > 0)
                {
                    DB2Transaction transaction = null;
                    try
                    {
                        DB2BulkCopy loader;
                        GetLoader(out loader, out transaction);
                        // The name is assigned only when it differs, because the bulk copy is
                        // reused across batches.
                        if (loader.DestinationTableName != TableName) loader.DestinationTableName = TableName;
                        DataRow[] dataRows = new DataRow[cachedCount];
                        for (int i = 0; i < cachedRows.Count; i++)
                            dataRows[i] = ((LoaderRow)cachedRows[i]).Row;

                        loader.WriteToServer(dataRows);
                        // The cache is cleared only after a successful write. On failure,
                        // ResetState discards it instead.
                        cachedRows.Clear();

                        CloseTransactionSuccess(transaction);
                    }
                    catch (Exception exception)
                    {
                        // On any failure the open transaction is rolled back. All state is then
                        // reset, so cached rows, the schema and the bulk copy are lost before the
                        // error propagates.
                        if (transaction != null)
                        {
                            transaction.Rollback();
                        }
                        ResetState();
                        throw exception;
                    }
                }
            }
            catch(DB2Exception e)
            {
                // DB2 errors, including those rethrown from the inner block, reach the caller
                // wrapped in the bulk exception type.
                throw Db2BulkException.Wrap(e);
            }
        }

        private void ResetState()
        {
            try
            {
                row = null;
                schemaTable = null;
                // The bulk copy is closed before the reference is dropped.
                if (loader != null) loader.Close();
                loader = null;
                transaction = null;
                cachedRows.Clear();
                isOpen = false;
            }
            catch (DB2Exception e)
            {
                throw Db2BulkException.Wrap(e);
            }
        }

        private void CloseTransactionSuccess(DB2Transaction transaction)
        {
            // Per-batch commit applies only when BatchSize is nonzero. With BatchSize 0 the single
            // commit is left to Finish, so the two paths never both commit.
            if (useTransaction && batchSize != 0 && transaction != null)
                transaction.Commit();
        }

        private DB2Transaction OpenTransaction()
        {
            if (useTransaction)
            {
                // An existing transaction is reused unless it has become zombied, in which case a
                // new one is started.
                if (transaction == null || transaction.IsConnectionZombied())
                {
                    ConnectionHelper.CheckOpen(Connection);
                    transaction = Connection.BeginTransaction();
                    // A new transaction drops the current bulk copy, so the next GetLoader builds
                    // a fresh one.
                    loader = null;
                }
            }
            return transaction;
        }

        private void GetLoader(out DB2BulkCopy loader, out DB2Transaction transaction)
        {
            transaction = OpenTransaction();
            if (this.loader == null)
            {
                // The bulk copy is built from the connection string and the current options. The
                // timeout is applied only here; later CommandTimeout changes go straight to the
                // existing instance.
                this.loader = new DB2BulkCopy(Connection.ConnectionSettings.ToString(), copyOptions);
                this.loader.BulkCopyTimeout = timeout;
            }
            loader = this.loader;
        }

        /// <summary>
        /// Gets or sets the name of the destination table on the server.
        /// </summary>
        /// <value>The name of the destination table on the server. The default is an empty string.</value>
        public override string TableName
        {
            get { return base.TableName; }
            set
            {
                // Changing the table invalidates the cached schema.
                schemaTable = null;
                base.TableName = value;
            }
        }

        /// <summary>
        /// The connection to the data source.
        /// </summary>
        public DB2Connection Connection
        {
            get { return (DB2Connection)Conn; }
            set { SetConnection(value); }
        }

        /// <summary>
        /// A collection of columns used in copying data.
        /// </summary>
        public DB2LoaderColumnCollection Columns
        {
            get { return (DB2LoaderColumnCollection)this.Column; }
        }

        /// <summary>
        /// Indicates whether the property <see cref="Columns"></see> should be persisted.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeColumns()
        {
            // Columns are persisted only when at least one is defined.
            return Columns != null && Columns.Count != 0;
        }

        /// <summary>
        /// Gets or sets a value that specifies how the server treat source data.
        /// </summary>
        /// <value>A value that specifies how the server treat source data. The default is DB2BulkCopyOptions.Default.</value>
        public DB2BulkCopyOptions Options
        {
            get { return this.copyOptions; }
            set { this.copyOptions = value; }
        }

        /// <summary>
        /// Gets or sets the number of rows to process per batch.
        /// </summary>
        /// <value>The number of rows to process per batch. The default is 0.</value>
        public int BatchSize
        {
            get { return this.batchSize; }
            set { this.batchSize = value; }
        }

        /// <summary>
        /// Indicates whether the property <see cref="BatchSize"></see> should be persisted.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBatchSize()
        {
            // A BatchSize of 0 is the default and is not persisted.
            return BatchSize != 0;
        }

        /// <summary>
        /// Gets or sets the number of seconds for the transaction execution timeout.
        /// </summary>
        /// <value>The number of seconds for the transaction execution timeout. The default is 0.</value>
        public int CommandTimeout
        {
            // While a bulk copy exists, the timeout is read from and written to it, not the field.
            // After ResetState the field again supplies the value, so a change made while loading
            // is not kept.
            get { return loader != null ? loader.BulkCopyTimeout : timeout; }
            set { if (loader != null) loader.BulkCopyTimeout = value; else timeout = value; }
        }

        /// <summary>
        /// Indicates whether the property <see cref="CommandTimeout"/> should be persisted.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeTimeout()
        {
            // A timeout of 0 is the default and is not persisted.
            return CommandTimeout != 0;
        }

        /// <summary>
        /// Gets or sets the number of bytes to process.
        /// </summary>
        /// <value>The number of bytes to process. The default is 0.</value>
        /// <exception cref="NotSupportedException" caption="Not Supported Exception">This property is not supported in this version of ObleZa for DB2.</exception>
        public int BufferSize
        {
            // Always reads 0, and any assignment throws, so nothing is persisted.
            get { return 0; }
            set { throw new NotSupportedException(ResourceMessages.GetString("DB2Loader_BufferSizeNotSupported")); }
        }

        /// <summary>
        /// Indicates whether the property <see cref="BufferSize"></see> should be persisted.
        /// </summary>
        /// <returns></returns>
        private bool ShouldSerializeBufferSize()
        {
            return false;
        }

        /// <summary>
        /// Gets value that indicates whether the loader should close the transaction.
        /// </summary>
        /// <value>A value that indicates whether the loader should close the transaction. The default is false.</value>
        public bool UseTransaction
        {
            get { return useTransaction; }
            set 
            {
                // These settings cannot change once loading has begun, because the bulk copy and
                // transaction are already tied to them.
                if(loader != null || this.isOpen)
                    throw new InvalidOperationException(ResourceMessages.GetString("DB2Loader_CanNotChangeLoaderProperyOpened"));
                if (useTransaction != value)
                {
                    useTransaction = value;
                    // The bulk copy is dropped so the next load creates one under the new setting.
                    loader = null;
                }
            }
        }

        /// <summary>
        /// Gets or sets the transaction within which bulk load occurs.
        /// </summary>
        /// <value>The transaction within which bulk load occurs. The default is null.</value>
        public DB2Transaction Transaction
        {
            get { return transaction; }
            set 
            {
                if (loader != null || this.isOpen)
                    throw new InvalidOperationException(ResourceMessages.GetString("DB2Loader_CanNotChangeLoaderProperyOpened"));
                if (transaction != value)
                {
                    transaction = value;
                    // The bulk copy is dropped so the next load picks up the new transaction.
                    loader = null;
                }
            }
        }

        protected override string QuoteName(string columnName)
        {
            return DB2Utils.UnquoteIdentifier(columnName);
        }

        private class LoaderRow
        {
            private DataRow row = null;
            private DataTable schemaTable = null;

            public LoaderRow(ICollection table)
            {
                // Each LoaderRow built from columns gets its own DataTable. GetColumns always
                // creates new DataColumn objects, so no column is shared between tables.
                schemaTable = new DataTable();
                foreach (DataColumn column in table)
                {
                    schemaTable.Columns.Add(column);
                }
                row = schemaTable.NewRow();
            }

            public LoaderRow(DataTable table): this(GetColumns(table))
            {
            }

            public LoaderRow(DB2LoaderColumnCollection coll): this(GetColumns(coll))
            {
            }

            public LoaderRow(LoaderRow table)
            {
                // The copy shares the source's DataTable rather than building a new one.
                CommonHelpers.CheckNotNull(table.Table, "table");
                schemaTable = table.Table;
                row = schemaTable.NewRow();
            }

            public DataRow Row
            {
                get { return row; }
                set { row = value; }
            }

            /// <summary>
            /// A DataTable used for creating new instance of this LoaderRow.
            /// </summary>
            protected DataTable Table
            {
                get { return schemaTable; }
            }

            public void SetValue(int ordinal, object val)
            {
                row[ordinal] = val;
            }

            public void AddColumnsTo(DB2LoaderColumnCollection Columns)
            {
                foreach (DataColumn column in row.Table.Columns)
                {
                    Columns.Add(new DB2LoaderColumn(column.ColumnName, column.DataType));
                }
            }

            private static ICollection GetColumns(DB2LoaderColumnCollection Columns)
            {
                ArrayList list = new ArrayList(Columns.Count);
                foreach (DB2LoaderColumn loaderColumn in Columns)
                {
                    DataColumn column = loaderColumn.ToDataColumn();
                    list.Add(column);
                }
                return list;
            }

            private static ICollection GetColumns(DataTable table)
            {
                ArrayList list = new ArrayList();
                if (table != null)
                {
                    // Schema rows are sorted by ordinal so the positions in the row match the
                    // table's column order. SetValue relies on these positions.
                    table = DB2Utils.CreateSortedTable(table, SchemaTableColumn.ColumnOrdinal);
                    for (int i = 0; i < table.Rows.Count; i++)
                    {
                        DataRow schemaRow = table.Rows[i];
                        Type columnType = (Type)schemaRow[SchemaTableColumn.DataType];
                        string columnName = (string)schemaRow[SchemaTableColumn.ColumnName];
                        list.Add(new DataColumn(columnName, columnType));
                    }
                }
                return list;
            }
        }
    }

    /// <summary>
    /// Represents a collection of LoaderColumns.
    /// </summary>
    [ListBindable(false)]
    internal class DB2LoaderColumnCollection : ColumnCollectionBase
    {
        /// <summary>
        /// Gets the LoaderColumn at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the LoaderColumn to return.</param>
        public new DB2LoaderColumn this[int index]
        {
            get { return (DB2LoaderColumn)base[index]; }
            set { base[index] = value; }
        }

        /// <summary>Gets the LoaderColumn with the specified name.</summary>
        /// <param name="name">The name of the LoaderColumn to retrieve.</param>
        public new DB2LoaderColumn this[string name]
        {
            get { return (DB2LoaderColumn)base[name]; }
            set { base[name] = value; }
        }

        public int AddColumn(string name, Type type)
        {
            DB2LoaderColumn column = new DB2LoaderColumn(name, type);
            return Add(column);
        }
    }

    /// <summary>
    /// A class that represents the relation between a source column and database table column.
    /// </summary>
    [TypeConverter(typeof(DB2LoaderColumnConverter))]
    internal class DB2LoaderColumn : LoaderColumnBase
    {
        private Type type = typeof(string);

        public DB2LoaderColumn()
            : base()
        {}

        public DB2LoaderColumn(string columnName, Type columnType)
            : base(columnName, 0, 0, 0)
        {
            this.type = columnType;
        }

        public DataColumn ToDataColumn()
        {
            DataColumn column = new DataColumn(Name, type);
            // MaxLength is set only for a nonzero Size, and Size is nonzero only for character
            // types.
            if (Size != 0)
                column.MaxLength = Size;
            return column;
        }

        /// <summary>
        /// A maximum length of allocated value of the column.
        /// </summary>
        /// <remarks>
        /// This property is applied to char data types (char, string and char[]).
        /// For other .NET types this property does nothing.
        /// </remarks>
        public override int Size
        {
            get
            {
                // Non-character types always report 0 and ignore assignments, so a size never
                // reaches a numeric column.
                return IsCharDatatype(type) ? base.Size : 0;
            }
            set
            {
                if (IsCharDatatype(type))
                    base.Size = value;
            }
        }

        /// <summary>
        /// The .NET type of column data that will be received from the user.
        /// </summary>
        public Type DataType
        {
            get { return type; }
            set { type = value; }
        }

        public override int Precision
        {
            get
            {
                return base.Precision;
            }
            set
            {
                base.Precision = value;
            }
        }

        public int ColumnOrdinal
        {
            get { return Ordinal; }
            set { Ordinal = value; }
        }

        private static bool IsCharDatatype(Type type)
        {
            // char, char[] and string are the only types treated as character data.
            if (type == typeof(char) || type == typeof(char[]))
                return true;

            if (type == typeof(string))
                return true;

            return false;
        }

        /// <summary>
        /// Provides a type converter to convert LoaderColumn objects to and from various other representations.
        /// </summary>
        private class DataTypeConverter : TypeConverter
        {
            #region Type Conversion Methods

            /// <summary>
            /// Gets a value indicating whether this converter can convert an object in the given source type to the native type of the converter using the context.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
            /// <param name="sourceType">A <see cref="Type" /> that represents the type you want to convert from.</param>
            /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
            public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
            {
                // Conversion from string is offered only when the edited instance is a
                // DB2LoaderColumn.
                if (sourceType == typeof(string) &&
                    context != null && context.Instance != null && context.Instance is DB2LoaderColumn)
                    return true;

                return base.CanConvertFrom(context, sourceType);
            }

            /// <summary>
            /// Converts the given object to the converter's native type.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
            /// <param name="culture">A <see cref="CultureInfo" /> that specifies the culture of the returned string.</param>
            /// <param name="value">The <see cref="Object" /> to convert.</param>
            /// <returns>An <see cref="Object" /> that represents the converted value.</returns>
            public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture,
                                               object value)
            {
                if (value != null && value is string)
                {
                    if (context != null && context.Instance != null)
                    {
                        string str = (string)value;
                        // Type.GetType returns null for a name it cannot resolve. An empty string
                        // falls through to the base converter.
                        if (!ConnectionHelper.IsNullOrEmpty(str))
                            return Type.GetType(str);

                        return base.ConvertFrom(context, culture, value);
                    }
                }

                return base.ConvertFrom(context, culture, value);
            }

            /// <summary>
            /// Gets a collection of standard values for a LoaderColumn object using a specified context.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
            /// <returns>A <see cref="StandardValuesCollection" /> that holds a standard set of valid values, or null if the data type does not support a standard set of values. </returns>
            public override StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
            {
                return new StandardValuesCollection(GetStandardValuesFast());
            }

            /// <summary>
            /// Gets a value indicating whether this object supports a standard set of values that can be picked from a list using a specified context.
            /// </summary>
            /// <param name="context">An <see cref="ITypeDescriptorContext" /> that provides a format context.</param>
            /// <returns>true if <b>GetStandardValues</b> should be called to find a common set of values the object supports; otherwise, false.</returns>
            public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
            {
                return true;
            }

            #endregion

            /// <summary>
            /// This is the fixed list of types offered to the designer.
            /// </summary>
            private ICollection GetStandardValuesFast()
            {
                ArrayList list = new ArrayList();
                list.Add(typeof(bool));
                list.Add(typeof(byte));
                list.Add(typeof(char));
                list.Add(typeof(decimal));
                list.Add(typeof(double));
                list.Add(typeof(short));
                list.Add(typeof(int));
                list.Add(typeof(long));
                list.Add(typeof(sbyte));
                list.Add(typeof(float));
                list.Add(typeof(string));

                return list;
            }
        }
    }
}

namespace Devart.Common
{
#if DB2_LOADER_COLUMNS // a second copy of Devart.Common.ColumnCollectionBase: 000_Core's ColumnCollectionBase is built and holds DB2LoaderColumns
    [ListBindable(false)]
    public class ColumnCollectionBase : CollectionBase, IList, ICollection, IEnumerable
    {
        /// <summary>
        /// Gets the LoaderColumn at the specified index.
        /// </summary>
        /// <param name="index">The zero-based index of the LoaderColumn to return.</param>
        public LoaderColumnBase this[int index]
        {
            get { return (LoaderColumnBase)List[index]; }
            set { List[index] = value; }
        }

        /// <summary>Gets the LoaderColumn with the specified name.</summary>
        /// <param name="name">The name of the LoaderColumn to retrieve.</param>
        public LoaderColumnBase this[string name]
        {
            get
            {
                int index = this.IndexOfName(name);
                if (index < 0)
                    return null;
                return (LoaderColumnBase)List[index];
            }
            set
            {
                int index = this.IndexOfName(name);
                if (index >= 0)
                    List[index] = value;
            }
        }

        public int Add(LoaderColumnBase value)
        {
            return List.Add(value);
        }

        public void Insert(int index, LoaderColumnBase value)
        {
            List.Insert(index, value);
        }

        public int IndexOf(LoaderColumnBase value)
        {
            return List.IndexOf(value);
        }

        public int IndexOfName(string name)
        {
            int index = this.FindIndex(name);
            // -2 from FindIndex means the name matched more than one column ambiguously.
            if (index == -2)
                throw new ArgumentException(string.Format(MessageCatalog.GetString("DbLoader_TwoColunmsExist"), name));
            return index;
        }

        public bool Contains(LoaderColumnBase value)
        {
            return List.Contains(value);
        }

        public bool ContainsName(string name)
        {
            for (int i = 0; i < this.List.Count; i++)
            {
                // Uses an ignore-case comparison. Unlike IndexOfName, it never reports duplicates.
                if (string.Compare(((LoaderColumnBase)this.List[i]).Name, name, true) == 0)
                    return true;
            }
            return false;
        }

        public void Remove(LoaderColumnBase value)
        {
            List.Remove(value);
        }

        public void CopyTo(LoaderColumnBase[] array, int start)
        {
            List.CopyTo(array, start);
        }

        protected override void OnInsert(int index, object value)
        {
            LoaderColumnBase loaderColumn = (LoaderColumnBase)value;
            // A column with no name is auto-named on insert.
            if (ConnectionHelper.IsNullOrEmpty(loaderColumn.Name))
                loaderColumn.Name = "Column" + this.GetNextColumnNumber();
        }

        private int FindIndex(string name)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            int index = -1;

            for (int i = 0; i < List.Count; i++)
            {
                // The first pass, with the flag false, returns the first match. Only if it finds
                // none does a second pass run with the flag true, where two or more matches
                // produce -2.
                if (CommonHelpers.SameNamesInsensitive(name, this[i].Name, false))
                {
                    index = i;
                    break;
                }
            }

            if (index > -1)
                return index;

            for (int i = 0; i < List.Count; i++)
            {
                if (CommonHelpers.SameNamesInsensitive(name, this[i].Name, true))
                    if (index == -1)
                        index = i;
                    else
                    {
                        index = -2;
                        break;
                    }
            }

            return index;
        }

        private int GetNextColumnNumber()
        {
            int index = 1;
            bool found;
            // The scan restarts after each hit, so names in any order are handled. For example,
            // with Column2 and Column1 present the result is 3.
            do
            {
                found = false;
                for (int i = 0; i < List.Count; i++)
                    if (((LoaderColumnBase)List[i]).Name == "Column" + index.ToString())
                    {
                        found = true;
                        index++;
                        break;
                    }
            } while (found);
            return index;
        }
    }

#endif

    /// <summary>
    /// A class that represents the relation between a source column and database table column.
    /// </summary>
    internal class LoaderColumnBase : ColumnBase
    {
        private int size;
        private int precision;
        private int ordinal;
        private string name = string.Empty;

        public LoaderColumnBase()
        {
        }

        public LoaderColumnBase(string name, int size, int precision, int ordinal)
        {
            if (name == null)
                throw new ArgumentNullException("name");
            ParameterName = name;
            this.size = size;
            this.precision = precision;
            this.ordinal = ordinal;
        }

        public string Name
        {
            get { return ParameterName; }
            set
            {
                if (this.name == null)
                    throw new ArgumentNullException("name");
                ParameterName = value;
            }
        }

        /// <summary>
        /// A maximum length of allocated value of the column.
        /// </summary>
        public override int Size
        {
            get { return this.size; }
            set { this.size = value; }
        }

        public virtual int Precision
        {
            get { return this.precision; }
            set { this.precision = value; }
        }

        public int Ordinal
        {
            get { return this.ordinal; }
            set { this.ordinal = value; }
        }

        public override string ToString()
        {
            return this.Name;
        }
    }
}

namespace Devart.Data.DB2
{
    /// <summary>
    /// Provides a type converter to convert DB2LoaderColumn objects to and from various other representations.
    /// </summary>
    internal class DB2LoaderColumnConverter : TypeConverter
    {
        #region Type Conversion Methods

        /// <summary>
        /// Gets a value indicating whether this converter can convert an object to the given destination type using the context.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="destinationType">A <see cref="Type"/> that represents the type you want to convert to.</param>
        /// <returns>true if this converter can perform the conversion; otherwise, false.</returns>
        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(InstanceDescriptor))
                return true;

            return base.CanConvertTo(context, destinationType);
        }

        /// <summary>
        /// Converts the given value object to the specified destination type.
        /// </summary>
        /// <param name="context">An <see cref="ITypeDescriptorContext"/> that provides a format context.</param>
        /// <param name="culture">A <see cref="CultureInfo"/> that specifies the culture to represent the number.</param>
        /// <param name="value">The <see cref="Object"/> to convert.</param>
        /// <param name="destinationType">The <see cref="Type"/> to convert the value parameter to.</param>
        /// <returns>An <see cref="Object"/> that represents the converted value.</returns>
        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture,
                                         object value, Type destinationType)
        {
            if (destinationType == null) throw new ArgumentException("Invalid destination type.");

            if (destinationType == typeof(InstanceDescriptor))
                if (value is DB2LoaderColumn)
                {
                    DB2LoaderColumn loaderColumn = ((DB2LoaderColumn)value);
                    // The persisted constructor call carries only Name and DataType. Size,
                    // Precision and Ordinal are not written by this descriptor.
                    ConstructorInfo constructorInfo = typeof(DB2LoaderColumn).GetConstructor(
                                                                    new Type[]
                                                                    {
                                                                        typeof(string),
                                                                        typeof(Type)
                                                                    });

                    // If the constructor is not found, the base converter handles the value.
                    if (constructorInfo != null)
                        return new InstanceDescriptor(constructorInfo,
                                                      new object[]
                                                          {
                                                              loaderColumn.Name,
                                                              loaderColumn.DataType
                                                          });
                }

            return base.ConvertTo(context, culture, value, destinationType);
        }

        #endregion
    }
}

/*
 * Loads rows into a Marketo object either through the inherited DbLoader path or, for some
 * objects, by buffering whole rows and sending them as one insert, update or upsert query.
 * Initialize resolves the target object, checks the mode against its capability flags and decides
 * whether to batch. In batch mode, AddValue fills currentRow and Flush moves the finished row into
 * pendingRows. ExecutePending then hands those rows to ExecuteBatch, which builds the query,
 * records per-row results in batchResults and empties the buffer. When batching is off, each
 * override passes straight to the base class.
 */
namespace Devart.Data.Marketo
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.Data;
    using System.Drawing;
    using System.Linq;

    using Devart.Data;
    using Devart.Data.Expressions;
    using Devart.Data.Marketo.Types;

    using Devart.Common.Devart.Data.SqlShim1334925;

    [Designer("Devart.Data.Marketo.Design.MarketoLoaderDesigner, Devart.Data.Marketo.Design")]
    [DesignerSerializer("Devart.Data.Marketo.Design.MarketoLoaderSerializer, Devart.Data.Marketo.Design", "System.ComponentModel.Design.Serialization.CodeDomSerializer, System.Design")]
    [LocalizedDescription("DbLoader_Description")]
    [ToolboxBitmap(typeof(MarketoLoader), "Images.MarketoLoader.bmp")]
    internal class MarketoLoader : DbLoader
    {
        /// <summary>
        /// Rows flushed but not yet sent; allocated only when batching is on.
        /// </summary>
        private List<object[]> pendingRows;
        private object[] currentRow;
        /// <summary>
        /// True once AddValue has stored a value in currentRow since the last Flush, so Flush and
        /// Close can skip empty rows.
        /// </summary>
        private bool hasValues;
        /// <summary>
        /// Decided in Initialize; while false, every override defers to DbLoader.
        /// </summary>
        private bool useBatch;
        /// <summary>
        /// Index and Marketo field metadata pairs copied from columnsByIndex; the array length
        /// fixes the width of every buffered row.
        /// </summary>
        private KeyValuePair<int, MarketoFieldMetadata>[] columns;

        #region : SERVICE MEMBERS

        private MarketoObject TargetObject
        {
            get { return tableObject as MarketoObject; }
        }

        private IMarketoClient Client
        {
            get { return Connection.Session.Client as IMarketoClient; }
        }

        private KeyValuePair<int, MarketoFieldMetadata>[] Columns
        {
            get { return columns; }
            set { columns = value; }
        }

        private void BuildColumns()
        {
            // The cast requires every entry in columnsByIndex to be MarketoFieldMetadata; any
            // other type throws InvalidCastException here.
            Columns = columnsByIndex
                .Select(p => new KeyValuePair<int, MarketoFieldMetadata>(p.Key, (MarketoFieldMetadata)p.Value))
                .ToArray();
        }

        #endregion

        public MarketoLoader()
        {
        }

        public MarketoLoader(string tableName)
            : base(tableName)
        {
        }

        public MarketoLoader(string tableName, MarketoConnection connection)
            : base(tableName, connection)
        {
        }

        public override void Close()
        {
            // A row still being filled is moved into pendingRows before the base close, so its
            // values are kept.
            if (useBatch && hasValues)
                Flush();
            base.Close();
        }

        public override void Initialize()
        {
            // Repeated calls are ignored once initialized.
            if (initialized)
                return;
            CheckConnection();
            CheckTableName();
            // Reset first so a Delete-mode load never batches.
            useBatch = false;
            tableObject = Client.ToDataReader().GetObject2(TableName);

            // The object's capability flags must allow the mode before any row is accepted;
            // otherwise an InvalidOperationException names the table.
            switch (Mode)
            {
                case LoaderMode.Delete:
                    if (!TargetObject.Updatable)
                        throw new InvalidOperationException(string.Format("Table '{0}' does not support DELETE operation.", TargetObject.Name));
                    break;
                case LoaderMode.Insert:
                    if (!TargetObject.Creatable)
                        throw new InvalidOperationException(string.Format("Table '{0}' does not support INSERT operation.", TargetObject.Name));
                    break;
                case LoaderMode.Update:
                    if (!TargetObject.Creatable)
                        throw new InvalidOperationException(string.Format("Table '{0}' does not support UPDATE operation.", TargetObject.Name));
                    break;
                case LoaderMode.Upsert:
                    if (!TargetObject.Queryable || !TargetObject.Creatable)
                        throw new InvalidOperationException(string.Format("Table '{0}' does not support INSERT or UPDATE operation.", TargetObject.Name));
                    break;
            }

            if (Mode != LoaderMode.Delete)
            {
                // Batching is chosen for hidden objects and for the five named objects; for
                // example, Leads batches even when not hidden.
                useBatch = TargetObject.Hidden;
                switch (TargetObject.Name)
                {
                    case "Leads":
                    case "SalesPersons":
                    case "Companies":
                    case "Opportunities":
                    case "OpportunityRoles":
                        useBatch = true;
                        break;
                }
                if (useBatch)
                {
                    // The buffer and batch size are set only when batching; the batch size is
                    // taken from the object's Priority value.
                    pendingRows = new List<object[]>();
                    ((DbLoaderBase)this).SetBatchSize(TargetObject.Priority);
                }
            }

            base.Initialize();
            // Built after base.Initialize, and currentRow is sized from it, so every buffered row
            // has one slot per column.
            BuildColumns();
            currentRow = new object[Columns.Length];
            hasValues = false;
        }

        public override void Flush()
        {
            if (useBatch)
            {
                // With no value added since the last row, nothing is queued, so blank rows never
                // reach pendingRows.
                if (!hasValues)
                    return;
                pendingRows.Add(currentRow);
                // A fresh array is needed because the old one now belongs to pendingRows; clearing
                // it would wipe the queued row.
                currentRow = new object[Columns.Length];
                hasValues = false;
                return;
            }
            base.Flush();
        }

        private void ExecuteBatch()
        {
            IMarketoClient client = Client;
            SqlTable table = new SqlTable(TargetObject.Name);
            List<SqlColumn> sqlColumns = new List<SqlColumn>();
            List<SqlNode> values = new List<SqlNode>();
            ParameterCollection parameters = new ParameterCollection();
            Dictionary<int, string> parameterNames = new Dictionary<int, string>();

            // Every column gets a parameter named p_ plus its name (column Email gives p_Email),
            // but only columns passing the mode filters join the SQL column and value lists.
            for (int i = 0; i < Columns.Count(); i++)
            {
                SqlColumn column = new SqlColumn
                {
                    TableName = table.Name,
                    Name = Columns[i].Value.Name
                };
                string parameterName = string.Format("p_{0}", column.Name);
                DbType dbType = Columns[i].Value.DbType;
                parameterNames.Add(i, parameterName);
                parameters.AddParameter(parameterName, dbType, null);

                // Insert keeps only creatable columns, update keeps primary, required-DML-key or
                // updatable columns, and upsert keeps all; AddValue applies the same filters, so
                // excluded slots stay empty.
                if (Mode != LoaderMode.Insert || columnsByIndex[i].Createable)
                    if (Mode != LoaderMode.Update || columnsByIndex[i].Primary || columnsByIndex[i].RequiredDMLKey || columnsByIndex[i].Updateable)
                    {
                        sqlColumns.Add(column);
                        values.Add(new SqlParameter(parameterName, SqlDataType.Unknown));
                    }
            }

            // The reader serves pendingRows, mapping each row position i to its p_ parameter name.
            ResultSetReader reader = new ResultSetReader(parameters, parameterNames);
            reader.SetRows(pendingRows);

            MarketoInsertQuery query;
            // Insert and upsert both build SqlInsert and differ only in the final flag; any other
            // mode, such as Delete, throws NotSupportedException.
            switch (Mode)
            {
                case LoaderMode.Insert:
                    query = new MarketoInsertQuery(TargetObject, new SqlInsert { Table = table, Columns = sqlColumns, Values = values }, reader, false);
                    break;
                case LoaderMode.Update:
                    query = new MarketoInsertQuery(TargetObject, new SqlUpdate { Table = table, Columns = sqlColumns, Values = values }, reader, MarketoUpdateMode.CreateObj);
                    break;
                case LoaderMode.Upsert:
                    query = new MarketoInsertQuery(TargetObject, new SqlInsert { Table = table, Columns = sqlColumns, Values = values }, reader, true);
                    break;
                default:
                    throw new NotSupportedException();
            }

            IEnumerable<MarketoResult> results = client.ReadAllResults(query, reader);
            foreach (MarketoResult result in results)
            {
                int id = result.id;
                // Only a skipped status counts as failure; its reasons are joined with CRLF, so
                // two reasons become a two-line message.
                bool succeeded = result.status != ResultStatus.skipped;
                string message = null;
                if (!succeeded)
                    message = string.Join("\r\n", result.reasons.Select(e => e.message).ToArray());
                batchResults.Add(new BatchResult { Message = message, Id = id, Succeeded = succeeded });
            }
            // The buffer is emptied only after all results are read, so an exception leaves the
            // rows queued.
            pendingRows.Clear();
        }

        public override void AddValue(int index, object value)
        {
            CheckInitialized();
            if (useBatch)
            {
                // Values for columns the mode will not send are dropped without setting hasValues.
                if (Mode == LoaderMode.Insert && !columnsByIndex[index].Createable)
                    return;
                if (Mode == LoaderMode.Update && !columnsByIndex[index].Primary && !columnsByIndex[index].RequiredDMLKey && !columnsByIndex[index].Updateable)
                    return;
                currentRow[index] = value;
                hasValues = true;
                return;
            }
            base.AddValue(index, value);
        }

        protected override void ExecutePending()
        {
            if (useBatch)
            {
                // In batch mode, pending rows go through ExecuteBatch instead of the base
                // implementation.
                ExecuteBatch();
                return;
            }
            base.ExecutePending();
        }
    }
}

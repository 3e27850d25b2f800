/*
 * Buffers rows for an Oracle bulk load and sends them as array-bound runs of one parameterized
 * INSERT. Initialize checks the mappings, metadata and connection, builds the INSERT with one
 * parameter per mapped column, then sizes the batch. StartRow allocates a row array, SetValue
 * fills it by column index, and EndRow appends it to the buffer list. ExecuteBatch pivots the
 * buffered rows into one array per parameter, runs the command once with ArrayLength set to the
 * row count, and clears the buffer. A transaction may be opened on the first batch;
 * CommitTransaction commits it and Reset rolls it back.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal class BulkInsertExecutor : BulkInsertExecutorBase
    {
        private List<object[]> _buffers;
        private object[] _bufferRow;
        private OracleCommand _insertCommand;
        private ConnectionTransaction _transaction;
 
        public BulkInsertExecutor(OracleDbLoader rs, System.ComponentModel.EventHandlerList events)
            : base(rs, events)
        {
        }

        protected override void Initialize()
        {
            CheckMappings();
            CheckMetaData();
            CheckConnection();
            SynchronizeMapping();
            // CreateInsertCommand must run before CalculateBufferSize, because the size estimate
            // walks _insertCommand.Parameters.
            CreateInsertCommand();
            CalculateBufferSize();

            // The capacity is the BatchSize that CalculateBufferSize has just settled, so a full
            // batch fits without the list growing.
            _buffers = new List<object[]>(BatchSize);
        }

        // Creates the INSERT statement and its parameters
        void CreateInsertCommand()
        {
            _insertCommand = new OracleCommand();
            _insertCommand.Connection = Connection;

            StringBuilder sqlText = new StringBuilder(1024);
            sqlText.Append("INSERT");
            // The APPEND_VALUES hint is added only when the BulkLoad option is off and the server
            // is 11.2 or later; an 11.1 server gets a plain INSERT.
            if (!Connection.InternalConnection.ConnectionOptions.BulkLoad)
            {
                if (Connection.ServerVersionFull.Major > 11 ||
                    Connection.ServerVersionFull.Major == 11 && Connection.ServerVersionFull.Minor >= 2)
                {
                    //Direct path load - insert
                    sqlText.Append(" /*+ APPEND_VALUES */ ");
                }
            }

            sqlText.Append(" INTO ");
            sqlText.Append(DestinationTableName);
            if (!String.IsNullOrEmpty(PartitionOptions.Partition))
            {
                sqlText.Append(" PARTITION (");
                sqlText.Append(PartitionOptions.Partition);
                sqlText.Append(")");
            }
            // Add fields list
            sqlText.Append(" (");

            bool first = true;
            foreach (ColumnDefinition col in FieldMappings)
            {
                if (first)
                    first = false;
                else
                    sqlText.Append(", ");

                string fieldName = OracleIdentifierUtils.Quote(col.DataField);

                sqlText.Append(fieldName);
            }

            // Add parameters list
            sqlText.Append(" ) VALUES (");
            {
                int j = 0;

                foreach (ColumnDefinition col in FieldMappings)
                {
                    if (j > 0)
                        sqlText.Append(", ");
                    j++;

                    // Parameters are named p1, p2 and so on in FieldMappings order, so parameter
                    // index equals mapping index, which CalculateBufferSize and ExecuteBatch rely
                    // on.
                    string parameterName = "p" + j.ToString(CultureInfo.InvariantCulture);
                    sqlText.Append(":");
                    sqlText.Append(parameterName);

                    OracleParameter p = new OracleParameter(parameterName, col.DbType);
                    p.SourceColumn = col.ColumnName;
                    p.Size = col.Size;
                    _insertCommand.Parameters.Add(p);
                }

                sqlText.Append(")");

                _insertCommand.CommandText = sqlText.ToString();
            }
        }

        /// <summary>
        /// An explicit BatchSize is capped at 65534, and an unlimited MaxBufferMemory gives 65534.
        /// Otherwise the row size is estimated per column: VarChar(100), Number and Double give
        /// 100+22+8 = 130 bytes, so a MaxBufferMemory of 1,000,000 yields 7692 rows.
        /// </summary>
        void CalculateBufferSize()
        {
            if (BatchSize > 0)
                SetBatchSize(Math.Min(BatchSize, 65534));
            else
            if (MaxBufferMemory == Int32.MaxValue)
                SetBatchSize(65534);
            else
            {
                OracleProviderBase provider = Connection.InternalConnection.ConnectionOptions.Provider;
                int sumTypeSizes = 0;
                int index = 0;

                foreach (OracleParameter p in _insertCommand.Parameters)
                {
                    ColumnDefinition mi = FieldMappings[index++];

                    switch (p.Type)
                    {
                        case OracleDbType.Char:
                        case OracleDbType.NChar:
                        case OracleDbType.NVarChar:
                        case OracleDbType.Raw:
                        case OracleDbType.VarChar:
                            // ColumnDefinition.Size reads 0 for NChar and NVarChar, so those
                            // columns always count as 4000 here.
                            if (mi.Size > 0)
                                sumTypeSizes += mi.Size;
                            else
                                // 4000 is max for any non long type
                                sumTypeSizes += 4000;
                            break;
                        case OracleDbType.Double: // 8 bytes
                            sumTypeSizes += 8;
                            break;
                        case OracleDbType.Float: // 4 bytes
                            sumTypeSizes += 4;
                            break;
                        case OracleDbType.Integer: // 4 bytes
                            sumTypeSizes += 4;
                            break;
                        case OracleDbType.Number: // 22 bytes
                            sumTypeSizes += 22;
                            break;
                        case OracleDbType.Boolean: // 4 bytes
                            sumTypeSizes += 4;
                            break;
                        case OracleDbType.RowId:
                            if (provider.IsUnicodeSupported())
                                sumTypeSizes += 38;
                            else
                                sumTypeSizes += 19;

                            break;
                        case OracleDbType.Blob:
                        case OracleDbType.Clob:
                        case OracleDbType.NClob:
                            sumTypeSizes += 32767;
                            break;
                        default:
                            sumTypeSizes += IntPtr.Size;
                            break;
                    }
                }

                SetBatchSize(MaxBufferMemory / sumTypeSizes);
                SetBatchSize(Math.Min(BatchSize, 65534));
            }
        }

        protected override void StartRow()
        {
            base.StartRow();

            // Each row gets a fresh array, because the buffer list keeps a reference to every row
            // until the next ExecuteBatch.
            _bufferRow = new object[FieldMappings.Count];
        }

        protected override void EndRow()
        {
            // Without a preceding StartRow (for example after Reset), EndRow adds nothing.
            if (_bufferRow != null)
                _buffers.Add(_bufferRow);
        }

        protected override bool HasRows
        {
            get { return (_buffers != null) && (_buffers.Count > 0); }
        }

        protected override void ExecuteBatch()
        {
            // A transaction is begun at most once. It happens only in UseTransaction mode, on a
            // connection that is neither inner nor in a batch, and it stays open across later
            // batches until it is committed or rolled back.
            if (_transaction == null && ((ILoaderStrategy)this).IsModeOn(LoaderMode.UseTransaction) && !Connection.IsInner && !Connection.InBatch)
                _transaction = Connection.BeginTransaction();

            // This turns rows into columns. With 3 buffered rows and 2 mapped columns, each of the
            // 2 parameters receives an array of 3 values.
            for (int colIndex = 0; colIndex < FieldMappings.Count; colIndex++)
            {
                object[] indexBuffer = new object[_buffers.Count];

                for (int rowIndex = 0; rowIndex < _buffers.Count; rowIndex++)
                    indexBuffer[rowIndex] = _buffers[rowIndex][colIndex];

                _insertCommand.Parameters[colIndex].Value = indexBuffer;
            }

            // The count is saved before Clear, because ArrayLength needs it after the list is
            // emptied.
            int bufferCount = _buffers.Count;
            _buffers.Clear();

            _insertCommand.ArrayLength = bufferCount;
            _insertCommand.ExecuteNonQuery();
        }

        protected override void CommitTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Commit();
                _transaction.Dispose();
                _transaction = null;
            }
        }

        protected override void Reset()
        {
            _buffers = null;
            _bufferRow = null;

            // Reset drops any buffered rows and rolls back an open transaction, so batches already
            // sent but not committed are discarded.
            RollbackTransaction();
            DestroyNames();
            ClearMappings();
            CloseFields();
            CloseRowInfo();
        }

        protected override void Close()
        {
            base.Close();
        }

        void RollbackTransaction()
        {
            if (_transaction != null)
            {
                _transaction.Rollback();
                _transaction.Dispose();
                _transaction = null;
            }
        }

        protected override void SetValue(int index, object value)
        {
            _bufferRow[index] = value;
        }
    }
}

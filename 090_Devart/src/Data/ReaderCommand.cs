/*
 * Presents a data reader whose results come from running one executor repeatedly, once per row of
 * parameter values. NextResult reads the next parameter row, executes the statement with it and
 * keeps the resulting reader, and the typed getters read from that current reader. Disposing
 * releases the executor and the current reader.
 */
namespace Devart.Data
{
    using System;

    internal class ReaderCommand: RecordReaderBase
    {
        private ConnectionBase connection;

        private ISchemaProvider table;

        private IDataReaderCore executor;

        private IReadOnlyParameterCollection parameters;

        private IDataRecordReader reader;

        private bool closed;

        /// <summary>
        /// The executor passed in is disposed by DisposeCore; columns and index go to the base
        /// class.
        /// </summary>
        internal ReaderCommand(ConnectionBase connection, ISchemaProvider table, ColumnInfoCollection columns, IDataReaderCore executor, IReadOnlyParameterCollection parameters, int index = 0):
            base(columns, index)
        {
            this.connection = connection;
            this.table = table;
            this.parameters = parameters;
            this.executor = executor;
        }

        /// <summary>
        /// The executor and current reader are disposed only on explicit disposal, and the fields
        /// are then cleared so a second call disposes nothing again.
        /// </summary>
        protected override void DisposeCore(bool disposing)
        {
            if (disposing)
            {
                this.connection = null;
                if (this.executor != null)
                    this.executor.Dispose();
                if (this.reader != null)
                    this.reader.Dispose();
                this.executor = null;
                this.reader = null;
            }
            base.DisposeCore(disposing);
        }

        public override bool HasRows
        {
            get
            {
                return this.closed;
            }
        }

        public override bool IsClosed
        {
            get
            {
                return !this.closed;
            }
        }

        /// <summary>
        /// Disposes the previous reader, then loops. Each pass reads one parameter row and runs the
        /// executor with it; a run whose reader reports no result moves on to the next row. When
        /// rows run out, closed is set and false is returned. If only the third run has results,
        /// the first two readers are created and disposed before true is returned.
        /// </summary>
        public override bool NextResult()
        {
            do
            {
                if (this.reader != null)
                    this.reader.Dispose();

                if (!this.parameters.ReadRow())
                {
                    this.closed = true;
                    return false;
                }
                this.reader = this.executor.Execute(this.parameters, ExecutionContext.Default);
            }
            while (!this.reader.NextResult());
            
            return true;
        }

        /// <summary>
        /// Each getter forwards to the current reader by column index. NextResult must have
        /// returned true first, since reader is null until then.
        /// </summary>
        public override bool GetBoolean(int i)
        {
            return this.reader.GetBoolean(i);
        }

        public override DateTime GetDateTime(int i)
        {
            return this.reader.GetDateTime(i);
        }

        public override byte GetByte(int i)
        {
            return this.reader.GetByte(i);
        }

        public override long GetBytes(int i, long fieldOffset, byte[] buffer, int bufferoffset, int length)
        {
            return this.reader.GetBytes(i, fieldOffset, buffer, bufferoffset, length);
        }

        public override char GetChar(int i)
        {
            return this.reader.GetChar(i);
        }

        public override long GetChars(int i, long fieldoffset, char[] buffer, int bufferoffset, int length)
        {
            return this.reader.GetChars(i, fieldoffset, buffer, bufferoffset, length);
        }

        public override decimal GetDecimal(int i)
        {
            return this.reader.GetDecimal(i);
        }

        public override double GetDouble(int i)
        {
            return this.reader.GetDouble(i);
        }

        public override float GetFloat(int i)
        {
            return this.reader.GetFloat(i);
        }

        public override Guid GetGuid(int i)
        {
            return this.reader.GetGuid(i);
        }

        public override short GetInt16(int i)
        {
            return this.reader.GetInt16(i);
        }

        public override int GetInt32(int i)
        {
            return this.reader.GetInt32(i);
        }

        public override long GetInt64(int i)
        {
            return this.reader.GetInt64(i);
        }

        public override string GetString(int i)
        {
            return this.reader.GetString(i);
        }

        public override object GetValue(int i)
        {
            return this.reader.GetValue(i);
        }

        public override bool IsDBNull(int i)
        {
            return this.reader.IsDBNull(i);
        }
    }
}

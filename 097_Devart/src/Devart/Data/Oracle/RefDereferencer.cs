/*
 * Dereferences an Oracle REF: the stored ref bytes are bound to "select deref(:1) from dual", one
 * row is fetched, and a reader built from the stored type info decodes the object it holds. The
 * session and type info given at construction serve both the bind and the fetch, and Dispose
 * releases nothing.
 */
using System;
using System.Collections;
using Devart.Common;

namespace Devart.Data.Oracle
{
    internal class RefDereferencer : LobHandle, IDisposable
    {
        private OracleSession session;

        private OracleTypeInfo typeInfo;
        private byte[] refBytes;

        /// <summary>
        /// The reference array is stored as given, not copied.
        /// </summary>
        public RefDereferencer(byte[] reference, OracleTypeInfo type, OracleSession owner)
        {
            session = owner;
            typeInfo = type;
            refBytes = reference;
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns the same array as GetRefLocator.
        /// </summary>
        public byte[] GetRefBytes()
        {
            return GetRefLocator();
        }

        /// <summary>
        /// The bind slot has an indicator at 0 and a 4-byte value slot at 2; the ref bytes go into
        /// the values table under key 2 instead of into data.
        /// </summary>
        public object DereferenceValue(OracleConnection connection)
        {
            using (OracleStatement statement = new OracleStatement(session))
            {
                statement.Prepare("select deref(:1) from dual");
                ColumnInfo2[] binds = new ColumnInfo2[1];
                byte[] data = new byte[0x400];
                Hashtable values = new Hashtable();
                int infoSize = 0;
                binds[0].dqk = "1";
                binds[0].c = 110;
                binds[0].o = infoSize;
                infoSize += 2;
                binds[0].m = infoSize;
                binds[0].n = 4;
                values[infoSize] = this.refBytes;
                infoSize += binds[0].n;
                binds[0].t = session.a(this.typeInfo);
                statement.BindParameters(binds, data, values);
                statement.Execute(1, BindTarget.a);
                // The fetch layout restarts at 0, so fetchData holds a 2-byte indicator and a
                // 4-byte value slot, 6 bytes in all.
                ColumnInfo2[] columns = new ColumnInfo2[1];
                infoSize = 0;
                columns[0].c = 108;
                columns[0].o = infoSize;
                infoSize += 2;
                columns[0].m = infoSize;
                columns[0].n = 4;
                infoSize += columns[0].n;
                columns[0].t = session.a(this.typeInfo);
                byte[] fetchData = new byte[infoSize];
                values = new Hashtable();
                statement.SetFetchData(columns, fetchData, values);
                statement.ExecuteBatch(1);
                // The reader gets the fetched values table and the connection before decoding.
                DataReaderBase reader = session.CreateReader(this.typeInfo.TypeCode, 0, null, this.typeInfo);
                reader.iw(values);
                reader.a(connection);
                // The value is read from fetchData at columns[0].m, which received the fetch.
                return reader.d(fetchData, columns[0].m, false);
            }
        }

        public byte[] GetRefLocator()
        {
            return refBytes;
        }

        /// <summary>
        /// Returns the owning session given at construction.
        /// </summary>
        public ConnectionContext2 GetConnection()
        {
            return session;
        }
    }
}

/*
 * Reads a SQL Server database's state from the server catalog, and holds a COM-created service
 * object behind a disposable wrapper. DatabaseHelper opens a new connection on each call and runs
 * one parameterized query. It closes the connection in a finally block and turns driver errors
 * into InvalidOperationException. SytaTorServiceWrapper creates the COM object from a class id and
 * exposes it through Service. It releases the object on Dispose or, failing that, from the
 * finalizer.
 */
using System;
using System.Windows;
using Devart.SytaTor.Wcf;
using System.Runtime.InteropServices;
using System.Data.SqlClient;
using System.Data;
using Devart.SytaTor.Interop;

namespace Devart.SytaTor.Integration
{
    internal class DatabaseHelper
    {
        public static DatabaseState GetDatabaseState(string connectionString, string database)
        {
            SqlConnection conn;

            conn = new SqlConnection(connectionString);
            // The name is checked after the connection object is built but before it is opened, so
            // an empty name fails with ArgumentException without contacting the server.
            if (String.IsNullOrEmpty(database))
                throw new ArgumentException("Database name is not specified");
            try
            {
                conn.Open();
                if (conn.State != ConnectionState.Open)
                    throw new InvalidOperationException("Cannot open connection.");

                SqlCommand cmd = conn.CreateCommand();
                cmd.CommandText = @"SELECT state FROM sys.databases WHERE name = @database";
                cmd.Parameters.Add(new SqlParameter("@database", database));

                // For an unknown database ExecuteScalar returns null, which is reported as an
                // error instead of being turned into state 0.
                object result = cmd.ExecuteScalar();
                if (result == null || result == DBNull.Value)
                    throw new InvalidOperationException("Database does not exist.");
                // The numeric state code is cast with no range check, so a code that DatabaseState
                // does not name still comes back as that raw value.
                return (DatabaseState)Convert.ToInt32(result);
            }
            catch (SqlException)
            {
                // Only SqlException is translated; the InvalidOperationException thrown above for
                // an unopened connection or a missing database passes through unchanged.
                throw new InvalidOperationException("Cannot obtain database status.");
            }
            finally
            {
                if (conn != null)
                    conn.Close();
            }
        }
    }

    //Wraps WCF service as created by WSCTC
    internal class SytaTorServiceWrapper : IDisposable
    {
        public SytaTorServiceWrapper(Guid serviceGuid)
        {
            Type serviceType = Type.GetTypeFromCLSID(serviceGuid, true);
            if (serviceType == null)
                throw new InvalidComObjectException("sytaTor WCF service is not registered.");
            this.comObject = Activator.CreateInstance(serviceType);
            Service = (ISytaTorService)comObject;
        }

        public void Dispose()
        {
            Dispose(true);
        }

		private void Dispose(bool disposing)
        {
            // An explicit Dispose cancels the finalizer; from the finalizer disposing is false and
            // only the COM release below runs.
            if (disposing)
                GC.SuppressFinalize(this);
            if (comObject != null)
            {
                // If the release throws, TryDispose is tried instead; comObject is cleared either
                // way, so a second Dispose does nothing.
                try
                {
                    Marshal.ReleaseComObject(comObject);
                }
                catch
                {
                    comObject.TryDispose();
                }
                comObject = null;
            }
        }

        ~SytaTorServiceWrapper()
        {
            Dispose(false);
        }

        public ISytaTorService Service { get; private set; }

        private object comObject = null;
    }
}

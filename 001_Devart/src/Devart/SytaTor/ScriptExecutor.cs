/*
 * Runs a script's statements over one locked connection through an async SQL executor created by
 * the connection's factory, optionally inside a single transaction. OnBeforeExecution must come
 * first: it sets up the executor, opens and locks the connection, and may begin the transaction.
 * Execute then runs each statement, and OnAfterExecution commits or rolls back, then always
 * releases the connection and disposes the executor. Subclasses supply the begin, commit and
 * rollback statement text.
 */
using System;
using System.Data;
using Devart.Shell.Utils;
using Devart.Shell.Interfaces;
using Devart.Shell;
using Devart.Shell.Common.AsyncOperation;

namespace Devart.SytaTor
{
    public abstract class ScriptExecutor : SytaTor.IScriptExecutor
    {
        #region Declaration

        protected abstract string BeginTransactionText { get; }
        protected abstract string CommitTransactionText { get; }
        protected abstract string RollbackTransactionText { get; }

        private IAsyncSqlOperation sqlExecutor;
        protected IAsyncSqlOperation SqlExecutor
        {
            get { return sqlExecutor; }
        }

        private bool isInsideTransaction;
        private bool hasErrors;

        private IOptionGroup options;
        protected IOptionGroup Options
        {
            get { return options; }
            set { options = value; }
        }

        private IDbConnection connection;

        #endregion

        #region Public Methods

        /// <summary>
        /// The executor is silenced (no output, no error messages, no navigation to errors) and
        /// bound to the locked connection through ExternalConnection, so every statement and the
        /// transaction commands share that one connection.
        /// </summary>
        public virtual IDbConnection OnBeforeExecution(IDataConnectionSupport connectionSupport, IErrorProvider errorProvider, IOptionGroup options, string objectName)
        {
            //create SQL executor
            sqlExecutor = (IAsyncSqlOperation)connectionSupport.Factory.CreateObject("SqlExecutor");

            ((IPropertyProvider)sqlExecutor).SetProperty("OutputLevel", OutputLevel.None);            
            ((IPropertyProvider)sqlExecutor).SetProperty("ShowErrorMessages", false);

            sqlExecutor.Moniker = objectName;
            sqlExecutor.NavigateToError = false;
            sqlExecutor.ConnectionSupport = connectionSupport;
            sqlExecutor.ErrorProvider = errorProvider;

            //open connection
            connectionSupport.Open();

            //receive IDbConnection            
            connection = connectionSupport.LockIDbConnection();

            //all execution will be in single connection
            ((IPropertyProvider)sqlExecutor).SetProperty("ExternalConnection", connection);

            //check single transaction flag
            isInsideTransaction = (bool)options.GetValue("ExecuteAsSingleTransaction");
            Options = options;

            //start transaction
            if (this.isInsideTransaction)
            {
                // ExecuteAsSingleTransaction must hold a bool for the cast to succeed. The begin
                // statement runs as a non-script statement, so its failure propagates without
                // setting HasErrors.
                Execute(this.BeginTransactionText, false);
            }
            return connection;
        }

        /// <summary>
        /// Rolls back when this executor recorded a failed statement or when the caller passes
        /// hasErrors; the finally block releases the connection even if the commit or rollback
        /// throws. With removeConnection, the connection is closed and removed from the connection
        /// support; otherwise it is only unlocked.
        /// </summary>
        public virtual void OnAfterExecution(bool removeConnection, bool hasErrors)
        {
            try
            {
                //commit transaction
                if (this.isInsideTransaction)
                {
                    if (this.hasErrors || hasErrors)
                    {
                        //rollback iff there were any errors 
                        Execute(this.RollbackTransactionText, false);
                    }
                    else
                    {
                        //commit if there not errors
                        Execute(this.CommitTransactionText, false);
                    }
                }
            }
            finally
            {
                //close/unlock connection
                if (removeConnection)
                {
                    connection.Close();
                    sqlExecutor.ConnectionSupport.RemoveIDbConnection(connection);
                }
                else
                {
                    sqlExecutor.ConnectionSupport.UnlockIDbConnection(connection);
                }
                //dispose executor
                ((IDisposable)sqlExecutor).Dispose();
            }
        }

        /// <summary>
        /// Entry point for script statements: a failure sets HasErrors before the exception is
        /// rethrown, which later forces a rollback.
        /// </summary>
        public void Execute(string sql)
        {
            Execute(sql, true);
        }

        public bool HasErrors
        {
            get { return hasErrors; }
            set { hasErrors = value; }
        }

        #endregion

        #region Virtual/Private Methods

        /// <summary>
        /// The transaction commands pass isScriptStatement as false, so their failures are not
        /// recorded in HasErrors.
        /// </summary>
        protected virtual void Execute(string sql, bool isScriptStatement)
        {
            sqlExecutor.Sql = sql;
            if (isScriptStatement)
            {
                try
                {
                    ((AsyncOperation)sqlExecutor).Start(true);
                }
                catch (Exception)
                {
                    this.hasErrors = true;
                    throw;
                }
            }
            else
            {
                ((AsyncOperation)sqlExecutor).Start(true);
            }
        }
        #endregion

        #region Virtuals (IScriptExecutor)

        /// <summary>
        /// The base supports no named properties: IsPropertySupported is always false, and the
        /// getter and setter throw.
        /// </summary>
        public virtual object GetProperty(string propertyName)
        {
            throw new NotSupportedException();
        }

        public virtual bool IsPropertySupported(string propertyName)
        {
            return false;
        }

        public virtual void SetProperty(string propertyName, object value)
        {
            throw new NotSupportedException();
        }

        #endregion
    }
}

/*
 * Adapts procedure execution to SQL Server connections. Functions that report they cannot be
 * executed are refused, and a procedure's return value is ignored. Server info messages are sent
 * to the output. When a message arrives off the main thread, it is marshalled to Target, and the
 * sending thread pauses now and then so the UI can catch up. The add and remove handler overrides
 * must be called in pairs on the same connection.
 */
namespace Devart.SytaTor.SqlServer
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Devart.Data.SqlServer;
    using Devart.SytaTor;
    using Devart.SytaTor.DbObjects.SqlServer;
    using Devart.SytaTor.Wizards;
    using System.Windows.Forms;
    using System.Data;

    public class SqlProcedureExecutor : ProcedureExecutor
    {
        /// <summary>
        /// Counts the info messages marshalled since the last wait for the UI to go idle.
        /// </summary>
        int infoMessagesMarshalled;

        public SqlProcedureExecutor(Devart.Shell.IIocContainer container, Devart.Shell.IDocument document) : base(container, document) { }

        protected override bool IgnoreReturnValue
        {
            // The return value is ignored for any object whose type is "Procedure". It still
            // counts for functions.
            get { return base.IgnoreReturnValue || Procedure != null && Procedure.ObjectType == "Procedure"; }
        }

        protected override bool CanExecuteProcedure()
        {
            SqlFunction function = Procedure as SqlFunction;
            // Throws a message exception naming the function instead of returning false, so the
            // caller sees the reason.
            if (function != null && !function.CanExecute())
                throw new Shell.MessageException(String.Format(CultureInfo.CurrentCulture, SR.SqlExecutor_SFCannotExecute, function.FullName));

            return base.CanExecuteProcedure();
        }

        protected override void AddInfoMessageHandler(IDbConnection connection)
        {
            // Connections that are not SqlConnection are left without a handler, and then no info
            // messages are shown.
            SqlConnection sqlConnection = connection as SqlConnection;
            if (sqlConnection != null)
                sqlConnection.InfoMessage += SqlDataConnection_InfoMessageAsync;
        }

        protected override void RemoveInfoMessageHandler(IDbConnection connection)
        {
            SqlConnection sqlConnection = connection as SqlConnection;
            if (sqlConnection != null)
                sqlConnection.InfoMessage -= SqlDataConnection_InfoMessageAsync;
        }

        void SqlDataConnection_InfoMessageAsync(object sender, SqlInfoMessageEventArgs e)
        {
            if (inMainThread)
            {
                SqlDataConnection_InfoMessageSync(sender, e);
                return;
            }

            // After 10 marshalled messages the sending thread attaches an Idle handler through
            // Target and waits up to 1000 ms for it, then detaches it. Messages 1 to 10 go
            // straight through. On the 11th the counter is 10, so the thread waits, resets the
            // counter to 0 and sends it, leaving the counter at 1.
            if (infoMessagesMarshalled >= 10)
            {
                using (var idleWaiter = new ManualResetEvent(false))
                {
                    EventHandler idleHandler = (s, args) => idleWaiter.Set();
                    Target.Invoke(new MethodInvoker(() => Application.Idle += idleHandler), new object[0]);
                    idleWaiter.WaitOne(1000);
                    Target.Invoke(new MethodInvoker(() => Application.Idle -= idleHandler), new object[0]);
                }

                infoMessagesMarshalled = 0;
            }

            Target.Invoke(new SqlInfoMessageEventHandler(SqlDataConnection_InfoMessageSync), new object[] { sender, e });
            infoMessagesMarshalled++;
        }

        void SqlDataConnection_InfoMessageSync(object sender, SqlInfoMessageEventArgs e)
        {
            // Severity 11 or higher is shown as an error and anything lower as information. The
            // last argument is true only for messages with class 0.
            foreach (SqlError error in e.Errors)
                OutputInfoMessage(error.Message, error.Class >= 11 ? Shell.ErrorCategory.Error : Shell.ErrorCategory.Information, (error.Class == 0));
        }
    }
}

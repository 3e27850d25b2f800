/*
 * A connection subclass makes each command it creates a BatchCommand bound to itself. That command
 * can hold an iteration count, which it passes to the base command just before it runs.
 * DbConnection.CreateCommand goes through CreateDbCommand, so generic ADO.NET callers also get the
 * batch type.
 */
namespace Devart.Data.Oracle.NHibernate
{
    using Devart.Data.Oracle;
    using System;
    using System.Data.Common;

    internal class NHibernateConnection : OracleConnection
    {
        public NHibernateConnection()
        {
            this.i(true);
        }

        public BatchCommand CreateOracleCommand()
        {
            BatchCommand command = new BatchCommand();
            command.a((OracleConnection) this);
            return command;
        }

        protected override DbCommand CreateDbCommand() =>
            this.CreateOracleCommand();
    }

    internal class BatchCommand : OracleCommand
    {
        private int iterationCount;

        public int IterationCount
        {
            get
            {
                return this.iterationCount;
            }
            set
            {
                // The accepted range is 1 to 65534, and both 0 and 65535 throw. The field starts
                // at 0 and can never be set back to 0.
                if ((value < 1) || (value >= 0xffff))
                {
                    throw new ArgumentOutOfRangeException();
                }
                this.iterationCount = value;
            }
        }

        public override int ExecuteNonQuery()
        {
            // A command whose count was never set still holds 0, so the base value is left as it
            // was instead of being overwritten.
            if (this.IterationCount > 0)
            {
                base.cox = this.IterationCount;
            }
            return base.ExecuteNonQuery();
        }
    }
}

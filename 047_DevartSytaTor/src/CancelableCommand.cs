/*
 * Wraps a database command so that a CancellationToken can stop it while it runs. Each execute
 * call sets a flag and starts a background task that checks the token every 100 ms. If
 * cancellation is requested while the flag is set, the task calls Cancel on the underlying
 * command. The finally block clears the flag so the polling loop ends.
 */
using System;
using System.Data;
using System.Threading;
using System.Threading.Tasks;
using Devart.SytaTor.Data;

namespace Devart.SytaTor
{
	public class CancelableCommand : IDisposable
	{
        CancellationToken _token;
		bool _executing;

		private readonly IDbCommandExtension _command;

		public CancelableCommand(IDbCommandExtension command, CancellationToken token)
		{
			_command = command;
            _token = token;
		}

		public string CommandText
		{
			get { return OriginalCommand.CommandText; }
			set { OriginalCommand.CommandText = value; }
		}

		public IDbConnectionExtension Connection
		{
			get { return (IDbConnectionExtension)OriginalCommand.Connection; }
		}

		public IDbCommandExtension OriginalCommand
		{
			get { return _command; }
		}

		private void AwaitCancellation()
		{
			while (_executing)
			{
				if (_token.IsCancellationRequested)
				{
					OriginalCommand.Cancel();
					break;
				}
				Thread.Sleep(100);
			}
		}

		private T Execute<T>(Func<T> execute)
		{
            // A token that is already cancelled skips the command entirely and returns default: 0,
            // null or false.
            if (_token.IsCancellationRequested)
            {
                return default(T);
            }

			_executing = true;
			Task cancellation = Task.Factory.StartNew(AwaitCancellation);

			try
			{
				return execute();
			}
			catch (Exception e)
			{
                // Once cancellation has been requested, any error from the command is reported as
                // OperationCanceledException instead of the provider's own exception.
                throw _token.IsCancellationRequested ? new OperationCanceledException() : e;
			}
			finally
			{
				_executing = false;

				// Waits at most 100 ms for the poller, which may still be sleeping, so the caller
				// is not held up for long.
				cancellation.Wait(100);
			}
		}

		public int ExecuteNonQuery()
		{
			return Execute(() => OriginalCommand.ExecuteNonQuery());
		}

		public IDataReader ExecuteReader()
		{
			return Execute(() => OriginalCommand.ExecuteReader());
		}

		public object ExecuteScalar()
		{
			return Execute(() => OriginalCommand.ExecuteScalar());
		}

		public bool NextResult(IDataReader reader)
		{
			return Execute(reader.NextResult);
		}

        public void Dispose()
        {
            OriginalCommand.Dispose();
        }
    }
}

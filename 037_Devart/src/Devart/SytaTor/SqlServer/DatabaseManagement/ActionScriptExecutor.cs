/*
 * Runs a series of script generators one at a time, each on its own asynchronous operation, and
 * raises Started, Info and Executed events for each one. Execute queues every generator and starts
 * the head. The head stays in the queue while its script runs, so IsRunning, Cancel and the worker
 * all find the current generator with Peek. When an operation finishes, operation_Done reports it,
 * dequeues it, and then either starts the next generator or, after a cancel, reports every
 * remaining generator as cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Devart.Data.SqlServer;
using Devart.SytaTor.Data;
using Devart.SytaTor.DbObjects;
using Devart.Shell;
using AsyncOperation = Devart.Shell.Common.AsyncOperation.AsyncOperation;
using Devart.Shell.Common.Utils;

namespace Devart.SytaTor.SqlServer.DatabaseManagement
{
	public class ActionScriptExecutor
	{
		private IIocContainer container;

		/// <summary>
		/// Holds the result for the generator at the head of the queue; it is null between
		/// reporting one generator and starting the next.
		/// </summary>
		private MultiActionResult result;

		private Queue<IScriptGenerator> scriptGenerators;

		private IDataConnectionSupport connectionSupport;

		private IDbScript script;

		/// <summary>
		/// Returns false when the queue is empty; otherwise it checks whether the async operation
		/// named after the head generator's type is still running.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				if (scriptGenerators.Count == 0)
				{
					return false;
				}
				return ServiceManager.AsyncOperations.IsRunning(scriptGenerators.Peek().GetType().Name);
			}
		}

		public event EventHandler<EventArgs<MultiActionResult>> Executed;

		public event EventHandler<EventArgs<IScriptGenerator>> Started;

		public event EventHandler<EventArgs<ActionScriptExecutorInfo>> Info;

		public ActionScriptExecutor(IIocContainer container)
		{
			Guard.ArgumentNotNull(container, "container");
			this.container = container;
			scriptGenerators = new Queue<IScriptGenerator>();
		}

		public void Execute(IEnumerable<IScriptGenerator> generatorsOfScripts, IDataConnectionSupport connectionSupport)
		{
			Guard.ArgumentNotNull(generatorsOfScripts, "scriptGenerator");
			Guard.ArgumentNotNull(connectionSupport, "connectionSupport");
			using (IEnumerator<IScriptGenerator> enumerator = generatorsOfScripts.GetEnumerator())
			{
				while (enumerator.MoveNext())
				{
					IScriptGenerator current = enumerator.Current;
					scriptGenerators.Enqueue(current);
				}
			}
			// Only the head is started here; operation_Done starts the others in turn. An empty
			// sequence leaves the queue empty, and Peek then throws InvalidOperationException.
			Execute(scriptGenerators.Peek(), connectionSupport);
		}

		public void Cancel()
		{
			if (scriptGenerators.Count == 0)
			{
				throw new InvalidOperationException("The action executor is not running.");
			}
			// Cancels both the running script and the async operation found under the head
			// generator's type name; operation_Done then checks CancelRequested to decide whether
			// the queued rest run.
			script.Cancel();
			ServiceManager.AsyncOperations[scriptGenerators.Peek().GetType().Name].Cancel();
		}

		private void Execute(IScriptGenerator scriptGenerator, IDataConnectionSupport connectionSupport)
		{
			this.connectionSupport = connectionSupport;
			// The operation's name is the generator's type name, which is the key that IsRunning
			// and Cancel look up.
			ScriptOperation scriptOperation = new ScriptOperation(ExecuteInternalAsync)
			{
				Name = scriptGenerator.GetType().Name
			};
			scriptOperation.Done += operation_Done;
			scriptOperation.Failed += operation_Failed;
			scriptOperation.StartOperation += operation_StartOperation;
			// A fresh result per generator; script_Error records its exception on it.
			result = new MultiActionResult(scriptGenerator);
			scriptOperation.Start(false);
		}

		private void ExecuteInternalAsync()
		{
			// Runs in the operation's DoWork. The head is still the generator being run, because
			// operation_Done dequeues it only after the run finishes.
			IScriptGenerator peek = scriptGenerators.Peek();
			script = connectionSupport.CreateScript(peek.Generate(connectionSupport.ServerInformation));
			SqlConnection sqlConnection = (SqlConnection)connectionSupport.LockIDbConnection(null);
			script.Connection = (IDbConnectionExtension)sqlConnection;
			// The connection's own setting is saved here and restored in finally, so the shared
			// connection is returned unchanged; while the setting is true, user errors also raise
			// InfoMessage.
			bool fireInfoMessageEventOnUserErrors = sqlConnection.FireInfoMessageEventOnUserErrors;
			sqlConnection.FireInfoMessageEventOnUserErrors = true;
			sqlConnection.InfoMessage += script_InfoMessage;
			script.Error += script_Error;
			try
			{
				// A SqlException from the script is swallowed here instead of failing the
				// operation; errors are reported through script_Error and the Info events.
				script.Execute();
			}
			catch (SqlException)
			{
			}
			finally
			{
				// Handlers are detached because the next generator's run attaches them again, and
				// leaving them on would report messages twice.
				if (script != null)
				{
					sqlConnection.FireInfoMessageEventOnUserErrors = fireInfoMessageEventOnUserErrors;
					if (script.Connection != null)
					{
						connectionSupport.UnlockIDbConnection(script.Connection, false);
					}
					sqlConnection.InfoMessage -= script_InfoMessage;
					script.Error -= script_Error;
				}
			}
		}

		private void script_InfoMessage(object sender, SqlInfoMessageEventArgs e)
		{
			// Nothing is raised without subscribers, a sender or a non-empty message. Each
			// SqlError becomes its own Info event, and severity above 10 marks an error: class 16
			// gives IsError true, while a PRINT at class 0 gives false.
			if (this.Info == null || sender == null || string.IsNullOrEmpty(e.Message))
			{
				return;
			}
			foreach (SqlError error in e.Errors)
			{
				this.Info(this, new EventArgs<ActionScriptExecutorInfo>(new ActionScriptExecutorInfo
				{
					ScriptGenerator = result.ScriptGenerator,
					Message = error.Message,
					IsError = (error.Class > 10)
				}));
			}
		}

		private void script_Error(object sender, ScriptErrorEventArgs e)
		{
			// Records the exception on the current result, so Executed reports it with its
			// generator.
			result.Exception = e.Exception;
		}

		private void operation_StartOperation(object sender, CancelEventArgs e)
		{
			if (this.Started != null)
			{
				this.Started(this, new EventArgs<IScriptGenerator>(scriptGenerators.Peek()));
			}
		}

		private void operation_Failed(object sender, AsyncExceptionEventArgs e)
		{
			result.Exception = e.Exception;
		}

		private void operation_Done(object sender, AsyncOperationEventArgs e)
		{
			// The finished generator is reported before it is dequeued, so that Peek in the next
			// Execute and in ExecuteInternalAsync returns the following generator.
			if (this.Executed != null)
			{
				this.Executed(this, new EventArgs<MultiActionResult>(result));
			}
			result = null;
			scriptGenerators.Dequeue();
			AsyncOperation asyncOperation = (AsyncOperation)sender;
			if (scriptGenerators.Count > 0)
			{
				// After a cancel, each generator still queued gets its own result and Executed
				// event, all sharing one OperationCanceledException, and none of them runs.
				if (e.AsyncOperation.CancelRequested)
				{
					OperationCanceledException ex = new OperationCanceledException();
					foreach (IScriptGenerator scriptGenerator in scriptGenerators)
					{
						result = new MultiActionResult(scriptGenerator, ex);
						if (this.Executed != null)
						{
							this.Executed(this, new EventArgs<MultiActionResult>(result));
						}
					}
					scriptGenerators.Clear();
				}
				else
				{
					Execute(scriptGenerators.Peek(), connectionSupport);
				}
			}
			// Handlers are removed from the finished operation; the next operation got its own
			// handlers in Execute.
			asyncOperation.Done -= operation_Done;
			asyncOperation.Failed -= operation_Failed;
			asyncOperation.StartOperation -= operation_StartOperation;
		}

		private class ScriptOperation : AsyncOperation
		{
			/// <summary>
			/// Wraps a delegate so that the AsyncOperation's DoWork calls ExecuteInternalAsync.
			/// </summary>
			private MethodInvoker operation;

			public ScriptOperation(MethodInvoker operation)
				: base((ISynchronizeInvoke)null)
			{
				this.operation = operation;
			}

			protected override void DoWork()
			{
				operation();
			}
		}
	}
}

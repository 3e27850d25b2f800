using System;
using System.Collections.Generic;
using Devart.Shell;

namespace Devart.SytaTor.Debugging.Sql
{
	/// <summary>
	/// SQL debutting stack frame.
	/// </summary>
	// Represents the SQL debug program stack frame.
	public class SqlStackFrame : IStackFrame
	{
		private SqlDebugProgram debugProgram;
		private SqlDocumentContext documentContext;
		private IAsyncSqlOperation executor;
		private EventHandler<AsyncOperationEventArgs> operationHandler;

		// Initializes a new instance of the SqlStackFrame class.
		public SqlStackFrame(SqlDocumentContext documentContext, SqlDebugProgram program, IAsyncSqlOperation executor)
		{
			this.documentContext = documentContext;
			this.debugProgram = program;
			this.executor = executor;

			operationHandler = new EventHandler<AsyncOperationEventArgs>(Operation_Done);
			// This handler is removed only when Done fires, so a frame whose executor never
			// finishes keeps its subscription.
			executor.Done += operationHandler;
		}

		// Gets a value indicating the documnet context.
		public IDocumentContext DocumentContext
		{
			get
			{
				return documentContext;
			}
		}

		// Gets and sets a value indicating the stack deatpth.
		public int StackDepth
		{
			get
			{
				// Every frame reports a depth of one, and assignments are ignored.
				return 1;
			}
			set
			{

			}
		}

		// Gets a value indicating the executor.
		public IAsyncSqlOperation Executor
		{
			get
			{
				return executor;
			}
		}

		// Gets a value indicating the debug program.
		public IDebugProgram DebugProgram
		{
			get
			{
				return debugProgram;
			}
		}

		// Gets a value indicating the name of the stack frame.
		public string Name
		{
			get
			{
				// StatementRange.Location.Y is zero-based, so one is added for the displayed line
				// number.
				return String.Format("{0} Line {1}", documentContext.Document, documentContext.StatementRange.Location.Y + 1);
			}
		}

		// Evaluates an experession.
        public string EvaluateExpression(string expression)
        {
            string result = null;
            object value = executor.GetValue(expression);

            // A null result is shown as the text NULL rather than an empty string.
            if (value != null)
            {
                result = value.ToString();
            }
            else
            {
                result = "NULL";
            }

            return result;
        }

        // Modifies a variable value.
        public bool ModifyVariable(string variable, string expression)
        {
            try
            {
                executor.SetValue(variable, expression);
            }
            catch (MessageException)
            {
                return false;
            }

            return true;
        }

        // Handles the Done event of the executor.
        private void Operation_Done(object sender, AsyncOperationEventArgs e)
        {
            // Removing the frame here is how finished nested executors leave the stack.
            debugProgram.CallStack.Remove(this);
            executor.Done -= operationHandler;
        }
	}
}

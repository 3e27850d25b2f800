/*
 * Wraps an existing async-operation event args, reusing its operation and parameter, and adds one
 * boolean flag that is set once in the constructor and read back through GetIsCompleted.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Devart.Shell;

namespace AsyncEventArgs
{
    internal class FlaggedOperationEventArgs : AsyncOperationEventArgs
    {
		private bool isCompleted;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public FlaggedOperationEventArgs(AsyncOperationEventArgs e, bool closeForm)
            : base(e.AsyncOperation, e.Parameter)
        {
            isCompleted = closeForm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool GetIsCompleted()
        {
            return isCompleted;
        }
    }	
}

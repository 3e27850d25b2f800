using System;
using System.Collections;
using System.Collections.Specialized;

namespace Microsoft.VisualStudio.Package {

    /// <summary>
    /// Holds current information about method signatures as we parse them.
    /// </summary>
    internal class CallInfo
    {
        internal int currentParameter;
        internal StringCollection names;
        internal ArrayList sourceLocations;
        public CallInfo() { }
    }

    /// <summary>
    /// Maintains a stack of method signature information as nested parens are encountered.
    /// </summary>
    internal class MethodCalls {

        /// <summary>
        /// The stack holds the enclosing calls; the innermost call lives only in call.
        /// </summary>
        Stack calls;
        CallInfo call;

        /// <summary>
        /// This first Push stores the initial null call on the stack, so popping past the outermost
        /// level leaves the current call null.
        /// </summary>
        public MethodCalls() {
            calls = new Stack();
            Push(new StringCollection(), new ArrayList());
        }

        public void Push(StringCollection names, ArrayList sourceLocations) {
            calls.Push(call);
            call = new CallInfo();
            call.names = names;
            call.sourceLocations = sourceLocations;
        }

        /// <summary>
        /// Parameters are counted from 0.
        /// </summary>
        public void NextParameter() {
            call.currentParameter++;
        }

        /// <summary>
        /// Pop on an empty stack is ignored.
        /// </summary>
        public void Pop() {
            if (calls.Count <= 0) return;
            call = (CallInfo)calls.Pop();
        }

        public CallInfo GetCurrentMethodCall() {
            return call;
        }
    }
}

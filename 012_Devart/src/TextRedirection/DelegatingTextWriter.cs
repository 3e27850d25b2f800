/*
 * Adapts TextWriter so that text written to it goes to caller-supplied delegates instead of a
 * stream: whole strings go to one callback with a flag, and single characters go to another.
 * Overloads not overridden here fall back to the base TextWriter, which reduces char-array writes
 * to repeated Write(char) calls.
 */
using System;

using System.Security.Permissions;

namespace TextRedirection
{
    internal class DelegatingTextWriter : System.IO.TextWriter
    {
        /// <summary>
        /// The Encoding property returns this unchanged; the writer never encodes bytes itself.
        /// </summary>
        private System.Text.Encoding encoding;
        private Action<string, bool> writeStringAction;
        private Action<char> writeCharAction;

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public DelegatingTextWriter(System.Text.Encoding encoding,
                                  Action<string, bool> writeStringAction,
                                  Action<char> writeCharAction
        )
        {
            this.encoding = encoding;
            this.writeStringAction = writeStringAction;
            this.writeCharAction = writeCharAction;
        }

        public override System.Text.Encoding Encoding
        {
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
            get { return encoding; }
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Write(string value)
        {
            // The flag is false on every call this class makes, including the newline sent by
            // WriteLine.
            writeStringAction(value, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void WriteLine()
        {
            // Uses the platform newline rather than the writer's NewLine property, so setting
            // NewLine does not change what this call sends.
            writeStringAction(System.Environment.NewLine, false);
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public override void Write(char value)
        {
            writeCharAction(value);
        }
    }
}

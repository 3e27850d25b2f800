/*
 * Adapts TextWriter output to two callbacks given at construction: string writes and line breaks
 * go to the string callback with a false flag, single characters go to the character callback, and
 * Encoding reports the given encoding.
 */
using System;
using System.Text;

namespace DelegatingWriters
{
    internal class DelegatingTextWriter : System.IO.TextWriter
    {
        public DelegatingTextWriter(System.Text.Encoding encoding, System.Action<string, bool> writeString, System.Action<char> writeChar)
        {
            this.encoding = encoding;
            this.writeString = writeString;
            this.writeChar = writeChar;
        }

        public override System.Text.Encoding Encoding
        {
            get
            {
                return encoding;
            }
        }

        public override void Write(string value)
        {
            writeString(value, false);
        }

        public override void WriteLine()
        {
            // The line break is passed as ordinary text, with the same false flag that
            // Write(string) uses.
            writeString(Environment.NewLine,        
            false);
        }

        public override void Write(char value)
        {
            writeChar(value);
        }
        
        private System.Text.Encoding encoding;

        private System.Action<string, bool> writeString;

        private System.Action<char> writeChar;
    }
}

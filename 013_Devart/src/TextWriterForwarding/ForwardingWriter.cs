/*
 * Wraps a replaceable TextWriter and forwards character-range writes to it, while EndWriting does
 * nothing.
 */
namespace TextWriterForwarding
{
    internal class ForwardingWriter : TextOutputBase
    {
        public System.IO.TextWriter GetInnerWriter()
        {
            return innerWriter;
        }

        public void SetInnerWriter(System.IO.TextWriter writer)
        {
            innerWriter = writer;
        }

        public void Write(char[] buffer, int index, int count)
        {
            // The inner writer is read again on each call, so SetInnerWriter must run before the
            // first write.
            GetInnerWriter().Write(buffer, index, count);
        }

        public void EndWriting()
        {
        }
        private System.IO.TextWriter innerWriter;
    }
}

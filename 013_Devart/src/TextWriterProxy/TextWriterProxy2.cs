/*
 * Forwards character-buffer writes to a TextWriter held in one field, set by SetInnerWriter and
 * read by GetInnerWriter; that writer must be set before Write, and EndWriting does nothing.
 */
using System.IO;

namespace TextWriterProxy
{
    internal class TextWriterProxy2 : TextWriterBase
    {
        private TextWriter innerWriter;

        public TextWriter GetInnerWriter()
        {
            return innerWriter;

        }

        public void SetInnerWriter(TextWriter writer)
        {
            this.innerWriter = writer;

        }

        public void Write(char[] buffer, int index, int count)
        {
            this.GetInnerWriter().Write(buffer, index, count);
        }

        public void EndWriting()
        {

        }

        public TextWriterProxy2()
        {

        }
    }
}

/*
 * Appends UTF-8 text to the end of a stream and exposes the resulting stream position.
 */
using System.IO;
using System.Text;

namespace Devart.SytaTor.Fragments
{
    class FragmentWriter : IFragmentWriter
    {
        private StreamWriter writer;

        public FragmentWriter(Stream stream)
        {
            writer = new StreamWriter(stream, Encoding.UTF8);
            // Moving to the end makes every Write add after the existing content instead of
            // overwriting it.
            stream.Position = stream.Length;
        }

        public long Position
        {
            get { return writer.BaseStream.Position; }
        }

        public void Write(string data)
        {
            writer.Write(data);
            // Flushing after each write keeps Position equal to the bytes actually written to the
            // stream.
            writer.Flush();
        }

        public void Close()
        {
            if (writer != null)
                writer.Close();
        }
    }
}

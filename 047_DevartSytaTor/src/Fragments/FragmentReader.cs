/*
 * Reads stored text fragments back from a UTF-8 stream by seeking to each fragment's offset before
 * reading.
 */
using System.IO;
using System.Text;

namespace Devart.SytaTor.Fragments
{
    class FragmentReader : IFragmentReader
    {
        private StreamReader reader;

        public FragmentReader(Stream stream)
        {
            reader = new StreamReader(stream, Encoding.UTF8);
        }

        public string Read(Fragment fragment)
        {
            reader.BaseStream.Position = fragment.Offset;
            // Moving the base stream alone would leave earlier buffered characters in the reader,
            // so they are discarded to make the read start at the new offset.
            reader.DiscardBufferedData();
            char[] data = new char[fragment.Length];
            reader.Read(data, 0, (int)fragment.Length);

            return new string(data);
        }

        public void Close()
        {
            if (reader != null)
                reader.Close();
        }
    }
}

/*
 * Splits a string into lines on "\n", "\r" or "\r\n". ReadLine returns each line without its
 * break, and returns null after the last line.
 */
using System;
using System.Runtime.CompilerServices;

namespace Devart.Shell.TextCompare {
    public class LineReader : IDisposable {
        private string buffer;
        private int position;
        private int length;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public LineReader(string text) {
            buffer = text;
            length = text.Length;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public string ReadLine() {
            // An empty text, or a text ending in a line break, yields one extra empty line at the
            // end. position then moves past length, so the next call returns null. Examples: "a\n"
            // gives "a", "", null; "a" gives "a", null; "" gives "", null.
            if (position == length) {
                if (length == 0 || buffer[length - 1] == '\n' || buffer[length - 1] == '\r') {
                    ++position;
                    return String.Empty;
                }
            }

            if (position >= length) {
                return null;
            }

            var startIndex = position;
            var newLineControlSymbolsNumber = 0;

            for (; position < length; position++) {
                if (buffer[position] == '\n') {
                    ++newLineControlSymbolsNumber;
                    break;
                }

                if (buffer[position] == '\r') {
                    // "\r\n" is skipped as one two-character break, and a lone "\r" as a
                    // one-character break.
                    if (position < length - 1 && buffer[position + 1] == '\n') {
                        newLineControlSymbolsNumber = 2;
                        break;
                    }

                    ++newLineControlSymbolsNumber;
                    break;
                }
            }

            var textLine = buffer.Substring(startIndex, position - startIndex);
            position += newLineControlSymbolsNumber;

            return textLine;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Dispose() {
            buffer = null;
        }
    }
}

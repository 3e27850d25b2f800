/*
 * Adapts a Visual Studio IVsTextLines buffer to the program's string-list and text-export
 * interfaces, with read access only. Line count, line text, whole text, line lengths, offsets and
 * fragments are each read live from the wrapped buffer on every call, so edits made in the editor
 * show up at once. Members that write, search, load or save do nothing and report false, -1 or
 * null. The buffer is set in the constructor and cleared by Dispose, so members that read it must
 * not be called after disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell.Interop;

using Devart.Shell.Core;
using Devart.Shell.LanguageService;
using IVsCompoundAction = Microsoft.VisualStudio.TextManager.Interop.IVsCompoundAction;
using IStream = System.IO.Stream;
using IStringList = Devart.Shell.LanguageService.IStringList;

namespace Devart.Shell.Vs
{
    using Devart.Shell.Vs.Text;

    public class StringList : IStringListEx, VelneNo.Editor.TextSource.ITextExport, IDisposable
    {
        #region Fields

        /// <summary>
        /// The only state; it is shared by every reading member and is null after Dispose.
        /// </summary>
        private IVsTextLines lines;

        #endregion // Fields

        #region Constructors/Destructors

        public StringList(IVsTextLines textLines)
        {
            lines = textLines;
        }

        /// <summary>
        /// Runs the same Dispose, which only drops the reference and does not release the buffer
        /// itself.
        /// </summary>
        ~StringList()
        {
            Dispose();
        }

        #endregion // Constructors/Destructors

        #region Methods: IEnumerable Members

        /// <summary>
        /// Enumeration is not supported and both enumerators return null; lines can be read by
        /// index through Count and the indexer instead.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return null;
        }

        IEnumerator<string> IEnumerable<string>.GetEnumerator()
        {
            return null;
        }

        #endregion // Methods: IEnumerable Members

        #region Methods: ICollection Members

        /// <summary>
        /// Queried from the buffer on each access rather than cached, so it follows edits; the
        /// HRESULT is not checked.
        /// </summary>
        public int Count
        {
            get
            {
                int i = 0;
                lines.GetLineCount(out i);
                return i;
            }
        }

        public bool IsSynchronized
        {
            get { return true; }
        }

        public object SyncRoot
        {
            get { return null; }
        }

        public void CopyTo(string[] s, int index)
        {
        }

        #endregion // Methods: ICollection Members

        #region Methods: IList Members

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(string item)
        {
            return false;
        }

        public bool Contains(string s)
        {
            return false;
        }

        public void Clear()
        {
        }

        public void Add(string item)
        {
        }

        public void RemoveAt(int index)
        {
        }

        public void Insert(int index, string s)
        {
        }

        public int IndexOf(string s)
        {
            return -1;
        }

        /// <summary>
        /// Reads in two steps: first the line's length, then the text from column 0 to that length
        /// on the same line. For example, a line "abc" gives count 3 and then GetLineText(i, 0, i,
        /// 3) returns "abc". If the length call fails, the empty string is returned.
        /// </summary>
        public string this[int index]
        {
            get
            {
                int hr;
                int count = 0;
                string s = string.Empty;
                hr = lines.GetLengthOfLine(index, out count);
                if (hr == VSConstants.S_OK)
                {
                    hr = lines.GetLineText(index, 0, index, count, out s);
                }
                return s;
            }
            // Assignments are ignored; the buffer cannot be changed through this class.
            set
            {

            }
        }

        #endregion // Methods: IList Members

        #region Methods: IStringList Members

        /// <summary>
        /// Only works when the buffer also implements IVsTextStream; otherwise, or if GetSize
        /// fails, the empty string is returned.
        /// </summary>
        public string Text
        {
            get
            {
                string s = string.Empty;
                IVsTextStream stream = lines as IVsTextStream;
                if (stream != null)
				{
                    int hr;
					int size;
					hr = stream.GetSize(out size);
					if (hr == VSConstants.S_OK)
					{
                        // Size counts UTF-16 chars, so the buffer holds size chars plus one
                        // terminator, at 2 bytes each; for size 10 this is 22 bytes, with the
                        // terminator at byte offset 20.
                        IntPtr ptr = Marshal.AllocHGlobal((size + 1) * 2);
                        try
                        {
                            if (ptr != IntPtr.Zero)
                            {
                                hr = stream.GetStream(0, size, ptr);
                                if (hr == VSConstants.S_OK)
                                {
                                    // Reads until a zero char rather than using size, so the
                                    // result ends at the first embedded zero char of the buffer
                                    // text; a terminator is written at index size.
                                    Marshal.WriteInt16(ptr, size * 2, 0);
                                    s = Marshal.PtrToStringUni(ptr);
                                }
                            }
                        }
                        finally
                        {
                            // Runs whether or not GetStream succeeded, so the block is released on
                            // every path after allocation.
                            Marshal.FreeHGlobal(ptr);
                        }
					}
				}
                return s;
            }
            set
            {

            }
        }

        /// <summary>
        /// Always reports the environment's newline, whatever breaks the buffer actually holds; the
        /// setter ignores its value.
        /// </summary>
        public string LineTerminator
        {
            get { return Environment.NewLine; }
            set
            {

            }
        }
        #endregion // Methods: IStringList Members

        #region Methods: IStringListEx Members

        /// <summary>
        /// Uses the IVsTextBuffer view of the same object; the HRESULT is ignored, so the caller
        /// cannot tell a failed call from a real length.
        /// </summary>
        public int GetLineLength(int line)
        {
            IVsTextBuffer textBuffer = lines;
            int res;
            textBuffer.GetLengthOfLine(line, out res);
            return res;
        }

        public bool IsEmpty
        {
            get { return this.Count == 0; }
        }

        /// <summary>
        /// Point.Y is the zero-based line and Point.X the column; the result is the character
        /// offset from the start of the buffer, so Y=2, X=4 gives the offset of column 4 on the
        /// third line.
        /// </summary>
        public int GetOffset(Point position)
        {
            IVsTextBuffer textBuffer = lines;
            int res;
            textBuffer.GetPositionOfLineIndex(position.Y, position.X, out res);
            return res;
        }

        #endregion // Methods: IStringListEx Members

        #region Methods: IStringReadWrite Members

        public bool LoadFile(string fileName)
        {
            return false;
        }

        public bool LoadFile(string fileName, Encoding encoding)
        {
            return false;
        }

        public bool LoadStream(System.IO.TextReader reader)
        {
            return false;
        }

        public bool LoadStream(IStream stream)
        {
            return false;
        }

        public bool LoadStream(IStream stream, Encoding encoding)
        {
            return false;
        }

        public bool SaveFile(string fileName)
        {
            return false;
        }

        public bool SaveFile(string fileName, Encoding encoding)
        {
            return false;
        }

        public bool SaveStream(System.IO.TextWriter writer)
        {
            return false;
        }

        public bool SaveStream(IStream stream)
        {
            return false;
        }

        public bool SaveStream(IStream stream, Encoding encoding)
        {
            return false;
        }

        #endregion // Methods: IStringReadWrite Members

        #region Methods: IDisposable Members

        /// <summary>
        /// Only clears the reference, so repeated calls do nothing more.
        /// </summary>
        public void Dispose()
        {
            lines = null;
        }

        #endregion // Methods: IDisposable Members

        #region Methods: IStringListEx Members

        public bool SaveFile(string fileName, VelneNo.Editor.TextSource.IStringExport exporter)
        {
            return false;
        }

        public bool SaveFile(string fileName, VelneNo.Editor.TextSource.IStringExport exporter, Encoding encoding)
        {
            return false;
        }

        public bool SaveStream(IStream stream, VelneNo.Editor.TextSource.IStringExport exporter)
        {
            return false;
        }

        public bool SaveStream(IStream stream, VelneNo.Editor.TextSource.IStringExport exporter, Encoding encoding)
        {
            return false;
        }

        public bool SaveStream(System.IO.TextWriter writer, VelneNo.Editor.TextSource.IStringExport exporter)
        {
            return false;
        }

        #endregion

        #region ITextReadWrite Members

        /// <summary>
        /// Total character count of the buffer from GetSize; the HRESULT is not checked.
        /// </summary>
        public int TextLength
        {
            get
            { int r;
              lines.GetSize(out r);
              return r;
            }
        }

        #endregion

        #region ITextExport Members

        /// <summary>
        /// The line argument is not used, and every line reports the same break as LineTerminator.
        /// </summary>
        public string GetLineBreak(int line)
        {
            return Environment.NewLine;
        }

        /// <summary>
        /// Start and end are (column X, line Y) pairs, as in GetOffset.
        /// </summary>
        public string GetTextFragment(Point start, Point end)
        {
            int hr;
            IntPtr intPtr = (IntPtr)0;
            int bufferSize = 0;
            // First call passes a null pointer so the buffer only writes the needed length into
            // bufferSize.
            hr = lines.CopyLineText(start.Y, start.X, end.Y, end.X, intPtr, ref bufferSize);
            // The block is sized from that length in chars; the second call then copies the text
            // into it.
            intPtr = Marshal.AllocHGlobal(bufferSize * sizeof(char));
            hr = lines.CopyLineText(start.Y, start.X, end.Y, end.X, intPtr, ref bufferSize);
            // Reads exactly bufferSize chars, so the result does not depend on a terminator being
            // present.
            string returnVal = Marshal.PtrToStringAuto(intPtr, bufferSize);
            Marshal.FreeHGlobal(intPtr);
            return returnVal;
        }

        #endregion
    }
}

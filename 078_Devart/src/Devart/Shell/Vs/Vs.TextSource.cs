/*
 * Exposes a Visual Studio IVsTextLines buffer through IStringList for reading. Count, the indexer
 * and Text query the buffer on every access, so they follow edits. Most other members are stubs
 * that return fixed values such as false, -1 or null, or throw NotSupportedException, and the
 * setters ignore their values. Dispose only drops the buffer reference, and the finalizer calls
 * it.
 */
using System;
using System.Runtime.InteropServices;
using System.Drawing;
using System.IO;
using System.Text;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.Shell.Interop;
using Devart.Shell.Interfaces;
using VelneNo.Syntax;
using VelneNo.Editor.TextSource;
using System.Collections.Generic;

namespace Devart.Shell.Vs
{
  public class StringList: IStringList
  {
    /// <summary>
    /// The buffer every read goes to; Dispose sets it to null.
    /// </summary>
    private IVsTextLines textLines;

    public StringList(IVsTextLines textLines)
    {
      this.textLines = textLines;
    }

    /// <summary>
    /// Runs Dispose, which only clears the field.
    /// </summary>
    ~StringList()
    {
      Dispose();
    }

    #region ICollection Members

    /// <summary>
    /// Both enumerator members return null; walk the lines with Count and the indexer instead.
    /// </summary>
    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return null;
    }

    IEnumerator<string> IEnumerable<string>.GetEnumerator()
    {
      return null;
    }

    public int Count
    {
      // Reads the buffer's current line count on each access.
      get
      {
        int line = 0;
        textLines.GetLineCount(out line);
        return line;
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

    #endregion

    #region IList Members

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

    public string this[int index]
    {
      get
      {
        int result;
        int len = 0;
        string line = string.Empty;

        // The call returns an HRESULT where 0 means success. Only then is the text fetched from
        // column 0 to the line's length on that same line; otherwise the empty string is returned.
        result = textLines.GetLengthOfLine(index, out len);

        if (result == 0)
          result = textLines.GetLineText(index, 0, index, len, out line);

        return line;
      }
      set
      {
      }
    }

    #endregion

    #region IStringList Members

    public IList<int> DifferentLineBreaks
    {
      get { return null; }
    }

    public string Text
    {
      get
      {
        string text = string.Empty;

        // Whole-text reads need the IVsTextStream view of the buffer; without it, or if a call
        // fails, the result is empty.
        IVsTextStream stream = textLines as IVsTextStream;
        if (stream != null)
        {
          int res = stream.GetSize(out int size);

          if (res == 0)
          {
            // size counts UTF-16 characters, so the block takes 2 bytes per character plus 2 for a
            // terminator; e.g. 10 characters take 22 bytes.
            IntPtr ptr = Marshal.AllocHGlobal((size + 1) * 2); //Unicode
            try
            {
              if (ptr != IntPtr.Zero)
              {
                // Writes the terminator right after the copied text so PtrToStringUni stops there.
                Marshal.WriteInt16(ptr, size * 2, 0);
                res = stream.GetStream(0, size, ptr); //Unicode
                if (res == 0)
                  text = Marshal.PtrToStringUni(ptr); //Unicode
              }
            }
            finally
            {
              // Frees the block in finally, so it is released even if GetStream throws.
              Marshal.FreeHGlobal(ptr);
            }
          }
        }

        return text;
      }

      set
      {
      }
    }

    public string LineTerminator
    {
      // Always reports CRLF whatever the buffer holds; the setter ignores its value.
      get { return "\r\n"; }
      set { }
    }

    public int GetLineLength(int line)
    {
      throw new NotSupportedException();
    }

    public bool IsEmpty
    {
      get { throw new NotSupportedException(); }
    }

    public int CalculateAbsoluteOffset(Point position)
    {
      throw new NotSupportedException();
    }

    public bool LoadFile(string fileName)
    {
      return false;
    }

    public bool LoadFile(string fileName, Encoding encoding)
    {
      return false;
    }

    public bool LoadStream(TextReader reader)
    {
      return false;
    }

    public bool LoadStream(Stream stream)
    {
      return false;
    }

    public bool LoadStream(Stream stream, Encoding encoding)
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

    public bool SaveStream(TextWriter writer)
    {
      return false;
    }

    public bool SaveStream(Stream stream)
    {
      return false;
    }

    public bool SaveStream(Stream stream, Encoding encoding)
    {
      return false;
    }

    #endregion

    #region IDisposable Members

    /// <summary>
    /// Only drops the reference, so any later read through this object meets a null buffer.
    /// </summary>
    public void Dispose()
    {
      textLines = null;
    }

    #endregion

    #region ITextExport Members

    public bool SaveFile(string fileName, IStringExport exporter)
    {
      return false;
    }

    public bool SaveFile(string fileName, IStringExport exporter, Encoding encoding)
    {
      return false;
    }

    public bool SaveStream(Stream stream, IStringExport exporter)
    {
      return false;
    }

    public bool SaveStream(Stream stream, IStringExport exporter, Encoding encoding)
    {
      return false;
    }

    public bool SaveStream(TextWriter writer, IStringExport exporter)
    {
      return false;
    }
    #endregion
  }
}

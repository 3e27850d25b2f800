/*
 * Adapts a Visual Studio IVsTextLines buffer to the editor's string-list and text-export
 * interfaces. Every read goes straight to the wrapped buffer when it is called, and nothing is
 * cached. Line text, lengths, offsets and fragments come from IVsTextLines, while the whole text
 * is copied out through IVsTextStream into unmanaged memory. Members that would change, load or
 * save text do nothing and return false, -1 or an empty result. Dispose, which the finalizer also
 * calls, only clears the buffer reference, so no read member should be used after disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;
using Devart.Shell.LanguageService;

namespace Devart.Shell.Vs
{
	public class StringList: Devart.Shell.LanguageService.IStringListEx, VelneNo.Editor.TextSource.ITextExport, IDisposable
	{
		/// <summary>
		/// The wrapped buffer, shared by every read member and set to null by Dispose.
		/// </summary>
		private IVsTextLines fTextLines;

		public StringList(IVsTextLines textLines)
		{
			fTextLines = textLines;
		}

		~StringList()
		{
			this.Dispose();
		}

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return null;
		}

		#endregion

		#region IEnumerable<string> Members

		IEnumerator<string> IEnumerable<string>.GetEnumerator()
		{
			return null;
		}

		#endregion

		#region ICollection Members

		public int Count
		{
			get 
			{
				int res;
				// The line count comes from the out parameter, and the returned status is not
				// checked.
				int result = fTextLines.GetLineCount(out res);
				return res; 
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

		public void CopyTo( string[] s, int index)
		{
		}

		#endregion

		#region ICollection Members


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

		public int IndexOf( string s)
		{
			return -1;
		}

		public string this[int index]
		{
			get 
			{
				int len;
				string sval = string.Empty;
				
				// The text is read only when the line's length is found, so a failed lookup gives
				// an empty string.
				if (fTextLines.GetLengthOfLine( index, out len) == VSConstants.S_OK)
				{
					// Start and end are both on the same line, from column 0 to its length.
					fTextLines.GetLineText(index, 0, index, len, out sval);
				}

				return sval; 
			}
			set 
			{
			}
		}

		public string Text
		{
			get
			{
				string resultString = string.Empty;
				IVsTextStream textStream = fTextLines as IVsTextStream;
				int size;

				if ( textStream != null && textStream.GetSize(out size) == VSConstants.S_OK)
				{
					// Allocates space for size UTF-16 characters plus one terminator. For example,
					// size 10 gives 22 bytes.
					IntPtr textBuffer = Marshal.AllocHGlobal((size + 1) * 2);
					try
					{
						// If the buffer is not an IVsTextStream, or either call fails, the
						// property returns an empty string.
						if (textBuffer != IntPtr.Zero && textStream.GetStream(0, size, textBuffer) == VSConstants.S_OK)
						{
							// Reads up to the first NUL; a terminator is written at index size.
							Marshal.WriteInt16(textBuffer, size * 2, 0);
							resultString = Marshal.PtrToStringUni( textBuffer);
						}
					}
					finally
					{
						// Runs even when GetStream fails, so the unmanaged block is always freed.
						Marshal.FreeHGlobal( textBuffer);
					}
				}

				return resultString;
			}
			set
			{
			}
		}

		public string LineTerminator
		{
			get
			{
				// The value is always the platform newline, and the setter ignores whatever it is
				// given.
				return Environment.NewLine;
			}
			set{}
		}
		public int GetLineLength(int line)
		{
			int len;
			int res;
			res = fTextLines.GetLengthOfLine( line, out len);
			return len;
		}
		public bool IsEmpty
		{
			get
			{
				return this.Count == 0;
			}
		}

		public int GetOffset(System.Drawing.Point position)
		{
			int res;
			// Y is taken as the line and X as the column index, and the result is the character
			// offset from the start of the buffer.
			fTextLines.GetPositionOfLineIndex(position.Y, position.X, out res);
			return res;
		}

		public bool LoadFile(string fileName)
		{
			return false;
		}

		public bool LoadFile(string fileName, System.Text.Encoding encoding)
		{
			return false;
		}

		public bool LoadStream(System.IO.TextReader reader)
		{
			return false;
		}

		public bool LoadStream(System.IO.Stream stream)
		{
			return false;
		}

		public bool LoadStream(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			return false;
		}

		public bool SaveFile(string fileName)
		{
			return false;
		}

		public bool SaveFile(string fileName, System.Text.Encoding encoding)
		{
			return false;
		}

		public bool SaveStream(System.IO.TextWriter writer)
		{
			return false;
		}

		public bool SaveStream(System.IO.Stream stream)
		{
			return false;
		}

		public bool SaveStream(System.IO.Stream stream, System.Text.Encoding encoding)
		{
			return false;
		}

		public void Dispose()
		{
			fTextLines = null;
		}
		#endregion

		#region ITextExport Members

		public bool SaveFile( string fileName, VelneNo.Editor.TextSource.IStringExport exporter)
		{
			return false;
		}

		public bool SaveFile( string fileName, VelneNo.Editor.TextSource.IStringExport exporter, System.Text.Encoding encoding)
		{
			return false;
		}

		public bool SaveStream( System.IO.Stream stream, VelneNo.Editor.TextSource.IStringExport exporter)
		{
			return false;
		}

		public bool SaveStream( System.IO.Stream stream, VelneNo.Editor.TextSource.IStringExport exporter, System.Text.Encoding encoding)
		{
			return false;
		}

		public bool SaveStream( System.IO.TextWriter writer, VelneNo.Editor.TextSource.IStringExport exporter)
		{
			return false;
		}

		public int TextLength
		{
			get 
			{
				int len;
				// The length is the character count of the whole buffer, taken from the out value.
				int res = fTextLines.GetSize(out len);
				return len; 
			}
		}

		public string GetLineBreak(int line)
		{
			// The line argument is ignored, so every line reports the same break.
			return Environment.NewLine;
		}

		public string GetTextFragment(System.Drawing.Point start, System.Drawing.Point end)
		{
			string res;
			int charLen = 0;
			int wcharLen;
			IntPtr source;
			// The first call passes no buffer and only fills charLen with the fragment's length in
			// characters.
			fTextLines.CopyLineText(start.Y, start.X, end.Y, end.X, IntPtr.Zero, ref charLen);
			// Two bytes are needed per UTF-16 character.
			wcharLen = charLen * 2;
			source = Marshal.AllocHGlobal(wcharLen);
			fTextLines.CopyLineText(start.Y, start.X, end.Y, end.X, source, ref charLen);
			// Reads exactly charLen characters from the second copy, so no terminator is needed.
			res = Marshal.PtrToStringAuto(source, charLen);
			Marshal.FreeHGlobal(source);
			return res;
		}

		#endregion
	}
}

/*
 * Presents a Visual Studio text buffer (IVsTextLines) as a line-indexed string list for the
 * editor's text-source interfaces. Line counts, line text, whole-buffer text, sizes and offsets
 * are read from the buffer on each call, with nothing cached. The write, load and save members
 * return without touching the buffer, so the list acts as a read-only view. Dispose and the
 * finalizer only drop the buffer reference, so the members that read the buffer must be called
 * before disposal.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.TextManager.Interop;

using VelneNo.Editor.TextSource;

using Devart.Shell;
using Devart.Shell.LanguageService;

using System.Drawing;
using System.Runtime.InteropServices;

namespace Devart.Shell.Vs
{
	public class StringList : IStringListEx, ITextExport, IDisposable
	{
		/// <summary>
		/// The buffer every read goes through. The constructor sets it and Dispose clears it.
		/// </summary>
		private IVsTextLines textLines;

		public StringList(IVsTextLines textLines)
		{
			this.textLines = textLines;
		}
		~StringList()
		{
			Dispose();
		}

		#region IEnumerable Members

		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return null;
		}

		System.Collections.Generic.IEnumerator<string> System.Collections.Generic.IEnumerable<string>.GetEnumerator()
		{
			return null;
		}

		#endregion

		#region ICollection Members

		public int Count
		{
			get
			{
				int n = 0;
				// The returned status is not checked, so the count is whatever the buffer writes
				// to n.
				textLines.GetLineCount(out n);
				return n;
			}
		}

		public bool IsSynchronized
		{
			get
			{
				return true;
			}
		}

		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public void CopyTo(string[] s, int index)
		{
		}

		#endregion

		#region ICollection<string> Members

		public bool IsReadOnly
		{
			get
			{
				return false;
			}
		}

		public bool Remove(string item)
		{
			return false;
		}

		#endregion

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

		#region IList Members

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
				int nRes;
				int nLen = 0;
				string s = string.Empty;
				nRes = textLines.GetLengthOfLine(index, out nLen);
				if(nRes == VSConstants.S_OK)
					nRes = textLines.GetLineText(index, 0, index, nLen, out s);
				return s;
			}
			set
			{
			}
		}

		#endregion

		public string Text
		{
			get
			{
				string Res = string.Empty;
				// Reading the whole buffer needs the IVsTextStream interface, and a buffer without
				// it yields an empty string.
				IVsTextStream ts = textLines as IVsTextStream;
				if(ts != null)
				{
					int nRes, nLen;
					nRes = ts.GetSize(out nLen);
					if(nRes == VSConstants.S_OK)
					{
						// Reserves room for nLen UTF-16 chars plus one terminator, so nLen 10
						// allocates 22 bytes.
						IntPtr ip = Marshal.AllocHGlobal((nLen+1)*2);
						try
						{
							if(ip != IntPtr.Zero)
							{
								nRes = ts.GetStream(0, nLen, ip);
								if(nRes == VSConstants.S_OK)
								{
									// Writes a zero char right after the copied text, at byte
									// offset nLen*2 (20 for nLen 10). PtrToStringUni reads up to a
									// terminator, so it stops exactly at the end of the stream.
									Marshal.WriteInt16(ip, nLen * 2, 0);
									Res = Marshal.PtrToStringUni(ip);
								}
							}
						}
						finally
						{
							// Freed in finally so the block is released even if GetStream or the
							// conversion throws.
							Marshal.FreeHGlobal(ip);
						}
					}
				}
				return Res;
			}
			set
			{
			}
		}

		public string LineTerminator
		{
			get
			{
				return Environment.NewLine;
			}
			set
			{
			}
		}

		public int GetLineLength(int line)
		{
			int nLen = 0;
			textLines.GetLengthOfLine(line, out nLen);
			return nLen;
		}

		public bool IsEmpty
		{
			get { return Count == 0; }
		}

		/// <summary>
		/// The buffer converts the position (column X, line Y) into a character offset from the
		/// start of the text.
		/// </summary>
		public int GetOffset(Point position)
		{
			int n = 0;
			textLines.GetPositionOfLineIndex(position.Y, position.X, out n);
			return n;
		}

		public bool LoadFile(string fileName) { return false; }
		public bool LoadFile(string fileName, Encoding encoding) { return false; }
		public bool LoadStream(TextReader reader) { return false; }
		public bool LoadStream(Stream stream) { return false; }
		public bool LoadStream(Stream stream, Encoding encoding) { return false; }
		public bool SaveFile(string fileName) { return false; }
		public bool SaveFile(string fileName, Encoding encoding) { return false; }
		public bool SaveStream(TextWriter writer) { return false; }
		public bool SaveStream(Stream stream) { return false; }
		public bool SaveStream(Stream stream, Encoding encoding) { return false; }

		#region IDisposable Members

		public void Dispose()
		{
			textLines = null;
		}

		#endregion

		#region ITextExport Members


		public bool SaveFile(string fileName, IStringExport exporter) { return false; }

		public bool SaveFile(string fileName, IStringExport exporter, System.Text.Encoding encoding) { return false; }

		public bool SaveStream(Stream stream, IStringExport exporter) { return false; }

		public bool SaveStream(Stream stream, IStringExport exporter, System.Text.Encoding encoding) { return false; }

		public bool SaveStream(TextWriter writer, IStringExport exporter) { return false; }

		#endregion

		#region ILineCollection Members


		public int TextLength
		{
			get {
				int n;
				// The status is not checked, so the length is whatever the buffer reports in n.
				textLines.GetSize(out n);
				return n;
			}
		}

		public string GetLineBreak(int line) { return Environment.NewLine; }

		public string GetTextFragment(Point start, Point end)
		{
			int n = 0;
			IVsTextBuffer buf = textLines;
			// The first call passes a null pointer to learn the required char count in n. The
			// second call copies into a block of n*2 bytes.
			buf.CopyLineText(start.Y, start.X, end.Y, end.X, IntPtr.Zero, ref n);
			IntPtr ip = Marshal.AllocHGlobal(n * 2);
			buf.CopyLineText(start.Y, start.X, end.Y, end.X, ip, ref n);
			// Reads exactly n chars from the block, so no terminator is needed.
			string s = Marshal.PtrToStringAuto(ip, n);
			Marshal.FreeHGlobal(ip);
			return s;
		}

		#endregion
	}
}

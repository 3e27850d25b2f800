/*
 * Keeps a document as an ArrayList of strings, one per line, without terminators. Text comes in
 * and goes out through files, streams or reader/writer objects. The file methods catch exceptions,
 * report them and return false. The stream methods let exceptions through and dispose the caller's
 * stream along with the reader or writer. GetText and SetText convert to and from one string,
 * joining lines with NewLine.
 */
using System;
using System.Collections;
using System.IO;
using System.Text;

namespace VelneNo.Syntax
{
	internal partial class LineList : ArrayList, ISearchTarget, ICollection, IEnumerable, ICaretTracker, IEditorDocument
	{
		private string newLine = "\r\n";

		public LineList()
		{
		}

		/// <summary>
		/// Reads until ReadLine returns null, storing each line without its terminator.
		/// </summary>
		public LineList(TextReader reader)
		{
			string line;
			while ((line = reader.ReadLine()) != null)
				Add(line);
		}

		public bool LoadFile(string fileName)
		{
			return LoadFileWithEncoding(fileName, null);
		}

		public bool LoadFileWithEncoding(string fileName, Encoding encoding)
		{
			bool result = true;
			try
			{
				// FileShare.ReadWrite lets the file open even while another process has it open
				// for writing.
				using (Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
				using (StreamReader reader = encoding != null ? new StreamReader(stream, encoding) : new StreamReader(stream))
				{
					ReadFrom(reader);
				}
			}
			catch (Exception ex)
			{
				Common.ErrorLog.Report(ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Clearing first makes this a replace. ReadLine splits on \r, \n or \r\n, so mixed endings
		/// all become line breaks, and a final terminator does not add an empty last line.
		/// </summary>
		public bool ReadFrom(TextReader reader)
		{
			Clear();
			string line;
			while ((line = reader.ReadLine()) != null)
				Add(line);
			return true;
		}

		public bool LoadStream(Stream stream)
		{
			return LoadStreamWithEncoding(stream, null);
		}

		public bool LoadStreamWithEncoding(Stream stream, Encoding encoding)
		{
			// Disposing the StreamReader also closes the stream that was passed in.
			using (TextReader reader = encoding != null ? new StreamReader(stream, encoding) : new StreamReader(stream))
			{
				return ReadFrom(reader);
			}
		}

		public bool SaveFile(string fileName)
		{
			return SaveFileWithEncoding(fileName, null);
		}

		public bool SaveFileWithEncoding(string fileName, Encoding encoding)
		{
			bool result = true;
			try
			{
				// FileMode.Create truncates an existing file before the lines are written.
				using (Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite))
				using (StreamWriter writer = encoding != null ? new StreamWriter(stream, encoding) : new StreamWriter(stream))
				{
					WriteTo(writer);
				}
			}
			catch (Exception ex)
			{
				Common.ErrorLog.Report(ex);
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Every line, including the last, ends with the writer's own NewLine, not this list's
		/// NewLine property.
		/// </summary>
		public bool WriteTo(TextWriter writer)
		{
			foreach (string line in this)
				writer.WriteLine(line);
			return true;
		}

		public bool SaveStream(Stream stream)
		{
			return SaveStreamWithEncoding(stream, null);
		}

		public bool SaveStreamWithEncoding(Stream stream, Encoding encoding)
		{
			using (TextWriter writer = encoding != null ? new StreamWriter(stream, encoding) : new StreamWriter(stream))
			{
				return WriteTo(writer);
			}
		}

		public string GetLine(int index)
		{
			return (string)base[index];
		}

		/// <summary>
		/// Appends the separator after each line, then trims the last one; lines "a","b" give
		/// "a\r\nb\r\n" and then "a\r\nb". An empty list gives "". A null separator appends nothing
		/// and skips the trim.
		/// </summary>
		public virtual string GetText()
		{
			StringBuilder sb = new StringBuilder();
			foreach (string line in this)
				sb.Append(line + newLine);
			if (Count > 0 && newLine != null)
				sb.Length -= newLine.Length;
			return sb.ToString();
		}

		/// <summary>
		/// Null or empty text leaves the list empty, and "a\n" gives the single line "a".
		/// </summary>
		public virtual void SetText(string text)
		{
			Clear();
			if (!string.IsNullOrEmpty(text))
			{
				StringReader reader = new StringReader(text);
				string line;
				while ((line = reader.ReadLine()) != null)
					Add(line);
			}
		}

		public string NewLine
		{
			get { return newLine; }
			set { newLine = value; }
		}
	}
}

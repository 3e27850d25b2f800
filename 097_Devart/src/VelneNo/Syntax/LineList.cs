/*
 * Stores text as an ArrayList of line strings without terminators and moves it to and from files,
 * streams, readers and a single string. Reading splits lines with ReadLine, writing uses
 * WriteLine, and GetText joins lines with the configurable newLine field. File methods report
 * errors through ErrorReporter and return false, while the stream and reader methods let
 * exceptions propagate.
 */
using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Text;
using VelneNo.Common;

namespace VelneNo.Syntax
{
	[DefaultMember("Item")]
	internal class LineList : ArrayList, ILineSource, ICollection, IEnumerable, IDocumentStyle, IDocumentMarkup
	{
		/// <summary>
		/// Used only by GetText; SaveToWriter ends lines with the writer's own NewLine instead.
		/// </summary>
		private string newLine = "\r\n";

		public LineList()
		{
		}

		public LineList(TextReader reader)
		{
			string item;
			while ((item = reader.ReadLine()) != null)
			{
				this.Add(item);
			}
		}

		public bool LoadFile(string fileName)
		{
			return this.LoadFileWithEncoding(fileName, null);
		}

		public bool LoadFileWithEncoding(string fileName, Encoding enc)
		{
			bool result = true;
			try
			{
				// FileShare.ReadWrite lets the file open even while other handles have it open for
				// writing.
				Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
				try
				{
					// Without an encoding, StreamReader detects a byte order mark and otherwise
					// reads UTF-8.
					StreamReader reader = (enc != null) ? new StreamReader(stream, enc) : new StreamReader(stream);
					try
					{
						this.LoadFromReader(reader);
					}
					finally
					{
						reader.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.Report(ex);
				result = false;
			}
			return result;
		}

		public bool LoadFromReader(TextReader reader)
		{
			// Loading replaces the existing content rather than appending to it.
			this.Clear();
			string item;
			while ((item = reader.ReadLine()) != null)
			{
				this.Add(item);
			}
			return true;
		}

		public bool LoadFromStream(Stream stream)
		{
			return this.LoadFromStreamWithEncoding(stream, null);
		}

		public bool LoadFromStreamWithEncoding(Stream stream, Encoding enc)
		{
			// Closing this reader also closes the caller's stream.
			TextReader reader = (enc != null) ? new StreamReader(stream, enc) : new StreamReader(stream);
			bool result;
			try
			{
				result = this.LoadFromReader(reader);
			}
			finally
			{
				reader.Close();
			}
			return result;
		}

		public bool SaveFile(string fileName)
		{
			return this.SaveFileWithEncoding(fileName, null);
		}

		public bool SaveFileWithEncoding(string fileName, Encoding enc)
		{
			bool result = true;
			try
			{
				// FileMode.Create truncates an existing file.
				Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.ReadWrite);
				try
				{
					StreamWriter writer = (enc != null) ? new StreamWriter(stream, enc) : new StreamWriter(stream);
					try
					{
						this.SaveToWriter(writer);
					}
					finally
					{
						writer.Close();
					}
				}
				finally
				{
					stream.Close();
				}
			}
			catch (Exception ex)
			{
				ErrorReporter.Report(ex);
				result = false;
			}
			return result;
		}

		public bool SaveToWriter(TextWriter writer)
		{
			foreach (string value in this)
			{
				writer.WriteLine(value);
			}
			return true;
		}

		public bool SaveToStream(Stream stream)
		{
			return this.SaveToStreamWithEncoding(stream, null);
		}

		public bool SaveToStreamWithEncoding(Stream stream, Encoding enc)
		{
			TextWriter writer = (enc != null) ? new StreamWriter(stream, enc) : new StreamWriter(stream);
			bool result;
			try
			{
				result = this.SaveToWriter(writer);
			}
			finally
			{
				writer.Close();
			}
			return result;
		}

		public string GetLine(int line)
		{
			return (string)base[line];
		}

		public virtual string GetText()
		{
			StringBuilder text = new StringBuilder();
			foreach (string text2 in this)
			{
				text.Append(text2 + this.newLine);
			}
			// Removes the separator appended after the last line: [a, b] with \r\n builds
			// a\r\nb\r\n and returns a\r\nb. An empty list returns an empty string.
			int length = (this.newLine != null) ? this.newLine.Length : 0;
			if (this.Count > 0 && text.Length >= length)
			{
				text.Remove(text.Length - length, length);
			}
			return text.ToString();
		}

		public virtual void SetText(string value)
		{
			this.Clear();
			// ReadLine drops a trailing terminator, so a\r\nb\r\n becomes two lines, and GetText
			// then returns the text without the final \r\n.
			if (value != null && value != string.Empty)
			{
				StringReader stringReader = new StringReader(value);
				string item;
				while ((item = stringReader.ReadLine()) != null)
				{
					this.Add(item);
				}
			}
		}

		public string GetNewline()
		{
			return this.newLine;
		}

		public void SetNewline(string value)
		{
			this.newLine = value;
		}
	}
}
